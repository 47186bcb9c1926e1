/*
 * Builds the basement scene and provides the helpers that world scenes share: the party, the world
 * UI, interactables, doors, arrivals, story flags and dialogue data. Several helpers look up
 * private nested types of InteractableScript and SaveZone with GetNestedType and create their
 * values through Build.New, so the nested type and field names given must match exactly. In the
 * basement, a one-time trigger sets the "basement_light" flag on a SaveZone that turns the lamp
 * on, the VCR opens the tape library, and the skeleton's dialogue offers a tape microgame with
 * different replies for a win and a loss. Door and Arrival are paired through message strings: a
 * door sends a warp message and an arrival answers to a matching one.
 */
using System.Linq;
using UnityEngine;

namespace GamePlayer
{
    // The story world's common parts: the party, the world's dialogue box, the interact prompt, warps.
    public static partial class Scenes
    {
        public const string Basement = "Basement";

        // The world's hub: the party, an NPC to talk to, a poster, a story flag, a camera zone and the stairs out.
        [Scene(Basement)]
        public static void BasementScene()
        {
            MainCameraScript rig = CameraRig();
            // The box is 1 unit tall and centred at y -0.5, so its top is at y 0 (-0.5 + 0.5),
            // where the party starts.
            GameObject floor = Build.Object("Floor", null, 0, -0.5f, 0);
            floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
            // The returned dialogue box is not kept here.
            WorldUI(null);
            PlayerGroupScript party = PlayerGroup(null, Vector3.zero);
            GameObject followCam = Build.Object("Follow Cam");
            Transform offset = Build.Object("Offset", followCam.transform).transform;
            // A track axis of (1, 0, 1) makes the follow camera track the player only on x and z.
            Build.Add<FollowPlayerCamScript>(followCam, ("_trackAxis", new Vector3(1, 0, 1)), ("_speed", 5f), ("_dirOffset", 0.5f), ("_dirOffsetSpeed", 2f), ("_offset", offset));
            // The target sits 4 above and 8 behind the offset, and the rig starts on it through
            // _startTarget.
            CameraTarget camera = Build.Target("Camera", offset, 0, 4, -8);
            Build.Set(rig, "_startTarget", camera);
            // The pivot follows the player, with rotation limited to 0..60 on x, -30..30 on y and
            // -1..1 on z.
            Build.Add<RotateCameraPivot>(camera.gameObject,
                ("_target", party.Player.transform), ("_minLimits", new Vector3(0, -30, -1)), ("_maxLimits", new Vector3(60, 30, 1)));

            GameObject lamp = Build.Object("Lamp", null, 4, 2, 0);
            // The key defaults to "off"; the "on" flag activates the lamp and deactivates no
            // object.
            SaveZone saveZone = Flags("basement_light", "off", ("on", lamp, null));
            GameObject lightSwitch = Build.Object("Light Switch", null, 4, 0, 0);
            lightSwitch.AddComponent<BoxCollider>().isTrigger = true;
            Build.Get<UnityEngine.Events.UnityEvent>(Build.Add<PlayerTrigger>(lightSwitch, ("_doOnce", true)), "_event")
                .AddPersistentListener(() => saveZone.SetFlagSimpleInstantly("basement_light:on"));
            GameObject lampView = Build.Object("Lamp View Zone", null, 4, 0, 0);
            lampView.AddComponent<BoxCollider>().isTrigger = true;
            // The view zone shares the switch's position and moves the camera toward a target at
            // (4, 3, -3) at full position and rotation strength.
            Build.Add<CameraZone>(lampView, ("PositionStrength", 1f), ("RotationStrength", 1f), ("Target", Build.Target("Lamp View", null, 4, 3, -3)));

            // The stairs warp to the Graveyard scene with the message "FromBasement".
            Door("Stairs", 0, -3, Graveyard, "FromBasement");
            // A warp carrying "FromGraveyard" puts the party at (-6, 0) and walks it to (-6, 0,
            // 2).
            Arrival("FromGraveyard", party, -6, 0, Build.Object("Graveyard Arrival Target", null, -6, 0, 2).transform);
            // The poster: its picture (a blank one, and its title) over the screen until Confirm.
            UIDisplayImage overlay = ImageOverlay(null);
            // The overlay must have a child named "Image", under which the caption is added.
            Build.Child<TMPro.TextMeshProUGUI>(overlay.transform.Find("Image"), "Caption").text = "SKELEBROS";
            Poster("Poster", null, new Vector3(-3, 0, 0), overlay);

            DialogueChunk tape = Chunk("Try this tape.");
            // After its text, this chunk runs the alarm microgame with the background music at
            // half volume, then shows the win or lose dialogue.
            tape.extraOptions.doMicrogameAfterText = Microgames.IntroAlarm();
            tape.extraOptions.bgmVolume = 0.5f;
            tape.extraOptions.dialogueOnWin = Build.Child<ExtraDialogue>(null, "On Win", ("Dialogue", Chunks(Chunk("You woke up!"))));
            tape.extraOptions.dialogueOnLose = Build.Child<ExtraDialogue>(null, "On Lose", ("Dialogue", Chunks(Chunk("Still asleep."))));
            DialogueChunk ask = Chunk("Want to play a tape?");
            ask.dialogueOptions = (DialogueOptionCollection)Build.New(typeof(DialogueOptionCollection));
            // "Yes" continues into the tape chunk, while "No" has type NONE.
            ask.dialogueOptions.Value = new[]
            {
                (DialogueOption)Build.New(typeof(DialogueOption), ("name", "Yes"), ("type", DialogueOptionType.Dialogue), ("dialogue", Chunks(tape))),
                (DialogueOption)Build.New(typeof(DialogueOption), ("name", "No"), ("type", DialogueOptionType.NONE)),
            };
            TapeCollectionScript tapes = TapeLibrary();
            // Kind 1 makes this an event interactable, and its _event opens the tape library menu.
            InteractableScript vcr = Interactable("VCR", null, new Vector3(-4, 0, 3), ("_type", InteractType(1)));
            Build.Get<UnityEngine.Events.UnityEvent>(vcr, "_event").AddPersistentListener(tapes.OpenMenu);
            // The first dialogue greets the player and then asks the tape question;
            // _secondDialogue holds a shorter greeting.
            Interactable("Skeleton", null, new Vector3(0, 0, 3),
                ("_dialogue", Chunks(Chunk("Hello."), ask)),
                ("_secondDialogue", Chunks(Chunk("Hello again."))));
        }

