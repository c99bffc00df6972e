/*
 * Checks the world after the opening dialogue: resource placement and mining, the three outcomes
 * for the kind NPCs, the plague chance, and overlapping sounds. Arrive instantiates a kind NPC
 * prefab taken by reflection from Spawner's private field, drops it above the scene, and waits for
 * it to land and open its dialogue; Play.Talk then picks the answer. Most tests end by requiring
 * Engine.Exceptions to stay zero.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace ZENTETRA.Tests
{
    public class WorldTests
    {
        [Fact]
        public void PetyaMinesTheResourceHeStandsAtUntilItIsGone()
        {
            Play.Game();
            Play.Talk();
            MineralResource[] resources = Engine.Live<MineralResource>().ToArray();
            // Twenty resources are placed, stones within x -15 to -3 and wood within y -14 to -6.
            Assert.Equal(20, resources.Length);
            Assert.All(resources.Where(r => r.Type == MineralResourceType.Stone), r => Assert.InRange(r.transform.position.x, -15, -3));
            Assert.All(resources.Where(r => r.Type == MineralResourceType.Wood), r => Assert.InRange(r.transform.position.y, -14, -6));

            MineralResource stone = resources.First(r => r.Type == MineralResourceType.Stone);
            Petya petya = Play.Find<Petya>();
            petya.transform.position = stone.transform.position;
            // Standing on the stone and holding the press starts mining: after 0.4 seconds one
            // unit (slot 0) is mined and the stone's Count has dropped from 3 to 2.
            Play.Do("wait 0.1", "press", "wait 0.4");
            Assert.Equal(2, petya.GetComponent<Animator>().GetInteger("PetyaCondition"));
            Assert.Equal(1, petya.inventory[0]);
            Assert.Equal(2, stone.Count);
            Play.Do("wait 1");
            Assert.Equal(3, petya.inventory[0]);
            // The stone still exists right after its last unit is taken and is gone within the
            // next 0.4 seconds.
            Assert.True(stone != null);
            Play.Do("wait 0.4");
            Assert.True(stone == null);
            Assert.Contains("text StoneCount: 3", Play.Do("release", "wait 0.1", "show"));

            // Of two stones in reach, one is removed while tracked: he mines the other.
            MineralResource[] two = resources.Where(r => r != null && r.Type == MineralResourceType.Stone).Take(2).ToArray();
            // Both stones and Petya share one point, so both are in reach before the first is
            // removed.
            two[1].transform.position = petya.transform.position = two[0].transform.position;
            Play.Do("wait 0.1");
            two[0].gameObject.SendMessage("DestroyGameObject");
            Play.Do("press", "wait 0.4");
            Assert.Equal(4, petya.inventory[0]);
            Assert.Equal(0, Engine.Exceptions);
        }

        private static NPC Arrive(string name, float x)
        {
            // Spawned at y = 6 under Enemies, the NPC has come down to about y = -2 within five
            // seconds and has started its dialogue.
            GameObject kind = Play.Field<GameObject>(Play.Find<Spawner>(), name);
            NPC npc = Object.Instantiate(kind, new Vector3(x, 6, 0), Quaternion.identity, Play.Named("Enemies").transform).GetComponent<NPC>();
            Play.Do("wait 5");
            Assert.True(Play.Find<Spawner>().isTalking);
            Assert.InRange(npc.transform.position.y, -2.2f, -2);
            return npc;
        }

        [Fact]
        public void KindSkeletonIsDrivenOffDestroyedOrTeamsUpAndMinesBone()
        {
            Play.Game();
            Play.Talk();
            NPC driven = Arrive("kindSkeleton", -4);
            Play.Talk("Прогнать");
            // After being driven off, its x is -2 to three decimals.
            Assert.Equal(-2, driven.transform.position.x, 3);

            NPC destroyed = Arrive("kindSkeleton", 0);
            Play.Talk("Уничтожить");
            Play.Do("wait 0.1");
            Assert.True(destroyed == null);

            NPC teamed = Arrive("kindSkeleton", 4);
            Play.Talk("Возьму");
            // Teaming up raises DifficultyMultiplyer to 1.5; the skeleton then walks to about x =
            // 19 and brings two bones within six seconds.
            Assert.Equal(1.5f, Play.Find<Spawner>().DifficultyMultiplyer);
            Play.Do("wait 10");
            Assert.InRange(teamed.transform.position.x, 19, 19.1f);
            int bones = Play.Find<Petya>().inventory[(int)MineralResourceType.Bone];
            Play.Do("wait 6");
            Assert.Equal(bones + 2, Play.Find<Petya>().inventory[(int)MineralResourceType.Bone]);
            Assert.Equal(0, Engine.Exceptions);
        }

        [Fact]
        public void KindWitchRefusesWithoutFiftyWoodElseTeamsUpAndMinesCrystal()
        {
            Play.Game();
            Play.Talk();
            NPC refusing = Arrive("kindWitch", 0);
            Play.Talk("Дам");
            Play.Do("wait 0.1");
            // Without fifty wood, answering "Дам" makes the witch disappear within 0.1 seconds.
            Assert.True(refusing == null);

            Petya petya = Play.Find<Petya>();
            petya.inventory[1] = 50;
            NPC witch = Arrive("kindWitch", 0);
            // Clicked by hand so the thanks phrase can be read before Talk closes the dialogue.
            Play.Do("wait 2", "click Далее", "wait 4", "click Дам", "wait 2");
            Assert.Equal("Благодарю! Иду за кристаллами.", Play.Text("Phrase"));
            Play.Talk();
            Play.Do("wait 12");
            Assert.InRange(witch.transform.position.x, -19.1f, -19);
            Assert.True(petya.inventory[(int)MineralResourceType.Cristal] >= 1);
            Assert.Equal(0, Engine.Exceptions);
        }

        [Fact]
        public void PlagueAttemptEndsTheGameAboutHalfTheTime()
        {
            Play.Game();
            Talkative petr = Play.Named("Petr").GetComponent<Talkative>();
            GameObject text = Play.Named("GameOverText");
            int ended = 0;
            // The text is hidden before each of 200 attempts so every ending is counted; 70 to 130
            // endings accepts roughly half.
            for (int i = 0; i < 200; i++)
            {
                text.SetActive(false);
                petr.AttemptToPlaguePetya();
                ended += text.activeSelf ? 1 : 0;
            }
            Assert.InRange(ended, 70, 130);
            Assert.Equal("Петя заболел чумой", Play.Text("GameOverText"));
        }

        [Fact]
        public void SoundsOverlapOnChildrenRemovedAfterTheClipAndThreeSeconds()
        {
            Play.Game();
            ExtendedAudioSource audio = Play.Find<ExtendedAudioSource>();
            // With a one-second clip, each play adds a child source; they remain at 3.9 seconds
            // and are gone by 4.1, the clip length plus three seconds.
            var clip = new AudioClip { length = 1 };
            audio.PlayAudioClip(clip);
            audio.PlayAudioClip(clip);
            Assert.Equal(2, audio.transform.childCount);
            Assert.True(audio.transform.GetChild(1).gameObject.GetComponent<AudioSource>().isPlaying);
            Play.Do("wait 3.9");
            Assert.Equal(2, audio.transform.childCount);
            Play.Do("wait 0.2");
            Assert.Equal(0, audio.transform.childCount);
        }
    }
}
