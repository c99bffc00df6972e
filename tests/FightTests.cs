/*
 * Drives the game through its test host to check combat and the shop: enemies reaching and
 * damaging the structure, the stone's slowing effect, tower placement and dragging, and towers
 * aiming at and shooting the nearest enemy. Each test starts with Play.Game and reaches private
 * fields, such as the spawner's enemyList, through Play.Field. Time advances either one frame at a
 * time with Engine.Frame or through typed host commands passed to Play.Do. Spawn clones a spawner
 * template directly, so a test chooses both the enemy type and where it starts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ZENTETRA.Tests
{
    public class FightTests
    {
        /// <summary>
        /// The clone has no rotation and is parented under the object named Enemies.
        /// </summary>
        private static GameObject Spawn(GameObject template, Vector3 position)
        {
            return Object.Instantiate(template, position, Quaternion.identity, Play.Named("Enemies").transform);
        }

        [Fact]
        public void EachEnemyWalksDownHitsTheWallWithItsDamageAndPeriodAndDies()
        {
            Play.Game();
            Structure structure = Play.Find<Structure>();
            List<GameObject> templates = Play.Field<List<GameObject>>(Play.Find<Spawner>(), "enemyList");
            // Indexed like enemyList, each pair gives the hp one hit takes from the structure and
            // the seconds between two hits; for example, the template at index 4 must take 7 hp
            // twice, 10 seconds apart.
            var expected = new[] { (2, 3.0f), (1, 1.0f), (4, 5.0f), (3, 4.0f), (7, 10.0f) };
            for (int type = 0; type < templates.Count; type++)
            {
                GameObject enemy = Spawn(templates[type], new Vector3(0, 0, 0));
                var hits = new List<(int Damage, float Time)>();
                // Stops after two hits or 2000 frames; with fewer than two hits, indexing hits
                // below throws and fails the test.
                for (int frame = 0; frame < 2000 && hits.Count < 2; frame++)
                {
                    int hp = structure.hp;
                    Engine.Frame();
                    // Any change in hp across one frame counts as a single hit, timed by Time.time
                    // after that frame.
                    if (structure.hp != hp)
                    {
                        hits.Add((hp - structure.hp, Time.time));
                    }
                }
                Assert.Equal(expected[type].Item1, hits[0].Damage);
                Assert.Equal(expected[type].Item1, hits[1].Damage);
                Assert.InRange(hits[1].Time - hits[0].Time, expected[type].Item2 - 0.03f, expected[type].Item2 + 0.03f);
                // The enemy started at y = 0 and must now stand between -2.2 and -1.9.
                Assert.InRange(enemy.transform.position.y, -2.2f, -1.9f);
                enemy.GetComponent<Enemy>().HP = 0;
                Play.Do("wait 0.1");
                // Zero HP must make the enemy compare equal to null within 0.1 seconds.
                Assert.True(enemy == null);
            }
        }

        [Fact]
        public void StoneSlowsAnEnemyForThreeSeconds()
        {
            Play.Game();
            // Template 0 starts at (0, 4, 0), the same point the stone shot is moved to next.
            Enemy enemy = Spawn(Play.Field<List<GameObject>>(Play.Find<Spawner>(), "enemyList")[0], new Vector3(0, 4, 0)).GetComponent<Enemy>();
            GameObject stone = Play.Field<GameObject>(Play.Named("StoneTower").GetComponent<Tower>(), "bullet");
            GameObject shot = Object.Instantiate(stone, Play.Named("Towers").transform);
            shot.transform.position = new Vector3(0, 4, 0);
            Play.Do("wait 0.1");
            Assert.Equal(7, enemy.HP);
            // These numbers fit a base speed of 0.8 that each stone multiplies by 0.8: 0.8 × 0.8 =
            // 0.64 after one stone, then × 0.8 = 0.512 after the second.
            Assert.Equal(0.64f, enemy.speed, 3);
            Assert.True(shot == null);
            // A second stone within the three seconds slows it further; both wear off.
            Play.Do("wait 1");
            // The second stone appears on the enemy's current position about one second into the
            // first slow.
            Object.Instantiate(stone, enemy.transform.position, Quaternion.identity, Play.Named("Towers").transform);
            Play.Do("wait 0.1");
            Assert.Equal(0.512f, enemy.speed, 3);
            Play.Do("wait 3");
            // The first slow began near 0.1 s and the second near 1.2 s, so at about 4.3 s both
            // three-second windows have ended and the speed is back to 0.8.
            Assert.Equal(0.8f, enemy.speed, 3);
        }

        [Fact]
        public void ShopSelectsTintsAndPlacesTowersForTheirCostAndDragsThem()
        {
            Play.Game();
            Petya petya = Play.Find<Petya>();
            // Ten of each of the first two items pays for one bullet tower, which the inventory
            // check below shows costs 3 and 5 (10 − 3 = 7, 10 − 5 = 5).
            petya.inventory[0] = 10;
            petya.inventory[1] = 10;
            Play.Do("click Строить", "wait 0.1");
            Assert.True(Play.Named("PlacementUI").activeSelf && !Play.Named("MiningUI").activeSelf);
            Assert.Equal("(0.00, 1.00, -10.00)", Play.Named("Main Camera").transform.position.ToString());
            string screen = Play.Do("show");
            Assert.Contains("image BulletTowerButton: unselected RGBA(1.000, 1.000, 1.000, 1.000)", screen);
            Assert.Contains("image KnifeTowerButton: unselected RGBA(1.000, 0.400, 0.400, 1.000)", screen);
            Assert.Equal("3", Play.Named("BulletTowerButton").transform.GetChild(0).gameObject.GetComponent<TMPro.TMP_Text>().text);

            // The knife tower button is tinted (1, 0.4, 0.4), and clicking it leaves placingTower
            // null.
            Play.Do("click KnifeTowerButton", "wait 0.1");
            Assert.Null(petya.placingTower);
            // Two clicks select and then deselect the bullet tower, so placingTower is null again;
            // the third click below leaves it selected.
            Play.Do("click BulletTowerButton", "click BulletTowerButton", "wait 0.1");
            Assert.Null(petya.placingTower);
            Play.Do("click BulletTowerButton", "wait 0.1");
            Assert.Equal("selected", Play.Named("BulletTowerButton").GetComponent<Image>().sprite.name);

            // The first press at screen (640, 450) places a tower at world (0, 3); the second
            // press, 20 pixels to the right, adds no tower and no cost, as the count and inventory
            // show.
            Play.Do("mouse 640 450", "press", "wait 0.1", "release", "mouse 660 450", "press", "wait 0.1", "release", "wait 0.1");
            Transform towers = Play.Named("Towers").transform;
            Assert.Equal(1, towers.childCount);
            Assert.Equal("(0.00, 3.00, 0.00)", towers.GetChild(0).position.ToString());
            Assert.Equal(new[] { 7, 5, 0, 0 }, petya.inventory);

            // Moving the pointer from y 450 to 495 drags the tower from y 3 to 4, so 45 pixels
            // make one world unit here.
            Play.Do("click BulletTowerButton", "mouse 640 450", "press", "wait 0.1", "mouse 640 495", "wait 0.1");
            GameObject tower = towers.GetChild(0).gameObject;
            Assert.Equal(4, tower.transform.position.y, 2);
            // While the tower is dragged, its Tower behaviour is off and its second child is
            // shown; releasing restores both.
            Assert.False(tower.GetComponent<Tower>().enabled);
            Assert.True(tower.transform.GetChild(1).gameObject.activeSelf);
            Play.Do("release", "wait 0.1");
            Assert.True(tower.GetComponent<Tower>().enabled && tower.GetComponent<Animator>().enabled);
            Assert.False(tower.transform.GetChild(1).gameObject.activeSelf);

            Play.Do("click Добывать", "wait 0.1");
            Assert.True(Play.Named("MiningUI").activeSelf && !Play.Named("PlacementUI").activeSelf);
            // Switching back to mining makes the Follower track Petya.
            Assert.Equal(petya.transform, Play.Find<Follower>().Target);
        }

        [Theory]
        [InlineData("BulletTower", true)]
        [InlineData("StoneTower", true)]
        [InlineData("KnifeTower", false)]
        public void TowerFacesTheNearestEnemyAndShootsIt(string name, bool shotVanishes)
        {
            Play.Game();
            GameObject tower = Object.Instantiate(Play.Named(name), Play.Named("Towers").transform);
            tower.transform.position = new Vector3(0, 2, 0);
            List<GameObject> templates = Play.Field<List<GameObject>>(Play.Find<Spawner>(), "enemyList");
            // Both enemies use template 4; the near one stands 3 units to the tower's right and
            // the far one 3.5 units above it.
            Enemy near = Spawn(templates[4], new Vector3(3, 2, 0)).GetComponent<Enemy>();
            Enemy far = Spawn(templates[4], new Vector3(0, 5.5f, 0)).GetComponent<Enemy>();
            // With zero speed both enemies stay put, so the distances stay fixed for the whole
            // test.
            near.speed = far.speed = 0;
            Play.Do("wait 0.1");
            // Facing the enemy on the right gives the first child a z angle of -90, compared to
            // one decimal place.
            Assert.Equal(-90, tower.transform.GetChild(0).eulerAngles.z, 1);

            Bullet shot = null;
            for (int frame = 0; frame < 200 && near.HP == 24; frame++)
            {
                Engine.Frame();
                // The ?? keeps the last Bullet seen after none are left alive, so shot records
                // whether one existed.
                shot = Engine.Live<Bullet>().FirstOrDefault() ?? shot;
            }
            Assert.True(near.HP < 24);
            Assert.Equal(24, far.HP);
            // Bullets from the bullet and stone towers must be gone by the end, while the knife
            // tower's bullet must still exist.
            Assert.Equal(shotVanishes, shot == null);
        }
    }
}