        // The party: the player (Midi) and one follower trailing it.
        public static PlayerGroupScript PlayerGroup(Transform parent, Vector3 position)
        {
            // The group is placed at the given position, and the player sits at the group's
            // origin.
            GameObject group = Build.Object("PlayerGroup", parent, position.x, position.y, position.z);
            GameObject player = Build.Object("Player", group.transform);
            CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
            capsule.radius = 0.3f;
            // The capsule has radius 0.3 and is centred one unit above the player's origin.
            capsule.center = Vector3.up;
            SphereCollider groundCheck = player.AddComponent<SphereCollider>();
            groundCheck.isTrigger = true;
            // A small trigger sphere at the player's feet, passed to PlayerScript as
            // _groundCheckCol.
            groundCheck.radius = 0.2f;
            Rigidbody body = player.AddComponent<Rigidbody>();
            SkelebroRigScript playerRig = Rig(player.transform, Actor.Midi);
            // A LayerMask value of 1 has only bit 0 set, so only layer 0, Unity's Default layer,
            // counts as ground.
            PlayerScript playerScript = Build.Add<PlayerScript>(player,
                ("Rig", playerRig),
                ("_speed", 60f),
                ("_dampen", 10f),
                ("_frictionVelCutoff", 0.1f),
                ("_maxYVel", 5f),
                ("_runSpeed", 120f),
                ("_runDampen", 10f),
                ("_rb", body),
                ("_groundCheckCol", groundCheck),
                ("_groundLayer", (LayerMask)1),
                ("_col", capsule),
                ("_frictionMat", new PhysicMaterial()),
                ("_snd", Build.Sounds(player.transform, "step")));

            // The follower starts one unit to the left of the player within the group.
            GameObject follower = Build.Object("Follower", group.transform, -1, 0, 0);
            SkelebroRigScript followerRig = Rig(follower.transform, Actor.NONE);
            // The follower trails the player's transform, given as _target.
            FollowerScript followerScript = Build.Add<FollowerScript>(follower,
                ("_runSpeed", 8f),
                ("_followSpeed", 5f),
                ("_followDistance", 10),
                ("_minDisFromPlayer", 0.2f),
                ("_pushBackAmount", 0.5f),
                ("_maxZDifferenceForPushBack", 1f),
                ("_targetDistanceCutoff", 0.1f),
                ("_target", player.transform),
                ("_pushBackPivot", Build.Object("Push Back", follower.transform).transform),
                ("Rig", followerRig));

            // Rigs lists the player's rig before the follower's, the same order as Player and
            // Followers.
            return Build.Add<PlayerGroupScript>(group,
                ("Followers", new[] { followerScript }),
                ("Player", playerScript),
                ("Rigs", new[] { playerRig, followerRig }));
        }

