/*
 * Builds both scenes entirely in code and hands them to the engine as build-index entries, which
 * the engine calls after clearing the previous scene's roots. The menu builder needs only music
 * and two buttons. The game builder first makes an inactive Templates root; every object parented
 * under it counts as inactive in the hierarchy, so these templates never start or update and serve
 * only as originals for Instantiate. The remaining helpers create objects, texts, buttons and
 * animation clips. Set writes component fields by reflection, so every field name passed to it
 * must match the script's declaration exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZENTETRA.Example
{
    /// <summary>
    /// Builds the two scenes from code, as the Unity editor would have laid them out: scene 0 the
    /// menu, scene 1 the game. Templates (prefabs) stand under an inactive root.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The resource names come in the order Enum.GetNames returns them, sorted by underlying
        /// value. They name both the inventory count texts and each tower button's cost texts, so
        /// both arrays follow the same order.
        /// </summary>
        private static readonly string[] resourceNames = Enum.GetNames(typeof(MineralResourceType));

        public static void Register()
        {
            // The keys are the build indices that SceneManager.LoadScene receives: 0 is the menu
            // and 1 is the game.
            Engine.Scenes[0] = BuildMenu;
            Engine.Scenes[1] = BuildGame;
        }

        private static void BuildMenu()
        {
            // The clip length is all the stub needs, and Play only marks the source as playing.
            // The object is then handed to Menu through its music field.
            GameObject music = new GameObject("Music", typeof(AudioSource));
            music.GetComponent<AudioSource>().clip = new AudioClip { length = 120 };
            music.GetComponent<AudioSource>().Play();
            // Set returns the component it filled, so the Menu can be captured here and its
            // methods bound to buttons.
            Menu menu = Set(new GameObject("Menu").AddComponent<Menu>(), ("music", music));
            Transform canvas = Make("MenuCanvas", null, typeof(RectTransform), typeof(Canvas)).transform;
            // The listeners are bound to this Menu instance; the host's click command reaches them
            // by the object name or the visible label.
            MakeButton("Play", canvas, "Играть", menu.Play);
            MakeButton("Exit", canvas, "Выход", menu.Exit);
        }

        private static void BuildGame()
        {
            Transform templates = Make("Templates", null).transform;
            // Deactivating only the root is enough, because activeInHierarchy checks every parent.
            templates.gameObject.SetActive(false);

            Transform hud = Make("HUD", null, typeof(RectTransform), typeof(Canvas)).transform;
            TMP_Text waveText = MakeText("WaveText", hud);
            TMP_Text timeText = MakeText("TimeText", hud);
            // Makes one text per resource, named for example StoneCount, in resourceNames order.
            TMP_Text[] inventoryTexts = resourceNames.Select(name => MakeText(name + "Count", hud)).ToArray();
            Slider hpSlider = Make("HPSlider", hud, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();

            // The MainCamera tag matters because Camera.main picks the first enabled camera
            // carrying that tag.
            GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(Follower), typeof(Rigidbody2D));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            // At size 8 the screen height spans 16 world units around the camera.
            camera.GetComponent<Camera>().orthographicSize = 8;

            Transform placementPoint = Make("PlacementPoint", null).transform;
            placementPoint.position = new Vector3(0, 1, 0);
            // The field keeps a local position of zero under the placement point, so it sits at
            // world (0, 1, 0) with an 18 by 7 box.
            GameObject field = Make("PlacementField", placementPoint, typeof(BoxCollider));
            field.GetComponent<BoxCollider>().size = new Vector3(18, 7, 1);
            Transform towers = Make("Towers", null).transform;
            Transform enemies = Make("Enemies", null).transform;

            GameObject structure = Make("Structure", null, typeof(Structure), typeof(BoxCollider2D), typeof(SpriteRenderer));
            structure.tag = "Structure";
            structure.transform.position = new Vector3(0, -3, 0);
            structure.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);
            // The Structure sits at y = -3 and gets a 40-unit-wide collider, 100 maximum HP and
            // the HUD slider to report them on.
            Set(structure.GetComponent<Structure>(), ("maxHP", 100), ("hpSlider", hpSlider));

            // This Menu gets no music; it exists only as the target of the game-over buttons.
            Menu menu = new GameObject("Menu").AddComponent<Menu>();
            GameObject gameOver = Make("GameOver", hud, typeof(RectTransform), typeof(GameOver));
            GameObject background = Make("GameOverBackground", gameOver.transform, typeof(RectTransform), typeof(Image));
            GameObject gameOverText = Make("GameOverText", gameOver.transform, typeof(RectTransform), typeof(TMP_Text));
            GameObject buttons = Make("GameOverButtons", gameOver.transform, typeof(RectTransform));
            MakeButton("ToMenu", buttons.transform, "В меню", menu.GoToMenu);
            MakeButton("Exit", buttons.transform, "Выход", menu.Exit);
            // The game-over children start hidden, while GameOver itself stays active so it can
            // show them later.
            background.SetActive(false);
            gameOverText.SetActive(false);
            buttons.SetActive(false);
            // Each of the three arrays holds three entries, listed in the same order.
            Set(gameOver.GetComponent<GameOver>(), ("gameOverText", gameOverText), ("gameOverBackground", background),
                ("gameOverBackgroundColor", new[] { new Color(0.3f, 0, 0, 0.8f), new Color(0.2f, 0.3f, 0, 0.8f), new Color(0, 0.2f, 0.4f, 0.8f) }),
                ("gameOverTextColor", new[] { new Color(1, 0.2f, 0.2f), new Color(1, 1, 0.3f), new Color(1, 1, 1) }),
                ("gameOverTextTexts", new[] { "Крепость пала", "Петя заболел чумой", "Победа! Все волны отбиты" }),
                ("buttons", buttons));

            GameObject petya = Make("Petya", null, typeof(Petya), typeof(Animator), typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(CircleCollider2D));
            petya.transform.position = new Vector3(0, -9, 0);
            petya.GetComponent<CircleCollider2D>().radius = 1.5f;
            // In the stub Animator this 0.5 s clip loops while the PetyaCondition integer equals
            // 2, and it sends AttackMineralResource at 0.3 s on each pass.
            petya.GetComponent<Animator>().AttachClip("PetyaCondition", 2, Clip(0.5f, "AttackMineralResource", 0.3f));
            camera.GetComponent<Follower>().Target = petya.transform;
            // Field names are taken as the Follower script declares them, rightUoCorner included.
            // A misspelt name makes GetField return null, and SetValue then throws.
            Set(camera.GetComponent<Follower>(), ("hardness", 3f), ("isAbsoluteLinking", true),
                ("leftBottomCorner", new Vector2(-10, -8)), ("rightUoCorner", new Vector2(10, 2)));

            GameObject miningUI = Make("MiningUI", hud, typeof(RectTransform));
            GameObject placementUI = Make("PlacementUI", hud, typeof(RectTransform));
            Petya player = petya.GetComponent<Petya>();
            // Each mode's panel holds the button that switches to the other mode: mining shows
            // "EditPlacement" and placement shows "GoMine".
            MakeButton("EditPlacement", miningUI.transform, "Строить", player.EditPlacement);
            MakeButton("GoMine", placementUI.transform, "Добывать", player.GoMine);
            Set(player, ("speed", 4f), ("inventoryTexts", inventoryTexts), ("placementUI", placementUI), ("miningUI", miningUI),
                ("placementCameraTransform", placementPoint), ("minDistanceBetweenTowers", 1.5f), ("towersContainer", towers));

            (string Name, BulletType Type, int Damage, int[] Cost)[] towerKinds =
            {
                ("BulletTower", BulletType.Bullet, 4, new[] { 3, 5, 0, 0 }),
                ("StoneTower", BulletType.Stone, 3, new[] { 8, 2, 0, 0 }),
                ("KnifeTower", BulletType.Knife, 2, new[] { 5, 5, 2, 0 }),
            };
            // Each kind yields a bullet template, a tower template and a placement button; damage
            // runs 4, 3 and 2 from the first kind to the last.
            foreach (var kind in towerKinds)
            {
                GameObject tower = MakeTower(kind.Name, kind.Type, kind.Damage, kind.Cost, templates);
                // This button is built with Make rather than MakeButton, so it has no Label child,
                // and Host's click matches it by a name such as BulletTowerButton.
                GameObject button = Make(kind.Name + "Button", placementUI.transform, typeof(RectTransform), typeof(Button), typeof(Image), typeof(ChooseTowerButton));
                // The cost texts become the button's children; the first of them is what Host's
                // Label reads.
                TMP_Text[] costTexts = resourceNames.Select(name => MakeText(name + "Cost", button.transform)).ToArray();
                Set(button.GetComponent<ChooseTowerButton>(), ("tower", tower), ("costText", costTexts), ("globalColor", button.GetComponent<Image>()),
                    ("enoughColor", new Color(1, 1, 1)), ("notEnoughColor", new Color(1, 0.4f, 0.4f)),
                    ("selectedSprite", new Sprite { name = "selected" }), ("unselectedSprite", new Sprite { name = "unselected" }));
            }
            // The placement panel is hidden only after its buttons have been built under it.
            placementUI.SetActive(false);

            // Enemy templates take speed then maximum HP; for example, the Slime moves at 0.6 and
            // has 16 HP.
            List<GameObject> enemyList = new List<GameObject>
            {
                MakeEnemy(MonsterType.Zombie, 0.8f, 10, templates),
                MakeEnemy(MonsterType.Sceleton, 1.2f, 6, templates),
                MakeEnemy(MonsterType.Witch, 1.0f, 12, templates),
                MakeEnemy(MonsterType.Slime, 0.6f, 16, templates),
                MakeEnemy(MonsterType.DarkMage, 0.9f, 24, templates),
            };
            // A single answer button template, with an empty label and no listener, is shared by
            // every talker built below.
            GameObject answerButton = MakeButton("AnswerButton", templates, string.Empty, null);
            GameObject speaker = Make("Petr", null);
            // Petr is a root object outside Templates, so it is live from the start, with three
            // dialogues read from the file named "Petr".
            MakeTalker(speaker, "Petr", "Пётр", 3, answerButton);
            // The kind NPCs are templates whose dialogue file name equals their object name, and
            // each has one dialogue.
            GameObject kindSkeleton = MakeKind("KindSkeleton", NPCType.KindSceleton, "Добрый скелет", answerButton, templates);
            GameObject kindWitch = MakeKind("KindWitch", NPCType.KindWitch, "Добрая ведьма", answerButton, templates);
            // GetComponent<Talkative> finds the component here because MakeTalker has just added
            // it to Petr.
            Set(Make("Spawner", null, typeof(Spawner)).GetComponent<Spawner>(), ("enemyList", enemyList), ("enemyContainer", enemies),
                ("waveText", waveText), ("timeRemainedText", timeText), ("Petr", speaker.GetComponent<Talkative>()),
                ("DifficultyMultiplyer", 1f), ("kindSkeleton", kindSkeleton), ("kindWitch", kindWitch));

            // Stone gets a maximum count of 3 and spawns inside the rectangle from (-15, -14) to
            // (-3, -6); wood gets 4 on the mirrored side.
            MakeResourceSpawner(MineralResourceType.Stone, 3, new Vector2(-15, -14), new Vector2(-3, -6), templates);
            MakeResourceSpawner(MineralResourceType.Wood, 4, new Vector2(3, -14), new Vector2(15, -6), templates);

            // The Sound template lives under Templates; ExtendedAudioSource receives it through
            // its sound field.
            GameObject sound = Make("Sound", templates, typeof(AudioSource), typeof(AutoDestroy));
            Set(Make("Audio", null, typeof(ExtendedAudioSource)).GetComponent<ExtendedAudioSource>(), ("sound", sound));
        }

        private static GameObject MakeTower(string name, BulletType type, int damage, int[] cost, Transform templates)
        {
            // The bullet template has a 0.2 radius and an AutoDestroy lifetime of 3 s.
            GameObject bullet = Make(name + "Bullet", templates, typeof(Bullet), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(AutoDestroy));
            bullet.GetComponent<CircleCollider2D>().radius = 0.2f;
            bullet.GetComponent<AutoDestroy>().LifeTime = 3;
            // The bullet is a sibling template, not a child of the tower, so Instantiate's
            // remapping leaves every tower copy pointing at this same template.
            Set(bullet.GetComponent<Bullet>(), ("damage", damage), ("type", type));

            GameObject tower = Make(name, templates, typeof(Tower), typeof(CircleCollider2D), typeof(Animator));
            tower.GetComponent<CircleCollider2D>().radius = 4;
            Animator animator = tower.GetComponent<Animator>();
            // The knife tower throws from its looping idle clip; the others from their attack clip.
            animator.defaultClip = type == BulletType.Knife ? Clip(0.6f, "SpawnBullet", 0.3f) : Clip(1, null, 0);
            // Playing the state "Base Layer.Attack" runs this 0.3 s clip once and sends
            // SpawnBullet at 0.15 s, after which the animator returns to the default clip.
            animator.AttachClip("Base Layer.Attack", Clip(0.3f, "SpawnBullet", 0.15f));
            Set(tower.GetComponent<Tower>(), ("attackDelay", 1f), ("bulletSpeed", 10f), ("bullet", bullet), ("bulletType", type), ("cost", cost));
            // The TowerChild tag marks the sprite child that carries the 2D box collider.
            GameObject sprites = Make(name + "Sprite", tower.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
            sprites.tag = "TowerChild";
            // The drag marker starts hidden inside each tower.
            Make("DragMarker", tower.transform, typeof(SpriteRenderer)).SetActive(false);
            return tower;
        }

        private static GameObject MakeEnemy(MonsterType type, float speed, int maxHP, Transform templates)
        {
            // The object name comes from the enum value, for example "Zombie".
            GameObject enemy = Make(type.ToString(), templates, typeof(Enemy), typeof(Animator), typeof(BoxCollider2D), typeof(SpriteRenderer));
            enemy.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            Set(enemy.GetComponent<Enemy>(), ("speed", speed), ("type", type), ("maxHP", maxHP));
            return enemy;
        }

        private static GameObject MakeKind(string name, NPCType type, string talkingName, GameObject answerButton, Transform templates)
        {
            GameObject kind = Make(name, templates, typeof(NPC), typeof(Animator), typeof(BoxCollider2D), typeof(SpriteRenderer));
            kind.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            Set(kind.GetComponent<NPC>(), ("type", type), ("speed", 2f));
            // MakeTalker adds the Talkative to this same template, with a dialogue file named
            // after the object.
            MakeTalker(kind, name, talkingName, 1, answerButton);
            return kind;
        }

        /// <summary>
        /// A Talkative with its dialogue canvas: name and phrase texts and a NextButton with a label.
        /// </summary>
        private static void MakeTalker(GameObject speaker, string file, string talkingName, int dialoguesCount, GameObject answerButton)
        {
            // Each talker gets its own dialogue canvas as a child, hidden at first.
            GameObject canvas = Make("DialogueCanvas", speaker.transform, typeof(RectTransform), typeof(Canvas));
            TMP_Text nameText = MakeText("Name", canvas.transform);
            TMP_Text phraseText = MakeText("Phrase", canvas.transform);
            // MakeButton gives NextButton a Label as its first child before the NextButton
            // component is added.
            MakeButton("NextButton", canvas.transform, string.Empty, null).AddComponent<NextButton>();
            canvas.SetActive(false);
            // The answer button sizes and offsets are given as fractions, and the appear times are
            // in seconds.
            Set(speaker.AddComponent<Talkative>(), ("dialoguesJsonFileName", file), ("phrasesText", phraseText), ("talkingName", talkingName),
                ("talkingNameText", nameText), ("answerButton", answerButton), ("answerButtonWidth", 0.25f), ("answerButtonDX", 0.3f),
                ("answerButtonOffsetX", 0.5f), ("answerButtonHeight", 0.1f), ("answerButtonY", 0.2f), ("canvasAppearTime", 0.5f),
                ("textAppearTime", 0.03f), ("nextButtonTextAppearTime", 0.03f), ("nextButtonTextText", "Далее"),
                ("endDialogueButtonTextText", "Закончить"), ("answerTextAppearTime", 0.03f), ("dialoguesCount", dialoguesCount));
        }

        private static void MakeResourceSpawner(MineralResourceType type, int count, Vector2 leftBottom, Vector2 rightUp, Transform templates)
        {
            // MineralResource is filled through its accessible members directly rather than
            // through Set.
            GameObject resource = Make(type.ToString(), templates, typeof(MineralResource), typeof(Animation), typeof(Destroyable), typeof(CircleCollider2D), typeof(SpriteRenderer));
            MineralResource mineral = resource.GetComponent<MineralResource>();
            mineral.MaxCount = count;
            mineral.Type = type;
            mineral.AttackSound = new AudioClip { length = 0.3f };
            mineral.AttackAnimation = Clip(0.25f, null, 0);
            // The final attack clip lasts 0.4 s and sends DestroyGameObject at 0.3 s, while the
            // plain attack clip sends no event.
            mineral.FinalAttackAnimation = Clip(0.4f, "DestroyGameObject", 0.3f);
            Set(Make(type + "Spawner", null, typeof(MineralResourcesSpawner)).GetComponent<MineralResourcesSpawner>(),
                ("mineralResource", resource), ("leftBottomSpawnAreaPoint", leftBottom), ("rightUpSpawnAreaPoint", rightUp));
        }

        private static AnimationClip Clip(float length, string functionName, float time)
        {
            AnimationClip clip = new AnimationClip { length = length };
            // With a null name the clip has length only and sends no events.
            if (functionName != null)
            {
                clip.AddEvent(new AnimationEvent { functionName = functionName, time = time });
            }
            return clip;
        }

        private static GameObject Make(string name, Transform parent, params Type[] types)
        {
            GameObject gameObject = new GameObject(name, types);
            // Passing false keeps the local position at zero under any parent; a null parent
            // leaves the object as a root.
            gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        private static TMP_Text MakeText(string name, Transform parent)
        {
            return Make(name, parent, typeof(RectTransform), typeof(TMP_Text)).GetComponent<TMP_Text>();
        }

        /// <summary>
        /// A button whose first child is its label.
        /// </summary>
        private static GameObject MakeButton(string name, Transform parent, string label, UnityAction onClick)
        {
            GameObject button = Make(name, parent, typeof(RectTransform), typeof(Button), typeof(Image));
            // The label is made right after the button, so it is always child 0, which Host's
            // Label relies on.
            MakeText("Label", button.transform).text = label;
            // Template buttons pass null and get no listener.
            if (onClick != null)
            {
                button.GetComponent<Button>().onClick.AddListener(onClick);
            }
            return button;
        }

        /// <summary>
        /// Fills serialized fields, private ones too, as the editor's inspector would.
        /// </summary>
        private static T Set<T>(T component, params (string Field, object Value)[] values)
        {
            foreach (var (field, value) in values)
            {
                // The field is looked up on the static type T, so a private field declared only in
                // a base class is not found. A missing name throws on the null FieldInfo, and a
                // value of the wrong type makes SetValue throw.
                typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
            }
            return component;
        }
    }
}
