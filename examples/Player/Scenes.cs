using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    // Marks a builder of the scene the game loads under that name.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SceneAttribute : Attribute
    {
        public SceneAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    // The scenes the game loads by name, built in code when SceneManager loads that name.
    public static partial class Scenes
    {
        public const string Intro = "Intro";
        public const string MicrogameTest = "MicrogameTest";

        public static void Register()
        {
            foreach (MethodInfo builder in typeof(Scenes).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                SceneAttribute scene = builder.GetCustomAttribute<SceneAttribute>();
                if (scene != null)
                {
                    Host.SceneBuilders[scene.Name] = (Action)builder.CreateDelegate(typeof(Action));
                }
            }
        }

        // The main camera rig: one for the whole run (it keeps itself across loads).
        public static MainCameraScript CameraRig()
        {
            if (MainCameraScript.Instance)
            {
                return MainCameraScript.Instance;
            }
            GameObject rig = Build.Object("MainCameraRig");
            Camera camera = Build.Object("Main Camera", rig.transform).AddComponent<Camera>();
            camera.gameObject.tag = "MainCamera";
            GameInfo gameInfo = ScriptableObject.CreateInstance<GameInfo>();
            gameInfo.name = "GameInfo";
            Build.FillSerialized(gameInfo);
            gameInfo._microGameCollections = Collections();
            GameObject gameOver = Build.Object("GameOverScreen", rig.transform);
            gameOver.SetActive(false);
            Build.Child<BGMCrossFadeScript>(rig.transform, "BGM");
            Settings(rig.transform);
            return Build.Add<MainCameraScript>(rig,
                ("Camera", camera),
                ("ScreenShake", Build.Add<ShakeScript>(camera.gameObject)),
                ("Sway", Build.Child<SwayScript>(rig.transform, "Sway")),
                ("GameInfo", gameInfo),
                ("_gameOverScreen", gameOver));
        }

        // The scene every microgame is played in: controller, timer, cursor, screen, return button, dialogue and camera.
        [Scene(MicrogameController.SceneName)]
        public static void MicroGameScene()
        {
            GameObject root = Build.Object("MicrogameController");
            SoundManagerScript snd = Build.Sounds(root.transform, "fuse", "explode", "click down", "click up", "appear", "disappear", "skip");

            GameObject timer = Build.Object("Timer", root.transform, 0, 4);
            GameObject bomb = Build.Object("Bomb", timer.transform);
            Build.Object("Fuse Spark", bomb.transform);
            GameObject explosion = Build.Object("Explosion", timer.transform);
            explosion.SetActive(false);
            GameObject health = Build.Object("Health", timer.transform);
            health.SetActive(false);
            Rigidbody2D[] healthSkulls = { Skull(health.transform), Skull(health.transform), Skull(health.transform) };
            TimerScript timerScript = Build.Add<TimerScript>(timer,
                ("_fuseMaskPivot", Build.Object("Fuse Mask", timer.transform).transform),
                ("_fuse", Build.Object("Fuse", timer.transform, 2, 0).transform),
                ("_bomb", bomb),
                ("_explosion", explosion),
                ("_camShake", Build.Child<ShakeScript>(root.transform, "Timer Shake")),
                ("_skullParticle", Skull(timer.transform)),
                ("_snd", snd),
                ("_healthParent", health),
                ("_healthParticles", healthSkulls));

            GameObject screen = Build.Object("Game Screen", root.transform);
            GameObject loading = Build.Object("Loading", screen.transform);
            loading.SetActive(false);
            GameScreenScript gameScreen = Build.Add<GameScreenScript>(screen,
                ("ScalePivot", Build.Object("Scale Pivot", screen.transform).transform),
                ("_loadingScreen", loading),
                ("_bgCanvasGroup", screen.AddComponent<CanvasGroup>()));

            GameObject cursor = Build.Object("Cursor", root.transform);
            CursorScript cursorScript = Build.Add<CursorScript>(cursor,
                ("_moveSpeed", 60f),
                ("_moveDampen", 8f),
                ("_bounds", new Rect(0, 0, 8.5f, 4.5f)),
                ("_worldScreenBounds", new Rect(0, 0, 8.5f, 4.5f)),
                ("_pivot", Build.Object("Pivot", cursor.transform).transform),
                ("_squish", cursor.AddComponent<Squishy3D>()),
                ("_rend", Build.Renderer(cursor)),
                ("_clickColor", Color.grey),
                ("_clickSprite", Build.Sprite()),
                ("_snd", snd));
            cursor.SetActive(false);

            GameObject returnButton = Build.Object("Return Button", root.transform, 7.5f, 4);
            returnButton.AddComponent<BoxCollider2D>();
            CursorObject returnCursorObject = Build.Add<CursorObject>(returnButton);
            ReturnButtonScript returnScript = Build.Add<ReturnButtonScript>(returnButton,
                ("_pivot", Build.Object("Pivot", returnButton.transform).transform),
                ("_distance", 0.3f),
                ("_squish", returnButton.AddComponent<Squishy3D>()));
            returnCursorObject._onClickUp.AddPersistentListener(returnScript.OnClickUp);
            returnCursorObject._onHoverEnter.AddPersistentListener(() => returnScript.OnHover(true));
            returnCursorObject._onHoverExit.AddPersistentListener(() => returnScript.OnHover(false));
            returnButton.SetActive(false);

            Dialogue(root.transform, true, snd);

            Camera gameCamera = Build.Object("Game Camera", root.transform, 0, 0, -10).AddComponent<Camera>();
            gameCamera.orthographic = true;
            gameCamera.orthographicSize = 5;
            AudioSource music = Build.Sound(root.transform, "Music", 10);
            music.loop = true;

            Build.Add<MicrogameController>(root,
                ("_timer", timerScript),
                ("_gameScreen", gameScreen),
                ("_text", Build.Child<TextMeshProUGUI>(root.transform, "Game Text")),
                ("Cursor", cursorScript),
                ("ScreenShake", Build.Child<ShakeScript>(root.transform, "Screen Shake")),
                ("GameCamera", gameCamera),
                ("CurrentMusicSource", music),
                ("ReturnButton", returnScript));
        }

        private static Rigidbody2D Skull(Transform parent)
        {
            GameObject holder = Build.Object("Skull Holder", parent);
            GameObject skull = Build.Object("Skull Particle", holder.transform);
            skull.SetActive(false);
            return skull.AddComponent<Rigidbody2D>();
        }

        // A dialogue box: the world's (DialogueScript.Instance) or the one over microgames (MicroGameInstance).
        public static DialogueScript Dialogue(Transform parent, bool isMicroGameDialogue, SoundManagerScript snd)
        {
            GameObject box = Build.Object(isMicroGameDialogue ? "MicroGame Dialogue" : "Dialogue", parent);
            System.Type settingsType = typeof(DialogueScript).GetNestedType("ActorSettings", System.Reflection.BindingFlags.NonPublic);
            System.Array settings = System.Array.CreateInstance(settingsType, 3);
            Actor[] actors = { Actor.NONE, Actor.Death, Actor.Midi };
            for (int i = 0; i < actors.Length; i++)
            {
                settings.SetValue(Build.New(settingsType, ("actor", actors[i]), ("color", Color.white), ("sound", "talk")), i);
            }
            GameObject portrait = Build.Object("Portrait", box.transform);
            return Build.Add<DialogueScript>(box,
                ("_isMicroGameDialogue", isMicroGameDialogue),
                ("_appearSpeed", 10f),
                ("_lettersAtATime", 2),
                ("_letterDisplayDelay", 0.02f),
                ("_pauseChars", ".!?"),
                ("_softPauseChars", ","),
                ("_actorSettings", settings),
                ("_title", Build.Child<TextMeshProUGUI>(box.transform, "Title")),
                ("_text", Build.Child<TextMeshProUGUI>(box.transform, "Text")),
                ("_canvasGroup", box.AddComponent<CanvasGroup>()),
                ("_textGroup", Build.Child<CanvasGroup>(box.transform, "Text Group")),
                ("_box", Build.Object("Box", box.transform).AddComponent<RectTransform>()),
                ("_effect", Build.Object("Effect", box.transform)),
                ("_shake", box.AddComponent<ShakeScript>()),
                ("_squish", box.AddComponent<Squishy3D>()),
                ("_portraitRend", portrait.AddComponent<Image>()),
                ("_portrait", portrait),
                ("_paperBall", Build.Object("Paper Ball", box.transform)),
                ("_portraitSway", portrait.AddComponent<SwayScript>()),
                ("_buttonPrompt", Build.Object("Button Prompt", box.transform)),
                ("_snd", snd));
        }

        // The intro: a TV falls in the dark; orbit and zoom in with the Move axes to play its tape (the alarm clock).
        [Scene(Intro)]
        public static void IntroScene()
        {
            CameraRig();
            GameObject floor = Build.Object("Floor", null, 0, -0.5f);
            floor.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);

            GameObject tv = Build.Object("TV", null, 0, 1.5f);
            tv.AddComponent<BoxCollider>();
            MeshRenderer tvRend = tv.AddComponent<MeshRenderer>();
            tvRend.material = new Material(Shader.Find("Standard"));
            Transform tvForward = Build.Object("TV Forward", tv.transform).transform;

            Transform orbit = Build.Object("Orbit").transform;
            Transform camForward = Build.Object("Cam Forward", orbit).transform;
            GameObject lights = Build.Object("Lights");
            GameObject whiteNoise = Build.Object("White Noise");
            whiteNoise.SetActive(false);
            AudioSource drone = Build.Sound(null, "Drone", 10);
            drone.volume = 0.5f;

            Build.Add<IntroTVScript>(tv,
                ("_minForceToSquish", 1f),
                ("_squish", tv.AddComponent<Squishy3D>()),
                ("_rb", tv.AddComponent<Rigidbody>()),
                ("_orbit", orbit),
                ("_speed", new Vector2(300, 4)),
                ("_orbitCenter", tv.transform),
                ("_orbitYPos", 1f),
                ("_orbitLimits", new Vector2(60, 0.5f)),
                ("_orbitCamTarget", Build.Target("Orbit Cam Target", orbit, 0, 1, -5)),
                ("_camTarget", Build.Target("TV Cam Target", tv.transform, 0, 0, -2)),
                ("_tvRend", tvRend),
                ("_gameMat", new Material(Shader.Find("Standard"))),
                ("_microGame", Microgames.IntroAlarm()),
                ("_controlsRend", new[] { Build.Renderer(Build.Object("Controls")) }),
                ("_lights", lights),
                ("_tvForward", tvForward),
                ("_camForward", camForward),
                ("_zoomOutTarget", Build.Target("Zoom Out Target", null, 0, 3, -10)),
                ("_snd", Build.Sounds(tv.transform, "tv fall", "move hor", "move ver", "move loop")),
                ("_drone", drone),
                ("_whiteNoise", whiteNoise));
        }

        // The game's own microgame tester: type part of a microgame's name, Return plays it.
        [Scene(MicrogameTest)]
        public static void MicrogameTestScene()
        {
            CameraRig();
            Microgames.AddAll();
            EventSystem eventSystem = Build.Add<EventSystem>(Build.Object("EventSystem"));
            GameObject ui = Build.Object("UI");
            TMP_InputField inputField = Build.Child<TMP_InputField>(ui.transform, "Search");
            TMP_InputField messageField = Build.Child<TMP_InputField>(ui.transform, "Message");
            Toggle infiniteTime = Build.Child<Toggle>(ui.transform, "Infinite Time");
            DEBUG_MicrogameTestScene tester = Build.Add<DEBUG_MicrogameTestScene>(Build.Object("Tester"),
                ("_inputField", inputField),
                ("_preview", Build.Child<TextMeshProUGUI>(ui.transform, "Preview")),
                ("_eventSystem", eventSystem),
                ("_infiniteTimeToggle", infiniteTime),
                ("_UI", ui),
                ("_messageField", messageField));
            inputField.onValueChanged.AddPersistentListener(tester.OnValueChanged);
            inputField.onEndEdit.AddPersistentListener(tester.LoadMicroGame);
            messageField.onValueChanged.AddPersistentListener(tester.OnValueChangedMessageBox);
            infiniteTime.onValueChanged.AddPersistentListener(tester.SetInfiniteTime);
        }
    }
}