        // A door (or stairs) the player uses to warp to a scene with a message for the arrival there.
        public static InteractableScript Door(string name, float x, float z, string scene, string message)
        {
            // Kind 2 makes this a warp interactable; WarpSettings carries the target scene and the
            // message the arrival there answers to.
            return Interactable(name, null, new Vector3(x, 0, z), ("_type", InteractType(2)), ("_warp", Build.New(typeof(WarpSettings), ("sceneName", scene), ("warpMessage", message))));
        }

        // Where a warp with this message arrives: the party is put here and walks on; the calls run on arrival.
        public static WarpScript Arrival(string message, PlayerGroupScript party, float x, float z, Transform walkTo, params UnityEngine.Events.UnityAction[] onWarp)
        {
            // A missing party leaves _playerGroup null instead of failing on party.gameObject.
            WarpScript warp = Build.Add<WarpScript>(Build.Object("Arrival " + message, null, x, 0, z), ("_warpMessage", message), ("_playerGroup", party ? party.gameObject : null), ("_playerTarget", walkTo));
            // An explicit null passed for onWarp is treated as no calls.
            foreach (UnityEngine.Events.UnityAction call in onWarp ?? new UnityEngine.Events.UnityAction[0])
            {
                Build.Get<UnityEngine.Events.UnityEvent>(warp, "_onWarp").AddPersistentListener(call);
            }
            return warp;
        }

        // InteractableScript's private kinds: 0 dialogue, 1 event, 2 warp.
        private static object InteractType(int type)
        {
            // Converts the number to InteractableScript's private nested enum; if that type isn't
            // found, GetNestedType returns null and Enum.ToObject throws.
            return System.Enum.ToObject(typeof(InteractableScript).GetNestedType("InteractType", System.Reflection.BindingFlags.NonPublic), type);
        }

        private static SkelebroRigScript Rig(Transform parent, Actor skelebro)
        {
            GameObject rig = Build.Object("Rig", parent);
            Transform body = Build.Object("Body", rig.transform).transform;
            // The Body child carries the squish, sway and animation; each of the three animations
            // (idle, walk, armsraised) has a single sprite frame.
            return Build.Add<SkelebroRigScript>(rig,
                ("Skelebro", skelebro),
                ("Squish", body.gameObject.AddComponent<Squishy3D>()),
                ("_body", body),
                ("_sway", body.gameObject.AddComponent<SwayScript>()),
                ("_animation", Build.Add<AnimatedScript>(body.gameObject, ("_rend", Build.Renderer(body.gameObject)), ("_animations", new[] { "idle", "walk", "armsraised" }
                    .Select(x => new AnimatedScript.SpriteAnimation { name = x, frames = new[] { Build.Sprite() } }).ToArray()))),
                ("_headSquish", Build.Child<Squishy3D>(body, "Head")));
        }

