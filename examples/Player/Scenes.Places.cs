/*
 * Builds the story's places in code: each method marked with a Scene attribute fills the scene of
 * that name with objects, components and their serialized fields. Most methods first call
 * Place.Party for the camera rig, music, floor, UI and party, then create the props and hand them
 * to the place's script through Build.Add's name and value pairs. Listeners that point at a
 * script's own methods are attached after that script exists. Scenes are linked by pairing a Door
 * or Bus destination and warp message with an Arrival of the same message in the target scene, for
 * example "FromSchool" between the classroom door and the school's steps.
 */
using System;
using System.Linq;
using Melnero.MicroGames;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GamePlayer
{
    // The story's places: the school, the cruise, the city and the temple, the sewer, the graveyard, the mansion's hall and bathroom, their props and effects.
    public static partial class Scenes
    {
        /// <summary>
        /// The values, not the names, are what the Scene attributes, doors and buses use, so
        /// Classroom stands for the scene "Classroom1A".
        /// </summary>
        public const string SchoolOutside = "SchoolOutside", Classroom = "Classroom1A", CruiseDeck = "CruiseDeck", CityOutside = "CityOutside",
            TempleOutside = "TempleOutside", TempleInside = "TempleInside", Sewer = "Sewer", Graveyard = "Graveyard", Bathroom = "Bathroom",
            EntranceHall = "EntranceHall", Teaser = "Teaser";

        // In front of the school: the bros arrive by car (from the map) or on foot from the school, a bathroom, a tree with someone in it.
        [Scene(SchoolOutside)]
        public static void SchoolOutsideScene()
        {
            // The crossfade comes back through the out parameter so this scene can clear its
            // play-on-awake flag and pass the same component to the school script as _bgmFade.
            PlayerGroupScript party = Place.Party(0, 0, out BGMCrossFadeScript bgm);
            bgm._playOnAwake = false;
            // Every referenced object is built inline before the school script is added, because
            // Build.Add receives finished values.
            SchoolOutsideScript school = Build.Add<SchoolOutsideScript>(Build.Object("School Outside"),
                ("_skeleCar", Place.Car(party)), ("_player", party.Player.gameObject), ("_boysTarget", Build.Target("Boys Camera", null, 0, 4, -6)), ("_bgmFade", bgm));
            // The arrival sits at (0, 6), where the School Door stands, and the party walks to the
            // steps just in front at z 4. It is reached by the classroom's door, which sends
            // "FromSchool".
            Arrival("FromSchool", party, 0, 6, Place.Point("School Steps", 0, 4), school.OnWarped);
            // The bathroom's Exit door sends "FromBathroom", which lands here beside the Bathroom
            // Door at (-4, 5).
            Arrival("FromBathroom", party, -4, 5, Place.Point("Bathroom Steps", -4, 4.2f), school.OnWarped);
            // "FromOutside" matches the arrival in ClassroomScene.
            Door("School Door", 0, 6, Classroom, "FromOutside");
            // "From" + SchoolOutside makes "FromSchoolOutside", the arrival in BathroomScene that
            // records SchoolOutside as the way back.
            Door("Bathroom Door", -4, 5, Bathroom, "From" + SchoolOutside);

            // Build.Object takes x, y, z in that order, so the tree guy hangs 3 units up at (6, 3,
            // 4). His Fall Spot is a ground point at (8, 0, 4).
            Transform npc = Build.Object("Tree Guy", null, 6, 3, 4).transform;
            GameObject body = Build.Object("Body", npc);
            Build.Renderer(body);
            TreeGuy treeGuy = Build.Add<TreeGuy>(npc.gameObject, ("_snd", Build.Sounds(npc, "fall")), ("_bounce", Build.Add<BouncerScript>(body, ("_force", 3f), ("_gravity", 20f))),
                ("_squishTree", Build.Child<Squishy3D>(null, "Tree")), ("_squishNPC", body.AddComponent<Squishy3D>()),
                ("_pivot", npc), ("_fallPosition", Place.Point("Fall Spot", 8, 4)), ("_fallSpeed", 4f), ("_arcHeight", 1f), ("_timeUntilBounce", 0.5f));
            // A 3D trigger box near the school at (2, 0, 1). With _doOnce set, walking into it
            // shakes the tree and drops the tree guy a single time.
            GameObject shake = Build.Object("Tree Shake", null, 2, 0, 1);
            shake.AddComponent<BoxCollider>().isTrigger = true;
            Build.Add<PlayerTrigger>(shake, ("_doOnce", true), ("_event", Event(() =>
            {
                // The tree is squished before the fall starts, so both happen in the same call.
                treeGuy.SquishTree();
                treeGuy.Fall();
            })));
        }

        // The classroom: seated on arrival, the bros fall asleep in class into the dream and wake up for the gym; the desk as high as RaiseDesk took it; the door out to the schoolyard.
        [Scene(Classroom)]
        public static void ClassroomScene()
        {
            // The place's music is discarded here; ClassroomScene leaves it alone.
            PlayerGroupScript party = Place.Party(0, -5, out _);
            // The seated party is a separate object, hidden until the Seat swaps it in for the
            // walking party.
            GameObject sitting = Build.Object("Sitting Boys", null, 0, 0, -3);
            sitting.SetActive(false);
            Flags("schoolprogress", "class", ("gotogym", sitting, party.gameObject));
            ClassRoom1AScript classroom = Build.Add<ClassRoom1AScript>(Build.Object("Classroom"),
                ("_dialogue", Talk(Actor.NONE, "TAKE YOUR SEATS, CLASS.")),
                ("_wakeUpDialogue", Talk(Actor.NONE, "WAKE UP, OFF TO THE GYM.")),
                ("_playerGroupWakeUp", party.gameObject), ("_sittingBoys", sitting));
            // Set separately because the callback is a method of the classroom script, which
            // exists only once Build.Add above has returned.
            Build.Set(classroom, "_sittingDownDialogue", Talk(Actor.NONE, "TODAY: THE HISTORY OF DUST...", null, classroom.FallAsleep));
            // The arrival's reached-target event runs DoEnterFirstTime once the party reaches the
            // seat spot at (0, -3).
            Build.Get<UnityEvent>(Arrival("FromOutside", party, 0, -7, Place.Point("Seat Spot", 0, -3), null), "_onPlayerReachedTarget")
                .AddPersistentListener(classroom.DoEnterFirstTime);
            Door("Classroom Door", 0, -7, SchoolOutside, "FromSchool");
            // Using the seat hides the walking party, shows the seated one and flags the classroom
            // script, in that order.
            Place.Use("Seat", 0, -3, () =>
            {
                party.gameObject.SetActive(false);
                sitting.SetActive(true);
                classroom.SittingDown = true;
            });
            Npc("Teacher", null, new Vector3(0, 0, 5), NPCScript.Category.SchoolTeacher, "SchoolStaff", ("_dialogue", Talk(Actor.NONE, "BACK TO YOUR DESK.")));

            GameObject remark = Place.Talk("Tall Desk Remark", 3, -5, Talk(Actor.NONE, "THAT DESK IS TOO HIGH!")).gameObject;
            // The desk-height save zone; DeskRaise receives it as _sz below.
            SaveZone heights = Flags("deskheight", "base", ("high", remark, null));
            // Range(-1, 7) yields -1 to 5, named posLoss, pos0 to pos5. The Select index i runs 0
            // to 6, so the height is 0.3 × (i − 1): posLoss −0.3, pos0 0, pos1 0.3, up to pos5 at
            // 1.5, all at (3, −3).
            TransformLerper lerper = Build.Lerper(Build.Object("Desk", null, 3, 0, -3), 5, 5, Enumerable.Range(-1, 7)
                .Select(i => i < 0 ? "posLoss" : "pos" + i)
                .Select((node, i) => (node, Place.Point("Desk " + node, 3, -3, 0.3f * (i - 1)))).ToArray());
            // _maxWins of 5 alongside the six nodes pos0 to pos5.
            DeskRaise desk = Build.Add<DeskRaise>(lerper.gameObject, ("_lerper", lerper), ("_maxWins", 5), ("_sz", heights));
            DialogueChunk raise = Chunk("BET YOU CAN'T RAISE YOUR DESK.");
            // The RaiseDesk tape plays once the classmate's line is over, with the music at half
            // volume.
            raise.extraOptions.doMicrogameAfterText = Microgames.RaiseDesk();
            raise.extraOptions.bgmVolume = 0.5f;
            // Winning runs UpdateDeskHeight and losing runs ResetDeskHeight, through events
            // instead of more dialogue.
            raise.extraOptions.dialogueOnWin = Build.Child<ExtraDialogue>(null, "On Win", ("doEventInstead", true), ("onEvent", Event(desk.UpdateDeskHeight)));
            raise.extraOptions.dialogueOnLose = Build.Child<ExtraDialogue>(null, "On Lose", ("doEventInstead", true), ("onEvent", Event(desk.ResetDeskHeight)));
            Place.Talk("Classmate", 0, -5, Chunks(raise));

            Transform cupboard = Build.Object("Cupboard", null, -4, 0, 2).transform;
            // The door turns on its own Hinge child by 90 degrees around y, and the handle in
            // front toggles it.
            DecentRotatingDoorScript cupboardDoor = Build.Add<DecentRotatingDoorScript>(cupboard.gameObject, ("_speed", 5f), ("_pivot", Build.Object("Hinge", cupboard).transform),
                ("_openAngle", new Vector3(0, 90, 0)), ("_snd", Build.Sounds(cupboard, "open", "close")));
            Place.Use("Cupboard Handle", -4, 1, cupboardDoor.ToggleOpen);
        }

        // Where the classroom's nap goes: the dream itself is not in the code; it glitches a while and the bros wake up in class.
        [Scene("ClassroomDream")]
        public static void ClassroomDreamScene()
        {
            // Wakes in the classroom with the warp message "-1", passed on unchanged.
            Place.Dream(Classroom, "-1");
        }

        /// <summary>
        /// The cruise's nap, started by the cabin door's LoadDream; it wakes on the deck with
        /// "FromCabin", the deck's arrival.
        /// </summary>
        [Scene("CabinDream")]
        public static void CabinDreamScene()
        {
            Place.Dream(CruiseDeck, "FromCabin");
        }

        // The cruise's deck: the cabin where the bros nap into their dream, the starry sky, the sea, and a man who shows up at the dock after a while;
        // the clues to pick up (to the left) and the case (to the right): the chef to take to court, a ring to inspect, the body's outline to chalk.
        [Scene(CruiseDeck)]
        public static void CruiseDeckScene()
        {
            PlayerGroupScript party = Place.Party(0, 0, out _);
            // An arrival at the cabin with no walk target and no extra action.
            Arrival("FromCabin", party, 0, 0, null, null);
            CabinBoysScript cabin = Build.Add<CabinBoysScript>(Build.Object("Cabin Boys"));
            Place.Use("Cabin Door", 0, 0, cabin.LoadDream);
            // The man starts hidden, flashing when shown. The dock script gets him as _secretMan
            // with a 5 second _waitTime.
            GameObject man = Build.Object("Secret Man", null, 8, 0, 6);
            Build.Renderer(man);
            Build.Add<FlashSprite>(man, ("_defaultTime", 0.2f), ("_flashOnEnable", true));
            man.SetActive(false);
            // The man's card game is the cruise's boss tape (the map's chapter-3 boss: winning it opens the city).
            Interactable("Card Game", man.transform, Vector3.zero, ("_dialogue", Chunks(TapeChunk("A GAME OF CARDS BEFORE WE LAND?", Tape(Microgames.NosferatuBoss), "", "YOU WIN. THE CITY AWAITS.", "AGAIN, WHEN YOU ARE READY."))));
            Build.Add<DockScript>(Build.Object("Dock"), ("_waitTime", 5f), ("_secretMan", man));
            GameObject star = Build.Object("Star", null, -3, 6, 10);
            // The star squishes and turns on its Twinkle child, with a 0.7 s delay and 0.3 offset.
            Build.Add<TwinkleScript>(star, ("_delay", 0.7f), ("_offset", 0.3f), ("_squish", star.AddComponent<Squishy3D>()), ("_pivot", Build.Object("Twinkle", star.transform).transform));
            GameObject sea = Build.Object("Sea", null, 0, -1, 10);
            // A plain Standard-shader sea that ParallaxMesh scrolls sideways at 0.1 on x.
            sea.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            Build.Add<ParallaxMesh>(sea, ("_speed", new Vector2(0.1f, 0)));

            // The clue list is read from the GameInfo on the camera rig, so the number of clue
            // spots follows that list.
            GameInfo info = CameraRig().GameInfo;
            for (int i = 0; i < info.CruiseClues.Length; i++)
            {
                GameInfo.Clue clue = info.CruiseClues[i];
                // found is declared before the call so the lambda can refer to it. The lambda only
                // runs on use, after the assignment. Each pass has its own clue and found, so each
                // spot sets its own clue.
                InteractableScript found = null;
                found = Place.Use(clue.displayName, -4 - 4 * i, 0, () =>
                {
                    info.SetClue(clue.clueName, true);
                    found.SimpleInteractDialogue(found.GetComponent<ExtraDialogue>());
                });
                // The "FOUND" dialogue is attached after Use returns; the use fetches it with
                // GetComponent when it runs.
                Build.Add<ExtraDialogue>(found.gameObject, ("Dialogue", Chunks(Chunk("FOUND: " + clue.displayName))));
            }
            Npc("Chef", null, new Vector3(4, 0, 0), NPCScript.Category.CruiseStaff, "CruiseStaff",
                ("_dialogue", Chunks(TapeChunk("I NEVER LEFT THE GALLEY, PROVE ME WRONG IN COURT!", Tape(Microgames.Interrogate), "chef", "ALL RIGHT, I WAS ON THE DECK.", "THE CHEF WALKS FREE."))));
            Place.Talk("Ring", 8, 0, Chunks(TapeChunk("A RING LIES BY THE RAIL.", Tape(Microgames.Inspect), "ring", "THERE IS FLOUR ON IT.", "JUST A RING.")));
            Place.Talk("Body Outline", 12, 0, Chunks(TapeChunk("SOMEONE LAY HERE, TRACE THE BODY.", Tape(Microgames.Chalk), "", "THE OUTLINE IS DRAWN.", "TOO SMUDGED.")));
        }

        // The city: arrival by car from the map or by bus from the temple; the bus to the temple; a newspaper; the manhole down to the sewer.
        [Scene(CityOutside)]
        public static void CityOutsideScene()
        {
            PlayerGroupScript party = Place.Party(0, 0, out BGMCrossFadeScript bgm);
            // As in the school, the music's play-on-awake is cleared and the crossfade is passed
            // to the city script as _bgmFade.
            bgm._playOnAwake = false;
            // The bus sends "FromCity", the arrival in TempleOutsideScene. The temple's bus back
            // sends "FromTemple", handled just below.
            BusScript bus = Place.Bus(party, -6, 4, TempleOutside, "FromCity");
            CH3OutsideScript city = Build.Add<CH3OutsideScript>(Build.Object("City Outside"), ("_skeleCar", Place.Car(party)), ("_player", party.gameObject), ("_bgmFade", bgm),
                ("_bus", bus), ("_playerGroup", party), ("_arrivePlayerTarget", Place.Point("Bus Stop Spot", -4, 2)));
            // Arriving by bus passes no party and runs two actions in order: the party is hidden,
            // then WarpFromTemple runs.
            Arrival("FromTemple", null, 0, 0, null, () => party.gameObject.SetActive(false), city.WarpFromTemple);
            // "FromSewer" is the message of the sewer's ladder.
            Arrival("FromSewer", party, 4, 6, null, city.OnWarped);

            Transform manhole = Build.Object("Manhole", null, 4, 0, 6).transform;
            Transform cover = Build.Object("Cover", manhole).transform;
            Build.Renderer(cover.gameObject);
            ManholeCoverScript manholeCover = Build.Add<ManholeCoverScript>(manhole.gameObject, ("_cover", cover), ("_coverTarget", Place.Point("Cover Aside", 5.5f, 6)), ("_shake", cover.gameObject.AddComponent<ShakeScript>()));
            // The ladder down is built hidden and shown only when the newspaper has been read.
            GameObject down = Door("Manhole Ladder", 4, 6, Sewer, "FromManhole").gameObject;
            down.SetActive(false);

            // The newspaper overlay starts hidden; NewsPaperRollScript receives it and its Paper
            // pivot as _newsPaperUI and _paperUIPivot.
            GameObject paperUI = Build.Object("Newspaper UI");
            Transform paperPivot = Build.Object("Paper", paperUI.transform).transform;
            Build.Add<UIAnimateAppearScript>(Build.Object("Headline", paperPivot), ("_delay", 0.5f), ("_fadeGroup", Build.Child<CanvasGroup>(paperPivot, "Headline Group")), ("_fadeSpeed", 5f));
            paperUI.SetActive(false);
            Transform roll = Build.Object("Newspaper Roll", null, 2, 0, 1).transform;
            NewsPaperRollScript paper = Build.Add<NewsPaperRollScript>(roll.gameObject, ("_speed", 5f), ("_pivot", Build.Object("Roll Pivot", roll, 3, 0, 0).transform),
                ("_newsPaperUI", paperUI), ("_paperUIPivot", paperPivot), ("_dialogue", Talk(Actor.NONE, "SKELETONS SEEN DOWNTOWN, MANHOLES TO BE OPENED.")),
                ("_onFinishedViewingPaper", Event(() =>
                {
                    // Reading the paper opens the manhole cover and then shows the ladder, which
                    // is the only way into the sewer from here.
                    manholeCover.OpenCover();
                    down.SetActive(true);
                })), ("_snd", Build.Sounds(roll, "newspaper")));
            Place.Use("Newspaper", 2, 1, paper.ShowNewsPaper);
            Door("Restaurant Door", -3, -4, RestaurantHall, "FromCity");
        }

        // Outside the temple: arrival by bus from the city, the bus back, the temple's door.
        [Scene(TempleOutside)]
        public static void TempleOutsideScene()
        {
            PlayerGroupScript party = Place.Party(0, 0, out BGMCrossFadeScript bgm);
            // The return bus sends "FromTemple" to the city. The _playerCam target made here is
            // read back below for the path camera.
            TempleOutsideScript temple = Build.Add<TempleOutsideScript>(Build.Object("Temple Outside"), ("_bus", Place.Bus(party, -6, 4, CityOutside, "FromTemple")),
                ("_arrivePlayerTarget", Place.Point("Bus Stop Spot", -4, 2)), ("_camArrivePos", Build.Target("Bus Camera", null, -6, 4, -4)),
                ("_playerCam", Build.Target("Camera", null, 0, 5, -10)), ("_playerGroup", party), ("_bgm", bgm), ("_playerStartPos", Place.Point("Bus Door", -6, 3)));
            // The bus arrival passes no party and only calls WarpFromCity.
            Arrival("FromCity", null, 0, 0, null, temple.WarpFromCity);
            // "FromTempleInside" is the message of the Temple Exit inside.
            Arrival("FromTempleInside", party, 0, 6, Place.Point("Temple Steps", 0, 4), null);
            Door("Temple Door", 0, 6, TempleInside, "FromOutside");
            // The party's camera follows it along the path from the bus stop up to the temple's door, turning to face the door.
            CameraTarget playerCam = Build.Get<CameraTarget>(temple, "_playerCam");
            // This replaces the fixed camera that Place.Party set as the rig's start target, so it
            // has to come after Place.Party.
            Build.Set(CameraRig(), "_startTarget", playerCam);
            Build.Add<CameraPivot>(playerCam.gameObject, ("_target", party.Player.transform), ("_startPoint", Place.Point("Path Start", -4, 2)), ("_endPoint", Place.Point("Path End", 0, 6)),
                ("_curve", AnimationCurve.EaseInOut(0, 0, 1, 1)), ("_startAngle", new Vector3(25, 15, 0)), ("_endAngle", new Vector3(20, 0, 0)),
                ("_trackPosition", true), ("_startPosition", Place.Point("Path Start Camera", -6, -7, 5)), ("_endPosition", Place.Point("Path End Camera", 0, -2, 4)));
        }

        // Inside the temple: the elevator's button takes the bros up floor by floor (each with its own music and its tape), behind sliding doors.
        [Scene(TempleInside)]
        public static void TempleInsideScene()
        {
            // The party starts at (0, −1), inside the lobby, next to the elevator button.
            PlayerGroupScript party = Place.Party(0, -1, out _);
            Arrival("FromOutside", party, 0, -6, Place.Point("Entrance Spot", 0, -1), null);
            Build.Add<LightingGroup>(Build.Object("Lighting"));
            Transform floorsRoot = Build.Object("Floors").transform;
            // names and tapes line up by index. The lobby, index 0, has no tape, and its null
            // entry is never called because index 0 takes the exit-door branch.
            string[] names = { "Lobby", "Salt", "Sour", "Sweet", "Umami", "Bitter" };
            Func<MicroGame>[] tapes = { null, Microgames.TempleSalt, Microgames.TempleSour, Microgames.TempleSweet, Microgames.TempleUmami, Microgames.TempleBitter };
            TempleFloorScript[] floors = names.Select((name, i) =>
            {
                Transform floor = Build.Object(name, floorsRoot).transform;
                if (i == 0)
                {
                    // Parenting with worldPositionStays true keeps the door's place but ties it to
                    // the lobby floor object.
                    Door("Temple Exit", 0, -6, TempleOutside, "FromTempleInside").transform.SetParent(floor, true);
                }
                else
                {
                    DialogueChunk monk = Chunk("THE " + name.ToUpper() + " TRIAL AWAITS.");
                    // Each upper floor's monk starts that floor's tape after his line; the floor
                    // is built hidden so only the lobby shows at start.
                    monk.extraOptions.doMicrogameAfterText = tapes[i]();
                    Place.Talk(name + " Monk", 4, 0, Chunks(monk)).transform.SetParent(floor, true);
                    floor.gameObject.SetActive(false);
                }
                return Build.Add<TempleFloorScript>(floor.gameObject, ("_upDistance", 10f), ("_downDistance", -10f),
                    ("_forwardpivot", Build.Object("Forward", floor).transform), ("_shake", floor.gameObject.AddComponent<ShakeScript>()), ("_moveSpeed", 20f));
            }).ToArray();
            // The two panels at x −0.5 and 0.5 get open offsets of −1 and +1, so they slide apart.
            Func<float, SlidingDoorScript> door = x => Build.Child<SlidingDoorScript>(null, "Sliding Door", ("_door", Build.Object("Panel", null, x, 0, 1).transform),
                ("_openOffset", new Vector3(x * 2, 0, 0)), ("_speed", 4f));
            TempleInsideScript temple = Build.Add<TempleInsideScript>(Build.Object("Temple Inside"), ("_floors", floors), ("_currentFloor", floors[0]),
                ("_doors", new[] { door(-0.5f), door(0.5f) }), ("_playerDoorTarget", Place.Point("In Elevator", 0, 3)), ("_playerLeaveDoorTarget", Place.Point("Out Of Elevator", 0, 0)),
                ("_bgms", names.Skip(1).Select(x => Build.Clip(x.ToLower(), 30)).ToArray()), ("_defaultBGM", Build.Clip("elevator music", 30)),
                ("_snd", Build.Sounds(null, "elevator")));
            Place.Use("Elevator Button", 0, -1, temple.MoveToNextFloor);
        }

        // The sewer: the water stands until the pipes are linked up (SewerPipes), then drains and stays drained; a flickering light, dripping.
        [Scene(Sewer)]
        public static void SewerScene()
        {
            PlayerGroupScript party = Place.Party(0, 0, out _);
            Arrival("FromManhole", party, 0, 0, null, null);
            Build.Add<LightingGroup>(Build.Object("Lighting"));
            DialogueChunk pipes = Chunk("THE PIPES ARE ALL MIXED UP.");
            pipes.extraOptions.doMicrogameAfterText = Microgames.SewerPipes();
            // The valve runs the SewerPipes tape after its line.
            InteractableScript valve = Place.Talk("Valve", 0, 0, Chunks(pipes));
            GameObject flooded = Build.Object("Flooded Tunnel");
            GameObject drained = Build.Object("Drained Tunnel");
            drained.SetActive(false);
            InteractableScript ladder = Door("Ladder", 0, 4, CityOutside, "FromSewer");
            // The ladder out is parented to the drained tunnel, which starts hidden, so the ladder
            // can't be reached while the water stands.
            ladder.transform.SetParent(drained.transform, true);
            GameObject draining = Build.Object("Draining");
            draining.SetActive(false);
            // WaterLevel is a non-public nested type, so its array is built by reflection and
            // filled with Build.New instances.
            Type levelType = typeof(WaterScript).GetNestedType("WaterLevel", System.Reflection.BindingFlags.NonPublic);
            Array levels = Array.CreateInstance(levelType, 2);
            // Level 0 is the flooded state at height 0, and it shows the flooded tunnel.
            levels.SetValue(Build.New(levelType, ("height", 0f), ("active", flooded)), 0);
            // Level 1 sits at −2. It shows the draining object during the change and switches to
            // the drained tunnel once the change completes.
            levels.SetValue(Build.New(levelType, ("height", -2f), ("active", drained), ("changeActiveOnComplete", true), ("duringChange", draining)), 1);
            GameObject water = Build.Object("Water Level");
            Build.Add<WaterScript>(water, ("_levels", levels), ("_drainSpeed", 1f), ("_water", Build.Object("Water", water.transform).transform),
                ("_valves", new[] { valve.transform }), ("_interactables", new[] { valve, ladder }), ("_snd", Build.Sounds(water.transform, "empty", "fill")));
            // The lamp's intensity jumps between 0.5 and 1 every 0.05 to 0.3 seconds.
            Build.Add<FlickerLight>(Build.Child<Light>(null, "Lamp").gameObject, ("_delayRange", new Vector2(0.05f, 0.3f)), ("_intensityRange", new Vector2(0.5f, 1)));
            AudioSource drip = Build.Sound(null, "Drip", 0.2f);
            drip.playOnAwake = false;
            // Drips play at random gaps between 1 and 3 seconds.
            Build.Add<PlayAtRandomIntervals>(drip.gameObject, ("_rangeInSeconds", new Vector2(1, 3)));
        }

        // The graveyard by the mansion: the tomb opens down to the basement; the mansion's door; a crow.
        [Scene(Graveyard)]
        public static void GraveyardScene()
        {
            PlayerGroupScript party = Place.Party(0, 0, out _);
            Transform tomb = Build.Object("Tomb", null, 0, 0, 4).transform;
            Transform lid = Build.Object("Lid", tomb, 0, 1, 0).transform;
            // Lid Open sits where the lid is but tilted −30 degrees about x; the graveyard script
            // gets it as the lid's target rotation.
            Transform open = Build.Object("Lid Open", tomb, 0, 1, 0).transform;
            open.rotation = Quaternion.Euler(-30, 0, 0);
            // The bouncer goes on the player's rig, so the jump out of the tomb bounces the player
            // model.
            GraveYardScript graveyard = Build.Add<GraveYardScript>(tomb.gameObject, ("_tombLid", lid), ("_targetRot", open), ("_tombLidShake", lid.gameObject.AddComponent<ShakeScript>()),
                ("_defaultCam", Build.Target("Camera", null, 0, 5, -10)), ("_zoomCam", Build.Target("Tomb Camera", null, 0, 3, 0)), ("_tombShake", tomb.gameObject.AddComponent<ShakeScript>()),
                ("_bouncer", Build.Add<BouncerScript>(party.Player.Rig.gameObject, ("_force", 5f), ("_gravity", 30f))), ("_playerGroup", party.gameObject),
                ("_playerGroupStartPos", Place.Point("In Tomb", 0, 4)), ("_targetPlayerPos", Place.Point("Tomb Front", 0, 1)),
                ("_snd", Build.Sounds(tomb, "stone door", "jump", "close door")));
            // Coming up from the basement passes no party and only calls OnWarpFromBasement.
            Arrival("FromBasement", null, 0, 0, null, graveyard.OnWarpFromBasement);
            // "FromEntranceHall" is the hall's way out; the mansion door sends "FromOutside", the
            // hall's arrival.
            Arrival("FromEntranceHall", party, 6, 4, Place.Point("Mansion Steps", 6, 2), null);
            Place.Use("Tomb Stone", 0, 1, graveyard.EnterBasement);
            Door("Mansion Door", 6, 4, EntranceHall, "FromOutside");
            Build.Add<DestroyAfterPlay>(Build.Sound(null, "Crow", 0.5f).gameObject);
        }

        // The bathroom: the bros come out of the toilet of where they came from, and the way out leads back there.
        [Scene(Bathroom)]
        public static void BathroomScene()
        {
            PlayerGroupScript party = Place.Party(0, 0, out _);
            // Both toilets start hidden; the toilet script holds them and the exit interactable.
            GameObject left = Build.Object("Left Toilet", null, -2, 0, 3), right = Build.Object("Right Toilet", null, 2, 0, 3);
            left.SetActive(false);
            right.SetActive(false);
            // The exit sends "FromBathroom", which lands at the school's bathroom steps.
            ToiletScript toilets = Build.Add<ToiletScript>(Build.Object("Toilets"), ("_interactInfo", Door("Exit", 2, 0.5f, "", "FromBathroom")), ("_leftToilet", left), ("_rightToilet", right));
            // On arriving from the school, the party walks to the stall front and SaveWarpInfo
            // records SchoolOutside.
            Arrival("From" + SchoolOutside, party, 2, 3, Place.Point("Stall Front", 2, 1), () => toilets.SaveWarpInfo(SchoolOutside));
        }

        // The mansion's entrance hall: the door swings open and the party walks in; it shuts and the player walks on (EntranceHallScript's walk keeps the control).
        [Scene(EntranceHall)]
        public static void EntranceHallScene()
        {
            PlayerGroupScript party = Place.Party(0, 0, out _);
            EntranceHallScript hall = Build.Add<EntranceHallScript>(Build.Object("Entrance Hall"), ("_playerTarget", Place.Point("Hall Middle", 0, 2)));
            Transform door = Build.Object("Front Door", null, 0, 0, -6).transform;
            RotatingDoorScript frontDoor = Build.Add<RotatingDoorScript>(door.gameObject, ("_speed", 5f), ("_pivot", Build.Object("Hinge", door).transform), ("_openAngle", 90f),
                ("_snd", Build.Sounds(door, "open", "close")));
            // Event 0 calls Open(true) and event 1 calls Open(false), by index.
            ChildEvent doorEvents = Build.Add<ChildEvent>(door.gameObject, ("_events", new[] { Event(() => frontDoor.Open(true)), Event(() => frontDoor.Open(false)) }));
            Transform inside = Place.Point("Inside Door", 0, -3);
            // The arrival passes the inside point to OnWarp first, then fires event 0 on the door.
            Arrival("FromOutside", party, 0, -6, null, () => hall.OnWarp(inside), () => doorEvents.ExecuteEvent(0));
            // Two seconds after the hall is enabled, the door gets event 1 and the player's
            // control resumes after the walk.
            Build.Add<DoEventAfterDelay>(hall.gameObject, ("_executeOnEnable", true), ("_delay", 2f), ("_event", Event(() =>
            {
                doorEvents.ExecuteEvent(1);
                PlayerScript.Instance.ResumeControlAfterMove();
            })));
            Door("Front Door Out", 0, -6, Graveyard, "FromEntranceHall");
        }

        // The trailer's shot (F): the bros take their places and a TV spins in; Space steps the director's lines.
        [Scene(Teaser)]
        public static void TeaserScene()
        {
            PlayerGroupScript party = Place.Party(0, 0, out _);
            // Midi is the party's first follower, so this scene needs a party with at least one
            // follower.
            FollowerScript midi = party.Followers[0];
            // Righti is a copy of Midi's object, parented to the party.
            FollowerScript righti = UnityEngine.Object.Instantiate(midi.gameObject, party.transform).GetComponent<FollowerScript>();
            Transform tv = Build.Object("TV", null, 0, 2, 3).transform;
            CameraTarget top = Build.Target("Top Camera", null, 0, 8, -2);
            Build.Add<TeaserScript>(Build.Object("Teaser"), ("_midi", midi), ("_midiTarget", Place.Point("Midi Mark", -2, 0)), ("_righti", righti), ("_rightiTarget", Place.Point("Righti Mark", 2, 0)),
                ("_camTop", top), ("_tv", tv));
            Type nodeType = typeof(EventDirector).GetNestedType("EventNode", System.Reflection.BindingFlags.NonPublic);
            Array nodes = Array.CreateInstance(nodeType, 2);
            // The node's type is set by parsing "Dialogue" into the non-public nested EventType
            // enum.
            nodes.SetValue(Build.New(nodeType, ("EventNodeType", Enum.Parse(nodeType.GetNestedType("EventType"), "Dialogue")), ("Dialogue", Talk(Actor.NONE, "THIS HALLOWEEN..."))), 0);
            // The second node sets only its Event, which moves the camera to the top shot.
            nodes.SetValue(Build.New(nodeType, ("Event", Event(() => MainCameraScript.Instance.MoveToTarget(top, 2, 2)))), 1);
            // Each press of Space steps the director through its two nodes.
            Build.Add<EventDirector>(Build.Object("Director"), ("_eventNodes", nodes), ("_continueButton", KeyCode.Space));
            GameObject backdrop = Build.Object("Backdrop");
            backdrop.AddComponent<RawImage>();
            Build.Add<RectScroll>(backdrop, ("_speed", new Vector2(0.1f, 0.1f)));
            GameObject piece = Build.Object("Piece");
            Build.Add<ExamplePiece>(piece, ("_sprite", Build.Renderer(piece)));
        }

        private static class Place
        {
            // A place: the camera rig looking on from a fixed point, the place's music, a floor, the dialogue box and prompt, and the party.
            public static PlayerGroupScript Party(float x, float z, out BGMCrossFadeScript bgm)
            {
                MainCameraScript rig = CameraRig();
                // Every place starts from the fixed camera at (0, 5, −10); TempleOutsideScene
                // replaces it afterwards.
                Build.Set(rig, "_startTarget", Build.Target("Camera", null, 0, 5, -10));
                bgm = rig.GetComponentInChildren<BGMCrossFadeScript>();
                // The song is named after the scene being built, for example "CityOutside music".
                Build.Set(bgm, "_song", Build.Clip(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " music", 30));
                // The box is 1 unit tall and centered at y −0.5, so its top is at y 0, where every
                // point is placed by default, and it spans 60 by 60.
                Build.Object("Floor", null, 0, -0.5f, 0).AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);
                WorldUI(null);
                return PlayerGroup(null, new Vector3(x, 0, z));
            }

            /// <summary>
            /// The arguments come as x then z, with y last and 0 by default: Point("Desk pos1", 3,
            /// −3, 0.3) sits 0.3 up at (3, −3).
            /// </summary>
            public static Transform Point(string name, float x, float z, float y = 0)
            {
                return Build.Object(name, null, x, y, z).transform;
            }

            public static InteractableScript Use(string name, float x, float z, UnityAction call)
            {
                return Interactable(name, null, new Vector3(x, 0, z), ("_type", InteractType(1)), ("_event", Event(call)));
            }

            public static InteractableScript Talk(string name, float x, float z, DialogueChunkCollection dialogue)
            {
                return Interactable(name, null, new Vector3(x, 0, z), ("_dialogue", dialogue));
            }

            // The bros' car, driving in from the left to stop by the party's spot.
            public static SkeleBrosCarScript Car(PlayerGroupScript party)
            {
                // The car stands at (4, 0, −2) and starts its drive from Car Start at (−25, −2).
                GameObject car = Build.Object("Car", null, 4, 0, -2);
                Build.Renderer(car);
                GameObject boys = Build.Object("Boys In Car", car.transform);
                boys.SetActive(false);
                return Build.Add<SkeleBrosCarScript>(car, ("_car", car.transform), ("_startPos", Point("Car Start", -25, -2)), ("_speed", 10f), ("_boysInCar", boys),
                    ("_playerGroup", party), ("_getOutPos", Point("Car Door", 3, -1)), ("_playerTarget", Point("Car Arrival Spot", 2, 1)),
                    ("_squish", car.AddComponent<Squishy3D>()), ("_snd", Build.Sounds(car.transform, "arrive")));
            }

            // The bus at its stop: the stop's sign calls it; once it waits, using it leaves for the destination.
            public static BusScript Bus(PlayerGroupScript party, float x, float z, string destination, string message)
            {
                // For the city's bus at (−6, 4), the door and stop are at (−4, 0) and the bus
                // leaves toward (24, 4).
                GameObject bus = Build.Object("Bus", null, x, 0, z);
                Transform pivot = Build.Object("Bus Pivot", bus.transform).transform;
                GameObject model = Build.Object("Bus Model", pivot);
                Build.Renderer(model);
                model.SetActive(false);
                // The boarding point starts hidden at the same spot as the stop sign; the bus
                // script gets it as _interactGO.
                InteractableScript board = Interactable("Bus Door", null, new Vector3(x + 2, 0, z - 4), ("_type", InteractType(1)));
                board.gameObject.SetActive(false);
                BusScript script = Build.Add<BusScript>(bus, ("_snd", Build.Sounds(bus.transform, "arrive", "idle", "leave")), ("_playerGroup", party), ("_pivot", pivot), ("_model", model),
                    ("_leavePos", Point("Bus Gone", x + 30, z)), ("_interactGO", board.gameObject), ("_squish", model.AddComponent<Squishy3D>()),
                    ("_bounce", model.AddComponent<BouncerScript>()), ("_leaveDestination", destination), ("_leaveWarpMessage", message));
                // Boarding calls Leave, which uses the destination and message set above.
                Build.Get<UnityEvent>(board, "_event").AddPersistentListener(script.Leave);
                // sign is declared first so the lambda can reach it. Using the sign disables it,
                // so the bus is called only once, and then starts the arrival.
                InteractableScript sign = null;
                sign = Use("Bus Stop", x + 2, z - 4, () =>
                {
                    sign.SetCanInteract(false);
                    script.ArriveVoid(false);
                });
                return script;
            }

            // A dream: a glitching picture, then back to where the dream began.
            public static void Dream(string wakeUpScene, string message)
            {
                MainCameraScript rig = CameraRig();
                // Both screen effects go on the rig's camera, so they cover the whole picture for
                // the dream's duration.
                Build.Add<FilmicShakeScript>(rig.Camera.gameObject, ("_shakeShader", Shader.Find("Filmic Shake")), ("_displacementScale", 0.01f), ("_timeBetweenFrames", 0.1f), ("_lerpStrength", 5f));
                Build.Add<WiggleEffectScript>(rig.Camera.gameObject, ("_wiggleMat", new Material(Shader.Find("Wiggle"))));
                GameObject dream = Build.Object("Dream");
                Build.Renderer(dream);
                Build.Add<GlitchOutScript>(dream, ("_sprites", new[] { Build.Sprite(), Build.Sprite() }));
                Build.Add<DoEventAfterDelay>(dream, ("_executeOnEnable", true), ("_delay", 3f), ("_event", Event(() =>
                {
                    // The warp message is set before the load, so it goes with the wake-up scene
                    // three seconds after the dream is enabled.
                    MainCameraScript.Instance.SetWarpMessage(message);
                    MainCameraScript.Instance.SimpleLoadLevelWithDefaultExitTransition(wakeUpScene);
                })));
            }
        }
    }
}
