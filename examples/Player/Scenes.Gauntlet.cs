/*
 * Builds, in code, the scenes around the couch gauntlets: the gauntlet couch (first run and
 * remix), the kill screen, the basement's tape library, the two projector credits scenes, the
 * new-tapes popup and the chapter map. Each scene method creates bare GameObjects through Build
 * and fills each script's serialized fields from name and value pairs. Menu buttons are then tied
 * to that script's methods as persistent listeners. Menu, Listen, Talk, Event, Lerper, Hidden and
 * Shown are shared helpers for this. Each script is added only after every object its fields point
 * at exists, and its listeners are hooked only after the script itself exists. Collections hands
 * GameInfo the tape lists, each asset made from a builder in the arrays here through Tape.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Melnero.MicroGames;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace GamePlayer
{
    // The couch gauntlets (first one and remix), the kill screen, the basement's tape library, the credits, the new-tapes popup and the map.
    public static partial class Scenes
    {
        /// <summary>
        /// The scene name under which the first gauntlet is registered, through the Scene attribute
        /// on InitialMicroGames.
        /// </summary>
        public const string Gauntlet = "InitialMicroGames";
        /// <summary>
        /// One constant names the collection both in Collections and in the _collectionName that
        /// InitialMicroGames gives the sequencer, so the two always match.
        /// </summary>
        public const string BasementCollection = "basement";

        // The tapes of the first gauntlet, chapter BASEMENT (a MicroGame asset's default chapter); its boss, with IsBoss and health, in BasementBosses.
        public static readonly Func<MicroGame>[] BasementTapes = { Microgames.IntroAlarm, Microgames.HotDog, Microgames.LivingFood, Microgames.Hangman, Microgames.Signing, Microgames.Grave };
        /// <summary>
        /// Order matters: MapScreen reads the first entry as the chapter 1 boss for its completion
        /// check.
        /// </summary>
        public static readonly Func<MicroGame>[] BasementBosses = { Microgames.SkeletonBoss };

        // GameInfo's collections: the gauntlets' tapes and the remix that the tape library fills.
        public static GameInfo.MicroGameCollection[] Collections()
        {
            // Three collections: the basement gauntlet with tapes and bosses, "remix" with no
            // tapes set here, and the restaurant tapes. Each builder delegate is run through Tape
            // to get its asset.
            return new[]
            {
                new GameInfo.MicroGameCollection
                {
                    // Uses the same constant that the couch gauntlet passes as its collection
                    // name.
                    collectionName = BasementCollection,
                    microGames = BasementTapes.Select(Tape).ToList(),
                    bossMicroGames = BasementBosses.Select(Tape).ToList(),
                },
                new GameInfo.MicroGameCollection { collectionName = "remix" },
                new GameInfo.MicroGameCollection { collectionName = RestaurantCollection, microGames = RestaurantTapes.Select(Tape).ToList() },
            };
        }

        // The couch in front of the TV: three skeletons are the lives; the tapes of the collection play on the TV.
        [Scene(Gauntlet)]
        public static void InitialMicroGames()
        {
            // Plays the basement collection with remix off, which also sets the prologue-perfect
            // achievement ID on the sequencer.
            Couch(BasementCollection, false);
        }

        /// <summary>
        /// Scene name of the remix couch; it plays the "remix" collection set up in Collections.
        /// </summary>
        [Scene("RemixMicrogames")]
        public static void RemixMicrogames()
        {
            // "remix" must match the collection name given in Collections. The true flag goes to
            // both the score display and the sequencer.
            Couch("remix", true);
        }

        /// <summary>
        /// Builds the whole couch scene and hands it to one CH1Sequencer. The build order is the
        /// camera rig and sounds, then the three lives, then the TV with its game screen and score,
        /// then the win menu and medals, then the speed-up overlay. The sequencer comes last
        /// because its fields point at all of these.
        /// </summary>
        private static void Couch(string collection, bool remix)
        {
            CameraRig();
            // One sound manager with every cue the sequencer may play, from the lives' fall
            // through the speed-ups to the final win.
            SoundManagerScript snd = Build.Sounds(null, "fall", "game start", "zoom in", "zoom in sound", "zoom out", "zoom out sound",
                "won microgame", "lost microgame", "speed up", "boss fight", "game over", "win all microgames");
            // Range(0, 3) gives i = 0, 1, 2, which CouchPlayer places at x = -1, 0 and 1.
            CouchPlayerScript[] players = Enumerable.Range(0, 3).Select(CouchPlayer).ToArray();
            // The TV sits at (0, 2, 3), one unit in front of the Game Cam target at (0, 2, 1),
            // where the sequencer zooms for each tape.
            GameObject tv = Build.Object("TV", null, 0, 2, 3);
            GameObject screen = Build.Object("Game Screen", tv.transform);
            GameObject loading = Build.Object("Loading", screen.transform);
            // The loading screen starts hidden under the game screen; it is handed to
            // GameScreenScript to show.
            loading.SetActive(false);
            // The screen's own transform is the scale pivot, so scaling it also scales the loading
            // child.
            GameScreenScript gameScreen = Build.Add<GameScreenScript>(screen, ("ScalePivot", screen.transform), ("_loadingScreen", loading));
            // Switched off only after GameScreenScript was added, so the screen starts hidden.
            screen.SetActive(false);
            // Title, score text, squish and shake all live on the TV object or its children. The
            // remix flag is passed on as well.
            ScoreDisplayScript score = Build.Child<ScoreDisplayScript>(tv.transform, "Score",
                ("_title", Build.Child<TextMeshPro>(tv.transform, "Title")),
                ("_scoreDisplay", new[] { Build.Child<TextMeshPro>(tv.transform, "Score Text") }),
                ("_squish", tv.AddComponent<Squishy3D>()),
                ("_shake", tv.AddComponent<ShakeScript>()),
                ("_titleShake", Build.Child<ShakeScript>(tv.transform, "Title Shake")),
                ("_remix", remix));

            // The menu shown after the last tape; its two buttons lead to the basement and to the
            // credits.
            GameObject win = Build.Object("Win Screen");
            // Listeners are added further down, once the sequencer exists to receive them.
            MenuButtonScript toBasement = MenuButton(win.transform, "continue");
            MenuButtonScript toCredits = MenuButton(win.transform, "credits");
            // The menu is driven by the vertical axis with direction -1. Its first button,
            // continue, is the default selection.
            MenuControllerScript winMenu = Menu(win, "Move Vertical", -1, toBasement, toCredits);
            // Hidden until the sequencer brings it up.
            win.SetActive(false);
            // The order is fixed: the first three go to _medals as gold, silver, bronze, and the
            // fourth becomes _perfectSplash.
            GameObject[] medals = { Build.Object("Gold"), Build.Object("Silver"), Build.Object("Bronze"), Build.Object("Perfect") };
            // Every medal and the perfect splash start hidden.
            medals.ToList().ForEach(x => x.SetActive(false));

            // Holder for the speed-up overlay; its text, canvas group, post-process volume and
            // sway are all added to it below.
            GameObject speedUp = Build.Object("Speed Up");
            // A speed-up runs at time scale 1.3. The cameras are Game Cam (0, 2, 1) before the TV,
            // Default Cam (0, 1, -5) behind the couch, and End Cam (0, 1, -3). Only the first
            // gauntlet gets the perfect-run achievement ID.
            CH1Sequencer sequencer = Build.Add<CH1Sequencer>(Build.Object("Sequencer"),
                ("_collectionName", collection),
                ("_speedUpTimeScale", 1.3f),
                ("_remix", remix),
                ("_gameCamPosition", Build.Target("Game Cam", null, 0, 2, 1)),
                ("_defaultCamPosition", Build.Target("Default Cam", null, 0, 1, -5)),
                ("_endCamPosition", Build.Target("End Cam", null, 0, 1, -3)),
                ("_gameScreen", gameScreen),
                ("_tvScreen", screen.transform),
                ("_couchPlayers", players),
                ("_scoreDisplay", score),
                ("_winScreenMenu", winMenu),
                ("_medals", medals.Take(3).ToArray()),
                ("_perfectSplash", medals[3]),
                ("_speedUpText", Build.Child<TextMeshProUGUI>(speedUp.transform, "Speed Up Text")),
                ("_speedUpGroup", speedUp.AddComponent<CanvasGroup>()),
                ("_speedUpVolume", speedUp.AddComponent<PostProcessVolume>()),
                ("_speedUpSway", speedUp.AddComponent<SwayScript>()),
                ("_snd", snd),
                ("_achievementID", remix ? "" : "ACH_PROLOGUE_PERFECT"));
            // Hooked after the sequencer exists, because the listener is its method.
            Listen(toBasement, sequencer.TransitionToBasement);
            // Wrapped in a lambda because a UnityAction takes no argument and this call passes 1.
            Listen(toCredits, () => sequencer.TransitionToProjectorScreen(1));
        }

        /// <summary>
        /// One life on the couch, built from a head with animations and bounce, a hidden dead
        /// effect and its own sounds.
        /// </summary>
        private static CouchPlayerScript CouchPlayer(int i)
        {
            // For i = 0, 1, 2 this gives x = -1, 0, 1, centred under the TV.
            GameObject player = Build.Object("Couch Player " + i, null, i - 1, 0);
            GameObject head = Build.Object("Head", player.transform, 0, 1);
            GameObject dead = Build.Object("Dead Effect", player.transform);
            dead.SetActive(false);
            SoundManagerScript snd = Build.Sounds(player.transform, "scream", "land");
            // Each animation has one blank sprite frame and only its name differs; the names are
            // idle, score and dead.
            Func<string, AnimatedScript.SpriteAnimation> anim = name => new AnimatedScript.SpriteAnimation { name = name, frames = new[] { Build.Sprite() } };
            // The head carries the animation, renderer, bounce (force 4, gravity 40) and a sway.
            // The squish, shake and talk sway sit on the player root.
            CouchPlayerScript couchPlayer = Build.Add<CouchPlayerScript>(player,
                ("_head", Build.Add<AnimatedScript>(head, ("_rend", Build.Renderer(head)), ("_animations", new[] { anim("idle"), anim("score"), anim("dead") }))),
                ("_bounce", Build.Add<BouncerScript>(head, ("_force", 4f), ("_gravity", 40f))),
                ("_squish", player.AddComponent<Squishy3D>()),
                ("_headSway", head.AddComponent<SwayScript>()),
                ("_shake", player.AddComponent<ShakeScript>()),
                ("_deadEffect", dead),
                ("_snd", snd),
                ("_deathScream", snd.transform.Find("scream").GetComponent<AudioSource>()),
                ("_talkSway", player.AddComponent<SwayScript>()));
            // Each life is built inactive and handed to the sequencer that way.
            player.SetActive(false);
            return couchPlayer;
        }

        // A menu button: its text, and what selecting it does (the inspector's listeners).
        public static MenuButtonScript MenuButton(Transform parent, string text, params UnityAction[] onSelected)
        {
            // The object is named after its text, which is also how GameObject.Find locates it.
            GameObject go = Build.Object(text, parent);
            // The label shows the plain text; the "> " hover prefix is handed to the button as its
            // own field.
            TextMeshProUGUI label = go.AddComponent<TextMeshProUGUI>();
            label.text = text;
            // The button's own transform is its cursor pivot.
            MenuButtonScript button = Build.Add<MenuButtonScript>(go, ("_text", label), ("_hoverPrefix", "> "), ("CursorPivot", go.transform));
            // Each listener is appended in the order given; none at all is allowed, and callers
            // then add them later with Listen.
            foreach (UnityAction call in onSelected)
            {
                // Persistent listeners live on the button's serialized _onSelected event, the same
                // place the inspector's would.
                Listen(button, call);
            }
            return button;
        }

        private static void Listen(MenuButtonScript button, UnityAction onSelected)
        {
            // Reads the button's private _onSelected event and appends the call as a persistent
            // listener.
            Build.Get<UnityEvent>(button, "_onSelected").AddPersistentListener(onSelected);
        }

        private static MenuControllerScript Menu(GameObject go, string axis, int axisDir, params MenuSelectable[] buttons)
        {
            // The control delay is 0.1 s. The first button becomes the default selection; with no
            // buttons, as for the tape menu, the default is null.
            return Build.Add<MenuControllerScript>(go, ("_axis", axis), ("_axisDir", axisDir), ("_controlDelay", 0.1f), ("_selectables", buttons), ("_defaultSelected", buttons.FirstOrDefault()));
        }

        // A dialogue line; its events run when it shows and when it closes; options are chosen after it.
        private static DialogueChunkCollection Talk(Actor actor, string text, UnityAction onShown = null, UnityAction onEnded = null, params DialogueOption[] options)
        {
            // Fills the chunk's text and skelebro fields by name, since the chunk is created
            // through Build.New.
            DialogueChunk chunk = (DialogueChunk)Build.New(typeof(DialogueChunk), ("text", text), ("skelebro", actor));
            // The options are offered after this line, so a chosen option's own dialogue follows
            // it.
            chunk.dialogueOptions.Value = options;
            // Null callbacks become empty events through Event, so neither event field is left
            // null.
            chunk.extraOptions.onDialogue = Event(onShown);
            chunk.extraOptions.onDialogueEnded = Event(onEnded);
            // Every Talk result is a collection holding just this one chunk.
            return new DialogueChunkCollection { Value = new[] { chunk } };
        }

        /// <summary>
        /// Returns an empty UnityEvent for a null call. Otherwise the call is added as a persistent
        /// listener, so it survives as serialized data.
        /// </summary>
        private static UnityEvent Event(UnityAction call)
        {
            UnityEvent unityEvent = new UnityEvent();
            if (call != null)
            {
                unityEvent.AddPersistentListener(call);
            }
            // The event is always a fresh one, so two chunks never share a listener list.
            return unityEvent;
        }

        // After the last life: Death offers to take away one of the three most-lost tapes, then the game goes on.
        [Scene("KillScreen")]
        public static void KillScreen()
        {
            // Besides the camera rig, the scene holds Death, his dialogue, and three tape slots
            // that can explode.
            CameraRig();
            SoundManagerScript snd = Build.Sounds(null, "death enter", "explosion", "talk", "bleep_notalk", "appear", "disappear", "skip", "paper");
            // The dialogue box shares this scene's sound manager, including talk, skip and paper.
            Dialogue(null, false, snd);
            KIllScreen_MicrogameSlot[] slots = new KIllScreen_MicrogameSlot[3];
            // One slot per tape Death offers; the three option names further down line up with
            // these indices.
            for (int i = 0; i < slots.Length; i++)
            {
                // x = i * 2 - 2 gives -2, 0 and 2 for LEFT, MIDDLE and RIGHT.
                GameObject slot = Build.Object("Slot " + i, null, i * 2 - 2, 1);
                GameObject explosion = Build.Object("Explosion", slot.transform);
                // The explosion starts hidden for the slot to show.
                explosion.SetActive(false);
                slots[i] = Build.Add<KIllScreen_MicrogameSlot>(slot, ("_rend", Build.Renderer(slot)), ("_pivot", Build.Object("Pivot", slot.transform)),
                    ("_explosion", explosion), ("_snd", snd));
            }
            // Death carries the KillScreenScript, its exit camera target at (0, 1, -2), and a talk
            // sway.
            GameObject death = Build.Object("Death");
            KillScreenScript killScreen = Build.Add<KillScreenScript>(death, ("_exitTarget", Build.Target("Exit Cam", null, 0, 1, -2)),
                ("_slots", slots), ("_talkSway", death.AddComponent<SwayScript>()));
            // Built once and used twice, as the KEEP THEM answer and as _exitDialogue. When it
            // closes, the level exits.
            DialogueChunkCollection exit = Talk(Actor.Death, "SEE YOU SOON.", null, killScreen.ExitLevel);
            string[] names = { "LEFT", "MIDDLE", "RIGHT" };
            // Gives four options. Options 0 to 2 show "GONE" and, as that line shows, kill the
            // matching slot's tape; when it closes, the level exits. The fourth, KEEP THEM, goes
            // straight to the exit line.
            DialogueOption[] options = Enumerable.Range(0, 3).Select(i => new DialogueOption
            {
                name = names[i],
                type = DialogueOptionType.Dialogue,
                dialogue = Talk(Actor.Death, "GONE. SEE YOU SOON.", slots[i].KillMicroGame, killScreen.ExitLevel),
            }).Append(new DialogueOption { name = "KEEP THEM", type = DialogueOptionType.Dialogue, dialogue = exit }).ToArray();
            // The opening question carries the four options. It is set by field name, after the
            // options exist.
            Build.Set(killScreen, "_introDialogue", Talk(Actor.Death, "I CAN TAKE ONE OF THESE TAPES AWAY, WHICH ONE?", null, null, options));
            Build.Set(killScreen, "_exitDialogue", exit);
        }

        // The basement's VCR and tape shelf: browse the tapes, try one, put tapes in the remix and play it.
        public static TapeCollectionScript TapeLibrary()
        {
            // Builds the VCR, the tape shelf and its UI and returns the TapeCollectionScript, with
            // every button wired to it.
            CameraRig();
            SoundManagerScript snd = Build.Sounds(null, "scroll", "insert");
            GameObject library = Build.Object("Tape Library");
            Transform ui = Build.Object("Library UI", library.transform).transform;
            Func<string, TextMeshProUGUI> text = name => Build.Child<TextMeshProUGUI>(ui, name);
            MenuButtonScript remixButton = MenuButton(ui, "add to remix");
            MenuButtonScript tryButton = MenuButton(ui, "try tape");
            MenuButtonScript statsButton = MenuButton(ui, "show stats");
            MenuButtonScript remixOptions = MenuButton(ui, "remix options");
            MenuButtonScript play = MenuButton(ui, "play tapes");
            MenuButtonScript selectAll = MenuButton(ui, "select all");
            MenuButtonScript back = MenuButton(ui, "back");
            MenuButtonScript close = MenuButton(ui, "close");
            // Play tapes starts unselectable, so the remix menu opens with it skipped.
            play.IsButtonSelectable = false;
            // The per-tape options menu. These five buttons are also the _unlockedOptions set.
            // Locked tapes offer only remix options and close.
            MenuControllerScript menu = Menu(Build.Object("Options", ui), "Move Vertical", -1, remixButton, tryButton, statsButton, remixOptions, close);
            // A second menu over the same UI; back and remix options both toggle it.
            MenuControllerScript remixMenu = Menu(Build.Object("Remix Menu", ui), "Move Vertical", -1, play, selectAll, back);
            // One shelf tape: locked and unlocked looks, a highlight, a check mark and a model.
            // The hover events of its own button drive the highlight.
            GameObject tapePrefab = Host.Prefab("Tape", root =>
            {
                // The order fixes the indices used below: 0 Locked, 1 Unlocked, 2 Highlight, 3
                // Check Mark, 4 Model.
                GameObject[] parts = new[] { "Locked", "Unlocked", "Highlight", "Check Mark", "Model" }.Select(x => Build.Object(x, root.transform)).ToArray();
                // Highlight and check mark (indices 2 and 3) start hidden.
                parts[2].SetActive(false);
                parts[3].SetActive(false);
                // The tape's pivot is its own root. Its x range is -1 to 3.
                LibraryTape tape = Build.Add<LibraryTape>(root, ("_nameField", Build.Child<TextMeshProUGUI>(root.transform, "Name")),
                    ("_locked", parts[0]), ("_unlocked", parts[1]), ("_selectedHighlight", parts[2]), ("_squish", root.AddComponent<Squishy3D>()),
                    ("_pivot", root.transform), ("_xRange", new Vector2(-1, 3)), ("_checkMark", parts[3]), ("_modelTape", parts[4]));
                MenuButtonScript button = Build.Add<MenuButtonScript>(root);
                // Hover start and end both call the tape's OnHover, with true and then false.
                Build.Get<UnityEvent>(button, "_onHover").AddPersistentListener(() => tape.OnHover(true));
                Build.Get<UnityEvent>(button, "_onHoverEnd").AddPersistentListener(() => tape.OnHover(false));
            });
            // The VCR only needs the two named clips. They are empty, so playing them changes
            // nothing but still finds the clip names.
            Animation vcr = Build.Object("VCR", library.transform).AddComponent<Animation>();
            vcr.AddClip(new AnimationClip { name = "libraryinserttape" }, "libraryinserttape");
            vcr.AddClip(new AnimationClip { name = "librarytakeouttape" }, "librarytakeouttape");
            // Every microgame asset from AddAll goes on the shelf, sorted by gameScreenIndex. The
            // UI canvas starts at alpha 0. The remix and options menus are handed over, along with
            // the tape prefab.
            TapeCollectionScript tapes = Build.Add<TapeCollectionScript>(library,
                ("_includedMicrogames", Microgames.AddAll().OrderBy(x => x.gameScreenIndex).ToArray()),
                ("_menu", menu),
                ("_canvas", Hidden(ui.gameObject.AddComponent<CanvasGroup>())),
                ("_vcrPivot", Lerper("VCR Pivot", library.transform, "up")),
                ("_libraryPivot", Lerper("Library Pivot", library.transform, "start")),
                ("_tapePrefab", tapePrefab),
                ("_tapeMenu", Menu(Build.Object("Tapes", ui), "Move Horizontal", 1)),
                ("_tapeContainer", Build.Object("Shelf", library.transform).transform),
                ("_distanceBetweenTapes", 0.3f),
                ("_xRangeLimits", new Vector2(0.3f, 1.8f)),
                ("_acc", 40f),
                ("_scrollDampen", 8f),
                ("_relativePivot", library.transform),
                ("_unlockedOptions", new MenuSelectable[] { remixButton, tryButton, statsButton, remixOptions, close }),
                ("_lockedOptions", new MenuSelectable[] { remixOptions, close }),
                ("_infoGroup", Build.Child<CanvasGroup>(ui, "Info")),
                ("_statsGroup", Build.Child<CanvasGroup>(ui, "Stats")),
                ("_lockedGroup", Build.Child<CanvasGroup>(ui, "Locked")),
                ("_vcrAnim", vcr),
                ("_snd", snd),
                ("_basementBGM", Build.Clip("basement", 10)),
                ("_collectionBGM", Build.Clip("collection", 10)),
                ("_thumbnail", Build.Child<Image>(ui, "Thumbnail")),
                ("_gameTitle", text("Tape Title")),
                ("_inputMethod", text("Input")),
                ("_playCount", text("Plays")),
                ("_wonCount", text("Wins")),
                ("_deathCount", text("Deaths")),
                ("_chapterTitle", new[] { text("Chapter") }),
                ("_fakeTapeText", text("Tape In VCR")),
                ("_vcrText", text("VCR Text")),
                ("_statsButton", statsButton),
                ("_statsPivot", Lerper("Stats Pivot", ui, "stats")),
                ("_remixButton", remixButton),
                ("_remixOptionsButton", remixOptions),
                ("_remixMenu", remixMenu),
                ("_cursor", Build.Child<UICursorScript>(ui, "Cursor", ("_speed", 10f), ("_menu", menu))),
                ("_playTapesButton", play),
                ("_selectAllButton", selectAll));
            // The buttons are wired only after the library script exists, because each listener is
            // one of its methods.
            Listen(remixButton, tapes.ToggleAddToRemix);
            Listen(tryButton, tapes.TryTape);
            Listen(statsButton, tapes.ToggleInfoPanel);
            Listen(remixOptions, tapes.ToggleRemixMenu);
            Listen(play, tapes.PlayTapes);
            Listen(selectAll, tapes.ToggleSelectAll);
            // Back calls the same toggle as remix options, so it closes the remix menu that button
            // opened.
            Listen(back, tapes.ToggleRemixMenu);
            Listen(close, tapes.CloseMenu);
            return tapes;
        }

        /// <summary>
        /// Sets alpha to 0 and returns the same group, so it can be used inline in a field list.
        /// </summary>
        private static CanvasGroup Hidden(CanvasGroup group)
        {
            group.alpha = 0;
            return group;
        }

        // A TransformLerper that starts where it is ("default") and can move to one other node.
        private static TransformLerper Lerper(string name, Transform parent, string node)
        {
            // Both speeds are 10. The single extra node is an object named name_node, one unit up
            // under the same parent.
            return Build.Lerper(Build.Object(name, parent), 10, 10, (node, Build.Object(name + "_" + node, parent, 0, 1).transform));
        }

        // The projector: the credits roll; Start skips them once the skip text shows.
        [Scene("ProjectorScreen")]
        public static void ProjectorScreen()
        {
            // Short credits; Start skips them once the skip text is shown.
            Projector(false);
        }

        // The full credits, after the episode's end: Start skips them to the title.
        [Scene("ProjectorCredits")]
        public static void ProjectorCredits()
        {
            // The same projector, built with the full-credits flag on.
            Projector(true);
        }

        /// <summary>
        /// A credit entry prefab holds a title and a vertical list of name prefabs. The Credits
        /// script spawns entries from an inline text and shows the skip and thanks texts.
        /// </summary>
        private static void Projector(bool fullCredits)
        {
            CameraRig();
            GameObject namePrefab = Host.Prefab("Name", root =>
            {
                // Each name line is 4 by 0.5 units.
                root.AddComponent<RectTransform>().sizeDelta = new Vector2(4, 0.5f);
                root.AddComponent<TextMeshPro>();
            });
            // The entry caps at y 6 with 0.5 padding. Its names go into the vertical layout group.
            GameObject entryPrefab = Host.Prefab("Credit", root => Build.Add<Credits_Entry>(root,
                ("_title", Build.Child<TextMeshPro>(root.transform, "Title")),
                ("_nameEntryPrefab", namePrefab),
                ("_nameContainer", Build.Child<VerticalLayoutGroup>(root.transform, "Names")),
                ("_rect", root.AddComponent<RectTransform>()),
                ("_maxY", 6f),
                ("_padding", 0.5f)));
            // The credits start five units down, with entries spawning at their Spawn child.
            GameObject credits = Build.Object("Credits", null, 0, -5);
            // The credits text is given inline, with sections split by lines of §, and scrolls at
            // speed 0.02. Credits start as the scene starts. The skip and thanks texts begin
            // hidden, through Shown.
            Build.Add<Credits>(credits,
                ("_creditEntryPrefab", entryPrefab),
                ("_creditSpawn", Build.Object("Spawn", credits.transform).transform),
                ("_creditsFile", new TextAsset("DIRECTOR\nJANE DOE\n§\nPROGRAMMING\nJOHN ROE;ALEX POE\n§\nMUSIC\nALEX POE")),
                ("_skipText", Shown(credits.transform, "PRESS START TO SKIP")),
                ("_thanksForPlaying", Shown(credits.transform, "THANKS FOR PLAYING")),
                ("_snd", Build.Sounds(credits.transform, "projector music", "credits music")),
                ("CreditsSpeed", 0.02f),
                ("_creditsOnStart", true),
                ("_fullCreditsScene", fullCredits));
        }

        // An object that shows a text once it is switched on.
        private static GameObject Shown(Transform parent, string text)
        {
            // The object takes the text as its name, so GameObject.Find by that text finds it.
            GameObject go = Build.Object(text, parent);
            go.AddComponent<TextMeshProUGUI>().text = text;
            // Left inactive, so the text appears only once something turns the object on.
            go.SetActive(false);
            return go;
        }

        // After the credits: new tapes are announced, then the map.
        [Scene("NewTapesPopup")]
        public static void NewTapesPopup()
        {
            CameraRig();
            // The popup text starts hidden; the delayed event below sits on it.
            GameObject popup = Shown(null, "NEW TAPES IN THE BASEMENT");
            // Because it runs on enable, the 3-second countdown starts only when the popup is
            // shown. It then loads MapScreen with the camera's default exit transition.
            Build.Add<DoEventAfterDelay>(popup, ("_executeOnEnable", true), ("_delay", 3f), ("_event", Event(() => MainCameraScript.Instance.SimpleLoadLevelWithDefaultExitTransition("MapScreen"))));
            // The popup script is given the hidden text object to switch on.
            Build.Add<TapesPopupScript>(Build.Object("Popup"), ("_popup", popup));
        }

        // The chapter select: drive the car left and right between the chapters, honk, and go.
        [Scene("MapScreen")]
        public static void MapScreen()
        {
            // The map needs the dialogue box for first-visit lines, the chapter completion check
            // and the Chapter entries. A car, pin and compass sit on one map object.
            CameraRig();
            SoundManagerScript snd = Build.Sounds(null, "jump", "direction", "direction locked", "honk", "select", "talk", "bleep_notalk", "appear", "disappear", "skip", "paper");
            // The dialogue box shares the map's sound manager.
            Dialogue(null, false, snd);
            // The chapters won so far, from the basement gauntlet's boss and the cruise's boss, before the map reads them.
            Build.Child<ChapterCompletionUpdate>(null, "Chapter Completion",
                ("_ch1Boss", Tape(BasementBosses[0])), ("_ch3Boss", Tape(Microgames.NosferatuBoss)));
            // Every map part below is a child of this object.
            GameObject map = Build.Object("Map");
            // Chapter is a non-public type nested in MapScreenScript. Its entries are created by
            // reflection and filled by field name.
            Type chapterType = typeof(MapScreenScript).GetNestedType("Chapter", BindingFlags.NonPublic);
            Func<string, RectTransform> rect = name => Build.Object(name, map.transform).AddComponent<RectTransform>();
            // Only BASEMENT gets episode name PROLOGUE; the others get EPISODE. A null first-time
            // line becomes an empty dialogue collection, and the pin and map rects are named after
            // the chapter.
            Func<string, string, string, string, string, object> chapter = (name, sub, scene, achievement, firstTime) => Build.New(chapterType,
                ("chapterName", name), ("subName", sub), ("episodeName", name == "BASEMENT" ? "PROLOGUE" : "EPISODE"), ("panorama", Build.Object(name, map.transform)),
                ("pinPos", rect(name + " Pin")), ("mapPos", rect(name + " Map")), ("sceneName", scene), ("warpMessage", "FromMap"), ("achievementID", achievement),
                ("firstTimeSelectDialogue", firstTime == null ? new DialogueChunkCollection() : Talk(Actor.NONE, firstTime)), ("dlc", achievement == ""));
            // Array.CreateInstance makes a real Chapter[], because the element type is only known
            // at run time. That lets it fill the _chapters field.
            Array chapters = Array.CreateInstance(chapterType, 5);
            // Index 0, BASEMENT, leads to the Basement scene with a first-visit line.
            chapters.SetValue(chapter("BASEMENT", "HOME SWEET HOME", "Basement", "ACH_PROLOGUE_COMPLETE", "THE TAPES ARE WAITING DOWN THERE."), 0);
            chapters.SetValue(chapter("SCHOOL", "CLASS IS IN SESSION", "SchoolOutside", "ACH_CH1_COMPLETE", "TIME FOR SCHOOL."), 1);
            // CRUISE and CITY pass null, so they get no first-visit line.
            chapters.SetValue(chapter("CRUISE", "ALL ABOARD", "CruiseDeck", "ACH_CH2_COMPLETE", null), 2);
            chapters.SetValue(chapter("CITY", "THE BIG CITY", "CityOutside", "ACH_CH3_COMPLETE", null), 3);
            // TEMPLE is given no scene and no achievement ID.
            chapters.SetValue(chapter("TEMPLE", "COMING SOON", "", "", null), 4);
            // Each arrow's renderer and squish sit on an inner child, under its button object.
            GameObject left = Build.Object("Left", Build.Object("Left Button", map.transform).transform);
            GameObject right = Build.Object("Right", Build.Object("Right Button", map.transform).transform);
            GameObject car = Build.Object("Car", map.transform);
            // The car's note spawner uses this prefab. It has only a renderer, and _auto off means
            // no notes are spawned on their own.
            GameObject note = Host.Prefab("Note", root => Build.Renderer(root));
            GameObject lockedMarker = Build.Object("Locked", map.transform);
            Func<string, TextMeshProUGUI> text = name => Build.Child<TextMeshProUGUI>(map.transform, name);
            // The DLC label's text is set here, since the script is only handed the label.
            TextMeshProUGUI dlc = text("DLC");
            dlc.text = "DLC";
            // The locked chapter is a separate entry with only a name, a subtitle and its own
            // panorama. The car's bounce uses force 4 and gravity 40, like a couch player's head.
            Build.Add<MapScreenScript>(map,
                ("_chapters", chapters),
                ("_lockedChapter", Build.New(chapterType, ("chapterName", "LOCKED"), ("subName", "???"), ("panorama", Build.Object("Locked Panorama", map.transform)))),
                ("_panoramaOffset", 5f), ("_panoramaFadeSpeed", 5f), ("_panoramaMoveSpeed", 5f), ("_titleFadeSpeed", 5f),
                ("_buttonLeft", Build.Renderer(left)), ("_buttonRight", Build.Renderer(right)),
                ("_buttonLeftSquish", left.AddComponent<Squishy3D>()), ("_buttonRightSquish", right.AddComponent<Squishy3D>()),
                ("_panoramaPivot", Build.Object("Panorama", map.transform).transform),
                ("_panoramaFade", Build.Renderer(Build.Object("Fade", map.transform))),
                ("_textGroup", Build.Child<CanvasGroup>(map.transform, "Texts")),
                ("_destinationTitle", text("Destination")), ("_destinationSubTitle", text("Subtitle")), ("_episodeTitle", text("Episode")), ("_dlcText", dlc),
                ("_snd", snd),
                ("_zoomTarget", Build.Target("Zoom", null, 0, 0, -2)),
                ("_pinPivot", rect("Pin")),
                ("_pinBouncer", Build.Child<BouncerScript>(map.transform, "Pin Bounce")),
                ("_pinShadowBouncer", Build.Child<BouncerScript>(map.transform, "Pin Shadow")),
                ("_mapPivot", rect("Map Pivot")),
                ("_compassRot", rect("Compass")),
                ("_lockedMarker", lockedMarker),
                ("_carBounce", Build.Add<BouncerScript>(car, ("_force", 4f), ("_gravity", 40f))),
                ("_carSquish", car.AddComponent<Squishy3D>()),
                ("_particle", Build.Child<NoteParticleSpawner>(car.transform, "Notes", ("_auto", false), ("_notePrefab", note))));
        }
    }
}