        // The world's dialogue box and the interact prompt over things in the world.
        public static DialogueScript WorldUI(Transform parent)
        {
            GameObject ui = Build.Object("World UI", parent);
            // One sound manager is shared by the interact box and the dialogue box.
            SoundManagerScript snd = Build.Sounds(ui.transform, "appear", "disappear", "skip", "paper", "talk", "bleep_notalk", "pop up", "pop down", "interact");
            Build.Add<InteractBoxUIScript>(Build.Object("Interact Box", ui.transform),
                ("_boxSize", new Vector2(100, 50)),
                ("_rect", Build.Object("Rect", ui.transform).AddComponent<RectTransform>()),
                ("_pivot", Build.Object("Pivot", ui.transform).AddComponent<RectTransform>()),
                ("_group", Build.Child<CanvasGroup>(ui.transform, "Group")),
                ("_dialogueBoxTarget", Build.Object("Dialogue Box Target", ui.transform).AddComponent<RectTransform>()),
                ("_squish", Build.Child<Squishy3D>(ui.transform, "Squish")),
                ("_flash", Build.Child<UnityEngine.UI.Image>(ui.transform, "Flash")),
                ("_bg", Build.Child<UnityEngine.UI.Image>(ui.transform, "Background")),
                ("_canvas", Build.Child<Canvas>(ui.transform, "Canvas")),
                ("_snd", snd));
            return Dialogue(ui.transform, false, snd);
        }

        // Something in the world that the player uses with Confirm when near: its dialogue, its event or its warp.
        public static InteractableScript Interactable(string name, Transform parent, Vector3 position, params (string field, object value)[] fields)
        {
            GameObject thing = Build.Object(name, parent, position.x, position.y, position.z);
            BoxCollider area = thing.AddComponent<BoxCollider>();
            area.isTrigger = true;
            // A 2 by 2 by 2 trigger box centred on the object; the caller's field pairs go
            // straight to InteractableScript.
            area.size = new Vector3(2, 2, 2);
            return Build.Add<InteractableScript>(thing, fields);
        }

        // Story flags: a SaveZone with one key whose flags each turn an object on (and another off).
        public static SaveZone Flags(string key, string defaultFlag, params (string flag, GameObject on, GameObject off)[] flags)
        {
            // A single SaveZone holding only this one key.
            return FlagKeys(FlagKey(key, defaultFlag, flags));
        }

        public static SaveZone FlagKeys(params object[] keys)
        {
            System.Array saveKeys = System.Array.CreateInstance(typeof(SaveZone).GetNestedType("SaveKey", System.Reflection.BindingFlags.NonPublic), keys.Length);
            // The typed array of SaveKey is filled from object[], so each argument must be a
            // SaveKey value such as FlagKey returns, or Array.Copy throws.
            System.Array.Copy(keys, saveKeys, keys.Length);
            // Each call creates a new "Save Zone" object.
            return Build.Add<SaveZone>(Build.Object("Save Zone"), ("_saveKeys", saveKeys));
        }

        // One key of a SaveZone: its default flag and the flags that show and hide objects.
        public static object FlagKey(string key, string defaultFlag, params (string flag, GameObject on, GameObject off)[] flags)
        {
            System.Type flagType = typeof(SaveZone).GetNestedType("SaveFlag", System.Reflection.BindingFlags.NonPublic);
            // Slot 0 holds the default flag, which shows and hides no objects, and each given flag
            // goes to the next slot: in the basement the array is [off, on].
            System.Array all = System.Array.CreateInstance(flagType, flags.Length + 1);
            all.SetValue(Build.New(flagType, ("flag", defaultFlag)), 0);
            for (int i = 0; i < flags.Length; i++)
            {
                all.SetValue(Build.New(flagType, ("flag", flags[i].flag), ("activeIfFlag", flags[i].on), ("inActiveIfFlag", flags[i].off)), i + 1);
            }
            // The default flag is stored a second time as its own SaveFlag with the same name.
            return Build.New(typeof(SaveZone).GetNestedType("SaveKey", System.Reflection.BindingFlags.NonPublic),
                ("key", key), ("defaultFlag", Build.New(flagType, ("flag", defaultFlag))), ("flags", all));
        }

        public static DialogueChunkCollection Chunks(params DialogueChunk[] chunks)
        {
            DialogueChunkCollection collection = (DialogueChunkCollection)Build.New(typeof(DialogueChunkCollection));
            // The params array itself becomes Value.
            collection.Value = chunks;
            return collection;
        }

        public static DialogueChunk Chunk(string text, string title = "")
        {
            // Without a title argument, customTitle is set to the empty string.
            return (DialogueChunk)Build.New(typeof(DialogueChunk), ("text", text), ("customTitle", title));
        }
    }
}
