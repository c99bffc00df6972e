/*
 * Plays the menu and game scenes through Play's typed commands and checks what the player would
 * see. It covers the round trip from menu to game and back, then exit. It also covers the typed
 * dialogue and an answered question, the full wave script up to its ending, the fortress slider
 * and each end screen, Petya's movement and inventory texts, and the camera following him. Each
 * test begins from Host.Start, directly or through Play.Game, and "wait" commands advance game
 * time so the asserts read state after those frames. Private fields are reached by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZENTETRA.Example;

namespace ZENTETRA.Tests
{
    public class SceneTests
    {
        [Fact]
        public void MenuOpensTheGameKeepingTheMusicThenReturnsAndExits()
        {
            Host.Start();
            // The music object is taken while the menu is up, so the check below proves this same
            // object survived into the game scene and is still playing.
            GameObject music = Play.Named("Music");
            Play.Do("click Play", "wait 0.1");
            Assert.True(Play.Find<Spawner>() != null);
            Assert.True(music != null && music.GetComponent<AudioSource>().isPlaying);

            // Ending the game directly brings up the end screen, whose "В меню" button is what
            // returns to the menu here.
            Play.Find<GameOver>().EndGame(GameOverType.Bad);
            Play.Do("click В меню", "wait 0.1");
            // No Spawner left means the game scene was unloaded.
            Assert.True(Play.Find<Spawner>() == null);
            Assert.Contains("text Label: Играть", Play.Do("show"));
            // The menu brings its own music, so the one kept for the game is gone.
            Assert.Single(Engine.Live<AudioSource>());

            // Exit is observed through Engine.Quitting rather than by the process ending.
            Play.Do("click Exit");
            Assert.True(Engine.Quitting);
        }

        [Fact]
        public void DialogueTypesPhrasesAdvancesAndAnswersQuestions()
        {
            Play.Game();
            Play.Do("wait 1");
            string phrase = Play.Text("Phrase");
            Assert.Equal("Пётр", Play.Text("Name"));
            Assert.NotEmpty(phrase);
            // The arguments are ordered so the full line must start with what is shown: after one
            // second the typing has produced a non-empty prefix, and the next assert shows it is
            // not yet the whole phrase.
            Assert.StartsWith(phrase, "Петя, беда! С севера идут чудовища.");
            Assert.NotEqual("Петя, беда! С севера идут чудовища.", phrase);
            // The extra 1.5 seconds let the first phrase finish typing; after "Далее" the second
            // phrase gets 2 seconds to type out fully.
            Play.Do("wait 1.5", "click Далее", "wait 2");
            Assert.Equal("Собирай камень и дерево, строй башни.", Play.Text("Phrase"));
            // With no answers given, Talk only presses NextButton until the dialogue closes, after
            // which the canvas hides and the first countdown title shows.
            Play.Talk();
            Assert.False(Play.Named("DialogueCanvas").activeSelf);
            Assert.Equal("Первая волна начнётся через", Play.Text("WaveText"));

            // Petr's question, as Spawner asks it in the later breaks, after a dialogue without one;
            // here "Не буду" has no action, so only its follow-up phrases follow.
            Talkative petr = Play.Named("Petr").GetComponent<Talkative>();
            // The private dialogues list is reached by reflection and its question's actions are
            // edited in place, so the change holds for this Talkative for the rest of the test.
            Play.Field<List<Dialogue>>(petr, "dialogues")[2].Question.Actions.RemoveAt(1);
            petr.StartDialogue(2);
            // Three seconds type the opening phrase and four more reach the question; "show"
            // returns the screen as text and Label lines.
            string screen = Play.Do("wait 3", "click Далее", "wait 4", "show");
            Assert.Contains("text Phrase: Выпьешь его?", screen);
            Assert.Contains("text Label: Выпью", screen);
            Assert.Contains("text Label: Не буду", screen);
            Play.Do("click Не буду", "wait 2");
            Assert.Equal("Как знаешь. К бою!", Play.Text("Phrase"));
            // Once an answer is chosen the answer buttons are gone from the screen.
            Assert.DoesNotContain("Выпью", Play.Do("show"));
            Play.Do("click Закончить", "wait 1");
            Assert.False(Play.Find<Spawner>().isTalking);
        }

        [Fact]
        public void GameScriptRunsFiveWavesToTheGoodEnding()
        {
            Play.Game();
            // Seeding Random makes spawns and arrivals repeatable, so the exact order of kind
            // arrivals asserted below holds for this seed.
            UnityEngine.Random.InitState(5);
            Spawner spawner = Play.Find<Spawner>();
            var titles = new List<string>();
            var enemyTypes = new HashSet<string>();
            var kinds = new HashSet<NPC>();
            var kindArrivals = new List<string>();
            // Up to 900 simulated seconds, one per pass, stopping as soon as the end text is
            // shown.
            for (int second = 0; second < 900 && !Play.Named("GameOverText").activeSelf; second++)
            {
                if (spawner.isTalking)
                {
                    // Talk clicks every listed answer whenever answer buttons are up, so one list
                    // serves Petr's question and both kind NPCs' questions.
                    Play.Talk("Не буду", "Прогнать", "Дам");
                }
                Play.Do("wait 1");
                string title = Play.Text("WaveText");
                // A title is recorded only when it changes and is not empty, so each countdown and
                // wave title appears once in order.
                if (title.Length > 0 && titles.LastOrDefault() != title)
                {
                    titles.Add(title);
                }
                // kinds.Add returns true only on first sight, so each NPC is logged once, paired
                // with the last title seen.
                foreach (NPC kind in Engine.Live<NPC>().Where(kinds.Add))
                {
                    kindArrivals.Add(kind.type + " after " + titles.Last());
                }
                foreach (Enemy enemy in Engine.Live<Enemy>())
                {
                    enemyTypes.Add(enemy.gameObject.name);
                    // Zeroing every live enemy's HP each second clears the waves, so the script
                    // can run through to its ending.
                    enemy.HP = 0;
                }
            }
            Assert.Equal(new[]
            {
                "Первая волна начнётся через", "Первая волна", "Вторая волна начнётся через", "Вторая волна",
                "Третья волна начнётся через", "Третья волна", "Четвёртая волна начнётся через", "Четвёртая волна",
                "Пятая волна начнётся через", "Пятая волна",
            }, titles);
            Assert.Equal(new[] { "KindSceleton after Вторая волна", "KindWitch after Третья волна" }, kindArrivals);
            Assert.Equal(5, enemyTypes.Count);
            Assert.Equal("Победа! Все волны отбиты", Play.Text("GameOverText"));
            Assert.Equal(0, Engine.Exceptions);
        }

        [Fact]
        public void StructureSliderFollowsHpAndEndScreenShowsEachOutcome()
        {
            Play.Game();
            // The slider shows hp over 100: hp 40 reads as 0.40 after one frame.
            Play.Find<Structure>().hp = 40;
            Assert.Contains("slider HPSlider: 0.40", Play.Do("wait 0.1", "show"));
            GameOver gameOver = Play.Find<GameOver>();
            var colours = new HashSet<string>();
            // Neutral and then Good are applied back to back, each leaving its own background
            // colour.
            foreach (GameOverType type in new[] { GameOverType.Neutral, GameOverType.Good })
            {
                gameOver.EndGame(type);
                colours.Add(Play.Named("GameOverBackground").GetComponent<Image>().color.ToString());
            }
            Assert.Equal("Победа! Все волны отбиты", Play.Text("GameOverText"));
            // Zero hp brings the fallen-fortress ending on the next frame without any EndGame
            // call.
            Play.Find<Structure>().hp = 0;
            string screen = Play.Do("wait 0.1", "show");
            Assert.Contains("text GameOverText: Крепость пала", screen);
            Assert.Contains("text Label: В меню", screen);
            colours.Add(Play.Named("GameOverBackground").GetComponent<Image>().color.ToString());
            // The three outcomes give three distinct background colours.
            Assert.Equal(3, colours.Count);
            Assert.Equal(1, Play.Named("GameOverText").GetComponent<TMP_Text>().color.r);
        }

        [Fact]
        public void AxesMovePetyaAndSetHisAnimationAndInventoryTexts()
        {
            Play.Game();
            GameObject petya = Play.Named("Petya");
            // One second of full left input lands him near x = -4, flips the sprite to face left,
            // and sets PetyaCondition to 1 until the input returns to 0.
            Play.Do("axis Horizontal -1", "wait 1");
            Assert.InRange(petya.transform.position.x, -4.1f, -3.9f);
            Assert.True(petya.GetComponent<SpriteRenderer>().flipX);
            Assert.Equal(1, petya.GetComponent<Animator>().GetInteger("PetyaCondition"));
            Play.Do("axis Horizontal 0", "wait 0.1");
            Assert.Equal(0, petya.GetComponent<Animator>().GetInteger("PetyaCondition"));
            // The Bone slot of the inventory feeds BoneCount on the next frame.
            petya.GetComponent<Petya>().inventory[(int)MineralResourceType.Bone] = 7;
            Assert.Contains("text BoneCount: 7", Play.Do("wait 0.1", "show"));
        }

        [Fact]
        public void CameraSnapsIntoItsRectangleOrSpringsAndStopsAtTheEdges()
        {
            Play.Game();
            Transform camera = Play.Named("Main Camera").transform;
            Transform petya = Play.Named("Petya").transform;
            // Far past the left edge, linked absolutely, the camera snaps to x = -10, keeping his
            // y and its own z of -10.
            petya.position = new Vector3(-25, -4, 0);
            Play.Do("wait 0.1");
            Assert.Equal(new Vector3(-10, -4, -10).ToString(), camera.position.ToString());

            // Clearing the private isAbsoluteLinking flag switches the camera to springing toward
            // him.
            typeof(Follower).GetField("isAbsoluteLinking", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(camera.GetComponent<Follower>(), false);
            petya.position = new Vector3(5, -4, 0);
            Play.Do("wait 0.2");
            // After 0.2 seconds it is only part way there; after three more seconds it has settled
            // just under x = 5.
            Assert.InRange(camera.position.x, -9, 4);
            Play.Do("wait 3");
            Assert.InRange(camera.position.x, 4.9f, 5);
            // Moving him to x = 30 does not carry the camera past x = 5, its right edge.
            petya.position = new Vector3(30, -4, 0);
            Play.Do("wait 1");
            Assert.InRange(camera.position.x, 4.9f, 5);
            Assert.Equal(-10, camera.position.z);
        }
    }
}
