/*
 * Builds the restaurant scenes in code. Each method tagged with a Scene attribute makes a camera
 * rig, objects and components, and sets their fields by name through Build helpers. Click and
 * dialogue-end events are hooked to the components' own methods. In the hall, learning recipes
 * plays tapes from RestaurantTapes and sets story flags. When the quest completes, the first
 * kitchen door to Restaurant appears. A won night sets its done flags and loads
 * RestaurantCutscene, which returns to RestaurantHall. After level 2, the hall's dialogue loads
 * RestaurantEnding. CursorLayer and DragLayer tie the world cursor's masks to the objects it must
 * hit.
 */
using System;
using System.Linq;
using System.Reflection;
using Melnero.MicroGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GamePlayer
{
    // The restaurant: its hall in the story (arrivals, the recipe quest), the restaurant mode (seat customers
    // with the world cursor, cook their orders on tapes), the money-sack cutscene and the episode's ending.
    public static partial class Scenes
    {
        /// <summary>
        /// Scene name for the first night, also the target of the hall's first kitchen door.
        /// </summary>
        public const string Restaurant = "Restaurant";
        /// <summary>
        /// The cutscene returns here through its nextScene field.
        /// </summary>
        public const string RestaurantHall = "RestaurantHall";
        /// <summary>
        /// Collection name handed to the sequencer as _collectionName.
        /// </summary>
        public const string RestaurantCollection = "restaurant";

        // The cooking tapes the orders are played on (the recipes the hall's quest counts).
        public static readonly Func<MicroGame>[] RestaurantTapes = { Microgames.Garlic, Microgames.Rat, Microgames.Grater, Microgames.Octopus, Microgames.MeatGrinder, Microgames.Skewer };

        // One asset per tape, as in Unity: a tape an earlier collection holds is shared, not built again.
        private static MicroGame Tape(Func<MicroGame> builder)
        {
            // The asset path comes from the delegate's method name, so Microgames.Garlic is looked
            // up as "Microgames/Garlic". When Load finds no such asset it returns null, and only
            // then is the tape built fresh by calling the builder.
            return Resources.Load<MicroGame>("Microgames/" + builder.Method.Name) ?? builder();
        }

        // World cursor layers: what it points at, and the floor a dragged thing follows.
        private const int CursorLayer = 9, DragLayer = 10;

        /// <summary>
        /// The attribute binds this method to the scene name, so loading "Restaurant" runs it.
        /// </summary>
        [Scene(Restaurant)]
        public static void RestaurantLevel1()
        {
            // First night: three customers, ten seconds of patience, a spawn every two seconds, at
            // most two in line. Winning sets lvl1:done, which the hall uses to show its second
            // kitchen door, and lvl1_sequence:done.
            RestaurantMode(3, 10, 2, 2, "lvl1:done", "lvl1_sequence:done");
        }

        [Scene("Restaurant2")]
        public static void RestaurantLevel2()
        {
            // Second night: five customers, less patience (7), faster spawns (1.5) and up to three
            // in line; winning sets only lvl2:done.
            RestaurantMode(5, 7, 1.5f, 3, "lvl2:done");
        }

        // Serve the customers: drag the first in line to a free table, click its tape when the order is ready,
        // cook it, click the dishes away. A customer kept waiting, an order not taken or a tape lost is a strike.
        private static void RestaurantMode(int customers, float patience, float spawnDelay, int maxInLine, params string[] doneFlags)
        {
            MainCameraScript rig = CameraRig();
            CameraTarget defaultCam = Build.Target("Default Cam", null, 0, 1, -10);
            // The rig's private start target is set by field name; the same CameraTarget is passed
            // to the sequencer below as _defaultCamPos.
            Build.Set(rig, "_startTarget", defaultCam);
            // The cursor is built before any customer or table, and it is parented to the rig.
            WorldCursor(rig);
            SoundManagerScript snd = Build.Sounds(null, "sequencedone", "cleanstart", "clean", "finish", "mistake", "pickup", "down", "enter");

            // One failed-particle prefab is shared by every customer the prefab spawns.
            GameObject failed = Particles("Failed Particle");
            // The lambda fills the prefab's root; every customer the sequencer spawns is a copy of
            // this setup.
            GameObject customer = Host.Prefab("Customer", root =>
            {
                // On CursorLayer, the WorldCursorManager's mask (1 << 9) lets the cursor ray hit
                // this customer.
                root.layer = CursorLayer;
                // The trigger box is 1 by 2 by 1 and centred one unit up, so it spans from the
                // root's feet to two units high.
                BoxCollider box = root.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.center = Vector3.up;
                box.size = new Vector3(1, 2, 1);
                // Unity only sends trigger messages when one of the two colliders has a Rigidbody.
                // Table areas have none, so this kinematic body lets a dropped customer register
                // on a table without physics moving it.
                root.AddComponent<Rigidbody>().isKinematic = true;
                // Art, sway and squish hang under this pivot, so lifting and swaying a held
                // customer leave the root and its collider in place.
                Transform pivot = Build.Object("Pickup Pivot", root.transform).transform;
                // The patience argument becomes _waitTime; the timer and failed particle sit two
                // and a half and two units above the root.
                RestaurantCustomer script = Build.Add<RestaurantCustomer>(root,
                    ("_waitTimeDelay", 2f),
                    ("_waitTime", patience),
                    ("_timer", Timer(root.transform)),
                    ("_pickupPivot", pivot),
                    ("_pickupPos", new Vector3(0, 0.5f, 0)),
                    ("_pickupSway", Build.Add<SwayScript>(pivot.gameObject, ("TotalScale", 0f))),
                    ("_npc", Customer(pivot)),
                    ("_squish", pivot.gameObject.AddComponent<Squishy3D>()),
                    ("_cursorObj", Build.Add<CursorObject>(root, ("_isWorldObject", true), ("CanDragAndDrop", true))),
                    ("_failedParticlePrefab", failed),
                    ("_failedParticlePosition", Build.Object("Particle Position", root.transform, 0, 2).transform),
                    ("_camTarget", Build.Target("Cam Target", root.transform, 0, 1, -6)));
                // Build.Add already added the CursorObject as _cursorObj; it is fetched again to
                // attach the grab listeners.
                CursorObject grab = root.GetComponent<CursorObject>();
                // Press picks the customer up and release lets go, which is what makes drag and
                // drop onto a table work.
                grab._onClickDown.AddPersistentListener(script.OnPickup);
                grab._onClickUp.AddPersistentListener(script.OnLetGo);
            });

            // Both tables share one bad-particle prefab.
            GameObject bad = Particles("Bad Particle");
            // Tables stand at x 0 and x 4, named "Table 0" and "Table 1".
            RestaurantTable[] tables = { Table(0, bad), Table(4, bad) };
            // Local helper: count hidden objects named name plus index, e.g. Marks("Strike", 3)
            // gives Strike 0 to Strike 2.
            GameObject[] Marks(string name, int count) => Enumerable.Range(0, count).Select(i => Hidden(Build.Object(name + " " + i))).ToArray();
            Animation tape = Build.Object("Tape Deck").AddComponent<Animation>();
            // Off, so the tape deck waits for the sequencer instead of playing its default clip on
            // start.
            tape.playAutomatically = false;
            // Empty clips with set lengths stand in for the deck's three states; playing one takes
            // that long.
            foreach ((string name, float length) in new[] { ("add tape", 1f), ("end microgame prepare", 0.3f), ("end microgame", 0.5f) })
            {
                tape.AddClip(new AnimationClip { name = name, length = length }, name);
            }
            // "add tape" is the deck's default clip.
            tape.clip = tape.GetClip("add tape");
            RectTransform progress = Build.Object("Progress").AddComponent<RectTransform>();
            progress.sizeDelta = new Vector2(200, 20);

            // Each done flag is split at its colon, so "lvl1:done" becomes key lvl1 with flag done
            // and no object shown. An entry without a colon makes [1] throw.
            SaveZone flags = Flags(doneFlags.Select(x => (x.Split(':')[0], x.Split(':')[1], (GameObject)null)).ToArray());
            GameObject win = Build.Object("Win Screen");
            MenuControllerScript winMenu = Menu(win, "Move Vertical", -1, MenuButton(win.transform, "continue", () =>
            {
                // Flags are set by their full "key:flag" strings before the cutscene loads, so
                // they persist for the hall on return.
                doneFlags.ForEach(flags.SetFlagSimple);
                MainCameraScript.Instance.SimpleLoadLevelWithDefaultExitTransition("RestaurantCutscene");
            }));
            // The win screen starts hidden.
            win.SetActive(false);
            // The curves are constant over 0 to 1, so spawn delay and line cap never change during
            // a night. Four line spots stand at x -4 to -7, past the door at x -9. At most three
            // customers ever queue at once, fewer than the four spots.
            Build.Add<RestaurantMicrogameSequencer>(Build.Object("Restaurant"),
                ("_collectionName", RestaurantCollection),
                ("_customerSpawnDelay", AnimationCurve.Constant(0, 1, spawnDelay)),
                ("_maxCustomersAtATime", AnimationCurve.Constant(0, 1, maxInLine)),
                ("_customersToServe", customers),
                ("_bpm", 120f),
                ("_bopAmount", 0.1f),
                ("_tables", tables),
                ("_winSound", Build.Clip("win", 3)),
                ("_addTapeAnimation", tape),
                ("_linePositions", Enumerable.Range(0, 4).Select(i => Build.Object("Line " + i, null, -4 - i).transform).ToArray()),
                ("_customerSpawnPos", Build.Object("Door", null, -9).transform),
                ("_bopPivot", Build.Object("Bop").transform),
                ("_customerPrefab", customer),
                ("_medal", Hidden(Build.Object("Medal"))),
                ("_perfectScore", Hidden(Build.Object("Perfect"))),
                ("_moneyAnims", Marks("Money", 3)),
                ("_health", Marks("Strike", 3)),
                ("_progressBar", progress),
                ("_uiShake", Build.Child<ShakeScript>(null, "UI Shake")),
                ("_defaultCamPos", defaultCam),
                ("_winMenu", winMenu),
                ("_achievementID", "ACH_RESTAURANT_PERFECT"),
                ("Snd", snd));
        }

        // The cursor over the world: it clicks and drags what a ray from the camera through it meets.
        private static void WorldCursor(MainCameraScript rig)
        {
            // As a child of the rig, the cursor follows the camera.
            GameObject cursor = Build.Object("World Cursor", rig.transform);
            // The rect is 80/9 by 5, a 16:9 area (80/9 divided by 5 is 16/9), used both as move
            // bounds and as world screen bounds.
            Rect screen = new Rect(0, 0, 80f / 9, 5);
            CursorScript cursorScript = Build.Add<CursorScript>(cursor,
                ("_worldCursor", true),
                ("_moveSpeed", 60f),
                ("_moveDampen", 8f),
                ("_bounds", screen),
                ("_worldScreenBounds", screen),
                ("_pivot", Build.Object("Pivot", cursor.transform).transform),
                ("_squish", cursor.AddComponent<Squishy3D>()),
                ("_rend", Build.Renderer(cursor)),
                ("_clickColor", Color.grey),
                ("_clickSprite", Build.Sprite()),
                ("_snd", Build.Sounds(cursor.transform, "click down", "click up")));
            // The masks are 1 << 9 = 512 for what the cursor can point at and 1 << 10 = 1024 for
            // the floor a dragged thing follows.
            Build.Add<WorldCursorManager>(cursor, ("_cam", rig.Camera), ("_cursor", cursorScript), ("_layer", (LayerMask)(1 << CursorLayer)), ("_dragLayer", (LayerMask)(1 << DragLayer)));
            // The floor is a thin 40 by 40 slab at z 1, facing the camera, so the drag ray always
            // has a surface to land on.
            GameObject floor = Build.Object("Floor", null, 0, 0, 1);
            floor.layer = DragLayer;
            floor.AddComponent<BoxCollider>().size = new Vector3(40, 40, 0.1f);
        }

        // A table: a customer dropped on it orders; its tape takes the order, its dishes are cleaned with a click.
        private static RestaurantTable Table(float x, GameObject bad)
        {
            // The name divides x by 4, so x 0 gives "Table 0" and x 4 gives "Table 1".
            GameObject go = Build.Object("Table " + x / 4, null, x);
            // This trigger, 2.4 by 3 by 4 and lifted one unit, is the area a customer is dropped
            // into.
            BoxCollider area = go.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.center = Vector3.up;
            area.size = new Vector3(2.4f, 3, 4);
            // The table's light starts off.
            Light light = Build.Child<Light>(go.transform, "Light");
            light.enabled = false;
            // The seat is 0.8 to the left; it serves as both where the customer sits and where the
            // preview stands.
            Transform seat = Build.Object("Seat", go.transform, -0.8f).transform;
            // The timings are in seconds; each colour is tied to the order, cleaning or eating
            // state its name gives.
            RestaurantTable table = Build.Add<RestaurantTable>(go,
                ("_orderTime", 1f), ("_orderOverTime", 4f), ("_overTimeDelay", 0.5f), ("_eatTime", 1.5f), ("_cleanTime", 1f),
                ("_orderColor", Color.yellow), ("_cleanColor", Color.blue), ("_eatColor", Color.green),
                ("_squish", go.AddComponent<Squishy3D>()),
                ("SitPosition", seat),
                ("PreviewPosition", seat),
                ("_menu", Hidden(Build.Object("Menu", go.transform, 0, 2))),
                ("_food", Hidden(Build.Object("Food", go.transform, 0, 1))),
                ("_dishes", Hidden(Build.Object("Dishes", go.transform, 0, 1))),
                ("_light", light),
                ("_timer", Timer(go.transform)),
                ("_badParticle", bad),
                ("_particlePos", Build.Object("Particle Position", go.transform, 0, 2).transform),
                ("_camTarget", Build.Target("Cam Target", go.transform, 0, 1, -6)));
            // These are set after the table exists because their click handlers are the table's
            // own SelectOrder and CleanDishes.
            Build.Set(table, "_vhsTape", Clickable(go.transform, "Tape", 0.8f, 1.5f, table.SelectOrder));
            Build.Set(table, "_dishesButton", Clickable(go.transform, "Dishes Button", 0.4f, 0.5f, table.CleanDishes));
            return table;
        }

        /// <summary>
        /// Makes a small clickable box at (x, y) under the parent; clicking runs onClick on press.
        /// </summary>
        private static CursorObject Clickable(Transform parent, string name, float x, float y, UnityAction onClick)
        {
            GameObject go = Build.Object(name, parent, x, y);
            // CursorLayer puts it in reach of the cursor ray; its box is a 0.6 unit cube.
            go.layer = CursorLayer;
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
            CursorObject clickable = Build.Add<CursorObject>(go, ("_isWorldObject", true), ("_isClickable", false));
            clickable._onClickDown.AddPersistentListener(onClick);
            return clickable;
        }

        private static RadialTimer Timer(Transform parent)
        {
            // The timer floats two and a half units above its parent; the Fill image is what the
            // RadialTimer gets as _rend.
            GameObject timer = Build.Object("Radial Timer", parent, 0, 2.5f);
            return Build.Add<RadialTimer>(timer, ("_pivot", timer.transform), ("_rend", Build.Child<Image>(timer.transform, "Fill")));
        }

        // Puffs that rise and fade; the last one gone takes its holder with it.
        private static GameObject Particles(string name)
        {
            // Three puffs at x -0.3, 0 and 0.3 get velocity ranges (1,2), (1,3) and (1,4) and fade
            // speeds 3, 4 and 5, so each puff rises and fades differently.
            return Host.Prefab(name, root =>
            {
                for (int i = 0; i < 3; i++)
                {
                    GameObject puff = Build.Object("Puff", root.transform, i * 0.3f - 0.3f);
                    Build.Renderer(puff);
                    Build.Add<RestaurantParticle>(puff, ("_initVelrange", new Vector2(1, 2 + i)), ("_dampen", 3f), ("_fadeOutSpeed", 3f + i));
                }
            });
        }

        // A city citizen's look, standing, sitting and held up.
        private static NPCScript Customer(Transform parent)
        {
            // The look is picked by the CityCitizen category and its matching name.
            return NpcLook(parent.gameObject, NPCScript.Category.CityCitizen, "CityCitizen");
        }

        /// <summary>
        /// Deactivates the object and returns it, so it can be hidden inline in an initializer.
        /// </summary>
        private static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        // Story flags (key, flag, the object shown while the key holds that flag), one flag per key.
        private static SaveZone Flags(params (string key, string flag, GameObject shown)[] keys)
        {
            // Each tuple becomes one key with an empty second argument and a single flag entry
            // whose third slot is null.
            return FlagKeys(keys.Select(x => FlagKey(x.key, "", (x.flag, x.shown, (GameObject)null))).ToArray());
        }

        private static DialogueChunkCollection Said(string text, UnityAction onEnded = null, Actor actor = Actor.NONE)
        {
            // The title is "Chef" only when no actor is given; with an actor the title is empty
            // and the actor speaks.
            DialogueChunk chunk = Chunk(text, actor == Actor.NONE ? "Chef" : "");
            chunk.skelebro = actor;
            // onEnded is optional; null is passed to Event as is.
            chunk.extraOptions.onDialogueEnded = Event(onEnded);
            return Chunks(chunk);
        }

        // The hall: the chef greets the party; with three recipes learned the kitchen opens (the restaurant mode);
        // back from a won night, the chef speaks of it; after the second night comes the ending.
        [Scene(RestaurantHall)]
        public static void RestaurantHallScene()
        {
            MainCameraScript rig = CameraRig();
            // The hall camera starts at (0, 5, -10), above and behind the party, which stands at z
            // -4.
            Build.Set(rig, "_startTarget", Build.Target("Hall Cam", null, 0, 5, -10));
            GameObject floor = Build.Object("Floor", null, 0, -0.5f);
            floor.AddComponent<BoxCollider>().size = new Vector3(30, 1, 30);
            WorldUI(null);
            PlayerGroup(null, new Vector3(0, 0, -4));

            // Both kitchen doors are built unconditionally; their visibility comes from the flags
            // below.
            InteractableScript kitchen = Door("Kitchen Door", 0, 2, Restaurant, ""), kitchen2 = Door("Kitchen Door 2", 4, 2, "Restaurant2", "");
            Door("Street Door", -4, 2, CityOutside, "");
            // The names must follow RestaurantTapes' order, since index i pairs a recipe flag with
            // a tape, a lesson and a spot.
            string[] recipes = { "garlic", "rat", "grater", "octopus", "meatgrinder", "eyeskewer" };
            // The second Prepend goes in front, so the keys run lvl1_sequence, lvl1, then the six
            // recipes. The first door shows under lvl1_sequence:ready and the second under
            // lvl1:done.
            SaveZone saveZone = Flags(recipes.Select(x => ("recipe_" + x, "learned", (GameObject)null))
                .Prepend(("lvl1", "done", kitchen2.gameObject)).Prepend(("lvl1_sequence", "ready", kitchen.gameObject)).ToArray());
            // The level-2 return dialogue ends by loading RestaurantEnding.
            RestaurantScript restaurant = Build.Add<RestaurantScript>(Build.Object("Restaurant"),
                ("_lvl0EnterDialogue", Said("WELCOME! LEARN THREE RECIPES AND THE KITCHEN IS YOURS.")),
                ("_lvl1EnterPostCutsceneDialogue", Said("WHAT A NIGHT! THE KITCHEN IS OPEN AGAIN WHEN YOU ARE.")),
                ("_lvl2EnterPostCutsceneDialogue", Said("A FULL HOUSE! NOBODY CAN STOP US NOW.",
                    () => MainCameraScript.Instance.SimpleLoadLevelWithDefaultExitTransition("RestaurantEnding"))));
            // The entrance trigger sits where the party starts; _doOnce makes the greeting run at
            // most once.
            GameObject entrance = Build.Object("Entrance", null, 0, 0, -4);
            entrance.AddComponent<BoxCollider>().isTrigger = true;
            Build.Get<UnityEvent>(Build.Add<PlayerTrigger>(entrance, ("_doOnce", true)), "_event").AddPersistentListener(restaurant.DolvlZeroEnter);

            // The cooks teach their recipes, each on its tape (the restaurant's, in the quest's order); each recipe learned counts the recipes for the quest.
            GameObject quest = Build.Object("Recipe Quest");
            // Finishing the quest sets lvl1_sequence:ready instantly, which brings up the first
            // kitchen door.
            Build.Add<EventOnQuestCompleted>(quest, ("_playerPrefKey", "restaurant_recipes"),
                ("_completedDialogue", Said("THREE RECIPES! THE KITCHEN IS OPEN.", () => saveZone.SetFlagSimpleInstantly("lvl1_sequence:ready"))));
            CheckCollectedRecipes check = quest.AddComponent<CheckCollectedRecipes>();
            string[] lessons = { "WANT MY GARLIC RECIPE? KEEP THE VAMPIRE OFF IT!", "WANT MY RAT RECIPE? ROAST IT EVENLY!", "WANT MY GRATER RECIPE? GRATE IT FINE!",
                "WANT MY OCTOPUS RECIPE? CUT EVERY TENTACLE!", "WANT MY MEAT GRINDER RECIPE? CRANK IT ROUND!", "WANT MY EYE SKEWER RECIPE? SKEWER THREE EYES!" };
            // Cooks stand along z -4 at these x positions, one per recipe in the same order.
            float[] spots = { -6, -3, 3, -9, 6, 9 };
            for (int i = 0; i < recipes.Length; i++)
            {
                string recipe = recipes[i];
                // Tape reuses an existing asset when one is found, so the cook and the restaurant
                // play the same MicroGame.
                MicroGame tape = Tape(RestaurantTapes[i]);
                DialogueChunkCollection lesson = Said(lessons[i]);
                // Said makes exactly one chunk, so element 0 is the whole lesson; "Cook" replaces
                // the chef title.
                DialogueChunk chunk = lesson.Value[0];
                chunk.customTitle = "Cook";
                // The tape plays after the text with the music at half volume.
                chunk.extraOptions.doMicrogameAfterText = tape;
                chunk.extraOptions.bgmVolume = 0.5f;
                // A win runs an event instead of more dialogue: it sets this recipe's learned
                // flag, then asks the quest to recount.
                chunk.extraOptions.dialogueOnWin = Build.Child<ExtraDialogue>(quest.transform, "Learned " + recipe, ("doEventInstead", true), ("onEvent", Event(() =>
                {
                    saveZone.SetFlagSimple("recipe_" + recipe + ":learned");
                    check.CheckRecipesCollected();
                })));
                // Both dialogues are the same lesson, so talking to a cook again offers the tape
                // again.
                Npc(tape.name + " Cook", null, new Vector3(spots[i], 0, -4), NPCScript.Category.CityCitizen, "CityCitizen", ("_dialogue", lesson), ("_secondDialogue", lesson));
            }
        }

        // After a won night: coins fill the sack, the chef speaks, and the party goes back to the hall.
        [Scene("RestaurantCutscene")]
        public static void RestaurantCutscene()
        {
            MainCameraScript rig = CameraRig();
            Build.Set(rig, "_startTarget", Build.Target("Sack Cam", null, 0, 1, -6));
            WorldUI(null);
            GameObject cutscene = Build.Object("Money Cutscene");
            GameObject sack = Build.Object("Sack", cutscene.transform);
            // The coin starts half a unit up and animates toward (0, 3) at speed 8.
            GameObject coin = Host.Prefab("Coin", root =>
            {
                root.transform.localPosition = new Vector3(0, 0.5f);
                Build.Renderer(root);
                Build.Sound(root.transform, "Clink", 0.2f);
                Build.Add<UIAnimateAppearScript>(root,
                    ("_doPosition", true),
                    ("_position", new Vector3(0, 3)),
                    ("_positionSpeed", 8f),
                    ("_doEffectOnFinishAnim", Enum.Parse(typeof(UIAnimateAppearScript).GetNestedType("FinishType", BindingFlags.NonPublic), "Position")),
                    ("_effectPrecision", 0.1f));
            });
            // The sack grows by 0.25 per coin up to a scale of 1.5, with a coin every 0.3 seconds.
            // nextScene sends the party back to the hall.
            Build.Add<RestaurantCutsceneScript>(cutscene,
                ("nextScene", RestaurantHall),
                ("_scaleIncreasePerCoin", 0.25f),
                ("_coinDelay", 0.3f),
                ("_maxSackScale", 1.5f),
                ("_dialogue", Said("LOOK AT ALL THAT MONEY! TIME TO FIX UP THE PLACE.")),
                ("_sackPivot", sack.transform),
                ("_sackSquish", Build.Child<Squishy3D>(sack.transform, "Sack Art")),
                ("_moneyStacks", Hidden(Build.Object("Money Stacks", cutscene.transform))),
                ("_snd", Build.Sounds(cutscene.transform, "sack", "done", "construction")),
                ("_coinPrefab", coin),
                ("_coinPos", Build.Object("Coin Position", cutscene.transform, 0, 3).transform),
                ("_dialogueTarget", Build.Target("Chef Cam", null, 2, 1, -4)));
        }

        // The episode's end: thumps in the empty hall, Death comes and goes, the floor gives way.
        [Scene("RestaurantEnding")]
        public static void RestaurantEnding()
        {
            MainCameraScript rig = CameraRig();
            Build.Set(rig, "_startTarget", Build.Target("Ending Cam", null, 0, 2, -8));
            Kino.AnalogGlitch glitch = rig.Camera.gameObject.AddComponent<Kino.AnalogGlitch>();
            // The glitch and the floor's sway start disabled.
            glitch.enabled = false;
            WorldUI(null);
            GameObject ground = Build.Object("Ground", null, 0, -0.5f);
            ground.AddComponent<BoxCollider>().size = new Vector3(30, 1, 30);
            SwayScript floor = Build.Child<SwayScript>(null, "Floor");
            floor.enabled = false;
            GameObject party = PlayerGroup(null, Vector3.zero).gameObject;
            party.SetActive(false);
            GameObject fakePlayer = Build.Object("Standing Party");
            GameObject fall = Hidden(Build.Object("Falling Party"));
            // Two fallers at x 0 and 1 start kinematic, so gravity cannot act on them yet.
            Rigidbody[] fallers = Enumerable.Range(0, 2).Select(i => Build.Object("Faller " + i, fall.transform, i).AddComponent<Rigidbody>()).ToArray();
            fallers.ForEach(x => x.isKinematic = true);

            GameObject death = Build.Object("Death", null, 6, 1);
            RestaurantCutsceneEndingScript ending = Build.Add<RestaurantCutsceneEndingScript>(Build.Object("Ending"));
            // Thump is a private nested type, so the array is made with that element type to fit
            // the private field. Each entry is filled by field name.
            Type thumpType = typeof(RestaurantCutsceneEndingScript).GetNestedType("Thump", BindingFlags.NonPublic);
            Array thumps = Array.CreateInstance(thumpType, 2);
            thumps.SetValue(Build.New(thumpType, ("target", Build.Target("Door Cam", null, -3, 1, -4)), ("dialogue", Said("WHAT WAS THAT?"))), 0);
            // The second thump has no dialogue, only a camera target.
            thumps.SetValue(Build.New(thumpType, ("target", Build.Target("Wall Cam", null, 3, 1, -4)), ("dialogue", Chunks())), 1);
            Build.Set(ending, "_intro", Said("CLOSING TIME. WHAT A NIGHT."));
            // When this dialogue ends, ending.Floor runs.
            Build.Set(ending, "_deathAwayDialogue", Said("IT'S GONE... IS THE FLOOR SHAKING?", ending.Floor));
            // Talking to Death ends by calling DeathGoesAway.
            Build.Set(ending, "_deathInteract", Interactable("Death Talk", death.transform, Vector3.zero, ("_dialogue", Said("NOT YET. BUT SOON.", ending.DeathGoesAway, Actor.Death))));
            Build.Set(ending, "_thumps", thumps);
            Build.Set(ending, "_snd", Build.Sounds(null, "thump", "transition", "floor rumble", "floor disappear", "fall"));
            Build.Set(ending, "_death", death.transform);
            Build.Set(ending, "_deathTarget", Build.Object("Death Target", null, 2, 1).transform);
            Build.Set(ending, "_normal", Hidden(Build.Object("Normal Hall")));
            Build.Set(ending, "_glitched", Hidden(Build.Object("Glitched Hall")));
            Build.Set(ending, "_glitch", glitch);
            Build.Set(ending, "_deathRends", new[] { Build.Renderer(death) });
            Build.Set(ending, "_deathEntersCamTarget", Build.Target("Death Cam", null, 3, 2, -6));
            Build.Set(ending, "_playerSway", fakePlayer.AddComponent<SwayScript>());
            Build.Set(ending, "_realPlayer", party);
            Build.Set(ending, "_fakePlayer", fakePlayer);
            Build.Set(ending, "_floor", floor);
            Build.Set(ending, "_fallPlayer", fall);
            Build.Set(ending, "_fallPlayerRBs", fallers);
        }

        // The end card: the party tumbles onto the bus, "to be continued", and the bus drives off to the credits.
        [Scene("Episode1EndCard")]
        public static void Episode1EndCard()
        {
            // The card camera starts at (0, 1, -8).
            MainCameraScript rig = CameraRig();
            Build.Set(rig, "_startTarget", Build.Target("Card Cam", null, 0, 1, -8));
            // The party starts hidden; its three rigidbodies sit at x 0, 1 and 2, three units up.
            GameObject party = Hidden(Build.Object("Party"));
            GameObject bus = Build.Object("Bus");
            // One Shown text per character of "EPISODE 1" gives nine letters, the space included.
            Build.Add<EndCardScript>(Build.Object("End Card"),
                ("_fakePlayer", party),
                ("_playersRbs", Enumerable.Range(0, 3).Select(i => Build.Object("Skelebro " + i, party.transform, i, 3).AddComponent<Rigidbody>()).ToArray()),
                ("_busSquish", bus.AddComponent<Squishy3D>()),
                ("_bus", bus.transform),
                ("_busBounce", Build.Child<BouncerScript>(bus.transform, "Bounce", ("_force", 4f), ("_gravity", 40f))),
                ("_snd", Build.Sounds(null, "idle", "jump", "land", "jingle", "leave", "tumble")),
                ("_nextTime", Shown(null, "NEXT TIME")),
                ("_title", Shown(null, "SKELEBROS")),
                ("_toBeContinued", Shown(null, "TO BE CONTINUED")),
                ("_letters", "EPISODE 1".Select(x => Shown(null, x.ToString())).ToArray()),
                ("_acc", 5f),
                ("_targetVel", 10f));
        }
    }
}
