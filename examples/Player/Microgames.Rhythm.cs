/*
 * Builds the rhythm microgames as prefabs and wraps each one in a MicroGame. Most games pass their
 * beat strings through Rhythm, which turns them into a marker file with Markers and pairs it with
 * a generated clip in a RhythmSection on the game root. After that, each game sets the fields of
 * its own MG_ component by name through Build.Add, including note prefabs built first with
 * Host.Prefab. Note scripts are tied to the per-game handlers by adding persistent listeners to
 * RhythmNote or RhythmDrum events. RhythmGame applies the settings the drum games share, while
 * BossConcert configures its MicroGame by hand.
 */
using System.Globalization;
using System.Linq;
using Melnero.MicroGames;
using UnityEngine;

namespace GamePlayer
{
    // The rhythm microgames: a RhythmSection plays the track and reads its beat markers; notes are judged on Drum Left / Drum Right.
    public static partial class Microgames
    {
        // A RhythmSection on root with one track of that length and its beat-marker file. Each beat is
        // "TYPE SECONDS" (TYPE: Left, Right, Both or the name of an empty beat), or "TYPE SECONDS LENGTH" for a held bar.
        private static RhythmSection Rhythm(GameObject root, float length, params string[] beats)
        {
            // Registers the default note before the section is created, so a RhythmSection built
            // here can load it.
            EmptyNote();
            AudioSource track = Build.Object("Track", root.transform).AddComponent<AudioSource>();
            // The track must not start by itself; the RhythmSection decides when it plays.
            track.playOnAwake = false;
            // The section gets exactly one track variation: a clip named "track" of the given
            // length, paired with the marker file built from the beat strings.
            return Build.Add<RhythmSection>(root, ("_track", track),
                ("_trackVariations", new[] { new RhythmSection.TrackInfo(Build.Clip("track", length), Markers(beats)) }));
        }

        // The default note that RhythmNote.CreateDefaultNote loads.
        private static void EmptyNote()
        {
            // The default note is registered only when loading it finds nothing, so calling this
            // from several builders adds it at most once.
            if (!Resources.Load<GameObject>("emptynote"))
            {
                Resources.Add("emptynote", Host.Prefab("emptynote", note => Build.Add<RhythmNote>(note)));
            }
        }

        // The beat-marker file as the game's marker exports are: a header, then "#,Name,Start,End,Length" rows (R for a region).
        private static TextAsset Markers(params string[] beats)
        {
            // The header matches the column order below, and a trailing newline ends the last row.
            // Each beat becomes one row numbered from 1 in the order the beats are given.
            return new TextAsset("#,Name,Start,End,Length\n" + string.Join("\n", beats.Select((beat, i) =>
            {
                // Beats must be separated by single spaces. An empty part would have no first
                // character for the digit test on the next line.
                string[] parts = beat.Split(' ');
                // Any word that starts with a digit counts as a time. The first one is the start
                // and a second one is a bar length, so a beat name must not begin with a digit.
                string[] times = parts.Where(x => char.IsDigit(x[0])).ToArray();
                // Minutes are fixed at 0 and seconds are padded to two digits with three decimals.
                // For example, "0.5" becomes "0:00.500" and "1.5" becomes "0:01.500". Seconds of
                // 60 or more stay in the seconds field, so 75 gives "0:75.000".
                string Time(string seconds) => "0:" + float.Parse(seconds, CultureInfo.InvariantCulture).ToString("00.000", CultureInfo.InvariantCulture);
                // The row name is the remaining words, which allows multi-word names such as "sign
                // left". For example, "Left 1.5 0.6" at index 2 becomes
                // "R3,Left,0:01.500,,0:00.600", with the End column left empty and the length in
                // the last column. "Left 0.5" at index 0 becomes "M1,Left,0:00.500,,", with no
                // length.
                return (times.Length > 1 ? "R" : "M") + (i + 1) + "," + string.Join(" ", parts.Except(times)) + "," + Time(times[0]) + ",," + (times.Length > 1 ? Time(times[1]) : "");
            })) + "\n");
        }

        /// <summary>
        /// Settings shared by the drum games: health is used, the game is a time trial, and the
        /// time given here (4 in every caller) is longer than each 2.5 or 3 second track.
        /// </summary>
        private static MicroGame RhythmGame(string name, GameObject prefab, string action, float time)
        {
            // Build.MicroGame runs this callback to fill in the new game's fields.
            return Build.MicroGame(name, prefab, game =>
            {
                game.Action = action;
                game.WinText = "NICE RHYTHM";
                game.LoseText = "OFF BEAT";
                game.Time = time;
                game.UsesHealth = true;
                game.IsTimeTrial = true;
                game.gameScreenIndex = 2;
            });
        }

        // Boats sail in on the beats: grab each with the drum of its side.
        public static MicroGame Boat()
        {
            // The boat note prefab must exist before the game prefab, which stores it in MG_Boat's
            // _boatPrefab.
            GameObject boatNote = Host.Prefab("Boat Note", boat =>
            {
                // Four child sprites, all hidden at first, are handed to BoatNote, which decides
                // which one to show.
                SpriteRenderer[] sprites = Enumerable.Range(0, 4).Select(i => Build.Renderer(Build.Object("Sprite " + i, boat.transform))).ToArray();
                sprites.ToList().ForEach(x => x.enabled = false);
                BoatNote note = Build.Add<BoatNote>(boat, ("_sprites", sprites), ("_squish", boat.AddComponent<Squishy3D>()));
                RhythmNote rhythmNote = Build.Add<RhythmNote>(boat);
                // A correct hit on this note calls BoatGrabbed on the same boat. A missed note
                // calls Mistake.
                Build.Get<RhythmNote.BeatEvent>(rhythmNote, "_onHitCorrect").AddPersistentListener(note.BoatGrabbed);
                Build.Get<UnityEngine.Events.UnityEvent>(rhythmNote, "_onMistake").AddPersistentListener(note.Mistake);
            });
            GameObject prefab = Host.Prefab("Boat", root =>
            {
                // A three-beat pattern alternating sides, half a second apart, on a 2.5 second
                // track.
                Rhythm(root, 2.5f, "Left 0.5", "Right 1", "Left 1.5");
                // The hand sits below the centre and squishes through BoatGrab when it grabs.
                GameObject hand = Build.Object("Hand", root.transform, 0, -2);
                Build.Renderer(hand);
                Build.Add<BoatGrab>(hand, ("_squish", hand.AddComponent<Squishy3D>()));
                // Boats spawn at x -5, travel to the target at the centre, and head to x 5 when
                // missed. The hand object goes to MG_Boat so it can act on grabs.
                Build.Add<MG_Boat>(root,
                    ("_spawnDistance", 5f),
                    ("_boatSpeed", 10f),
                    ("_boatPrefab", boatNote),
                    ("_boatSpawnpoint", Build.Object("Boat Spawn", root.transform, -5).transform),
                    ("_boatTarget", Build.Object("Boat Target", root.transform).transform),
                    ("_mistakeDestination", Build.Object("Mistake Destination", root.transform, 5).transform),
                    ("_hand", hand));
                // "grab" is the only sound this game registers.
                Build.Sounds(root.transform, "grab");
            });
            // Uses the shared rhythm settings with the prompt "GRAB!".
            return RhythmGame("Boat", prefab, "GRAB!", 4);
        }
    
        // The concert's camera and light cues, on the empty beats of its marker file, timed by the song that plays.
        public static MicroGame BossConcert()
        {
            // Unlike the other games, this prefab has two RhythmSections: one on "Cues" that
            // MG_BossConcert drives, and one on the song's own object.
            GameObject prefab = Host.Prefab("BossConcert", root =>
            {
                // Registers the default note, since this builder does not go through Rhythm.
                EmptyNote();
                GameObject cues = Build.Object("Cues", root.transform);
                // The cue section gets its own AudioSource but no track variation here. Its
                // markers come from the _markerFile set on MG_BossConcert below.
                RhythmSection cueSection = Build.Add<RhythmSection>(cues, ("_track", cues.AddComponent<AudioSource>()));
                // The song sound is 3 seconds long, matching the game's time.
                AudioSource song = Build.Sound(root.transform, "Song", 3);
                Build.Add<RhythmSection>(song.gameObject, ("_track", song));
                GameObject red = Build.Object("red", root.transform, -2, 3);
                // The red light starts off. The "light_red_on" marker name suggests it is switched
                // on later, but its handling is not shown.
                red.SetActive(false);
                // None of the three marker names is Left, Right or Both, so every cue is an empty
                // beat and needs no drum input.
                Build.Add<MG_BossConcert>(root,
                    ("_rhythmSection", cueSection),
                    ("_markerFile", Markers("cam_stage 0.3", "light_all 0.6", "light_red_on 0.9")),
                    ("_camMarkers", new[] { Build.Object("stage", root.transform, 1, 2, -5).transform }),
                    ("_lightMarkers", new[] { red, Build.Object("blue", root.transform, 2, 3) }),
                    ("_cam", Build.Object("Concert Camera", root.transform, 0, 0, -10).transform));
            });
            // Built without RhythmGame, so this game sets no LoseText and leaves UsesHealth unset.
            return Build.MicroGame("BossConcert", prefab, game =>
            {
                game.Action = "ROCK ON!";
                game.gameScreenIndex = 2;
                game.WinText = "ENCORE";
                game.Time = 3;
                game.IsTimeTrial = true;
            });
        }
    
        // Punch the opponent's hands with the glove of their side as they come in on the beats.
        public static MicroGame Boxing()
        {
            // MG_Boxing gets no fields here. The gloves and hands are set up separately for each
            // side in the loop below.
            GameObject prefab = Host.Prefab("Boxing", root =>
            {
                Rhythm(root, 2.5f, "Left 0.5", "Right 1", "Left 1.5");
                Build.Add<MG_Boxing>(root);
                Build.Sounds(root.transform, "hit");
                // Left is placed at x -1 and Right at x 1. The same x is used for the hand, glove,
                // punch target and hand destination, so each glove punches straight up at its own
                // hand.
                foreach ((RhythmSection.BeatType type, float x) in new[] { (RhythmSection.BeatType.Left, -1f), (RhythmSection.BeatType.Right, 1f) })
                {
                    GameObject hand = Build.Object(type + " Hand", root.transform, x, 3);
                    Build.Renderer(hand);
                    // The glove starts at y -3 and punches toward the target at y 0. The
                    // opponent's hand starts at y 3 and moves to y 0.5.
                    GameObject glove = Build.Object(type + " Glove", root.transform, x, -3);
                    Build.Renderer(glove);
                    // The glove is its own pivot, and its _type ties it to the drum of the same
                    // side.
                    Build.Add<BoxingGlove>(glove,
                        ("_squish", glove.AddComponent<Squishy3D>()),
                        ("_type", type),
                        ("_targetPosition", Build.Object(type + " Punch Target", root.transform, x, 0).transform),
                        ("_punchSpeed", 20f),
                        ("_pivot", glove.transform),
                        ("_spawnDistance", 0.5f),
                        ("_hand", Build.Add<HitHand>(hand,
                            ("_destination", Build.Object(type + " Hand Destination", root.transform, x, 0.5f).transform),
                            ("_squish", hand.AddComponent<Squishy3D>()))));
                }
            });
            return RhythmGame("Boxing", prefab, "PUNCH!", 4);
        }
    
        // Body parts land on the pedals on the beats: press the pedal of their side to flip them into the cauldron.
        public static MicroGame Brew()
        {
            // Body part prefab: its sprite starts hidden, and it flies in an arc of height 1.
            GameObject bodyPart = Host.Prefab("Body Part", part =>
            {
                SpriteRenderer sprite = Build.Renderer(Build.Object("Sprite", part.transform));
                sprite.enabled = false;
                BodyPart script = Build.Add<BodyPart>(part, ("_squish", part.AddComponent<Squishy3D>()), ("_sprites", new[] { sprite }), ("_arcHeight", 1f));
                RhythmNote note = Build.Add<RhythmNote>(part);
                // A correct hit sends the part to the cauldron, and a mistake calls Mistake on the
                // same part.
                Build.Get<RhythmNote.BeatEvent>(note, "_onHitCorrect").AddPersistentListener(script.MoveToCauldron);
                Build.Get<UnityEngine.Events.UnityEvent>(note, "_onMistake").AddPersistentListener(script.Mistake);
            });
            GameObject prefab = Host.Prefab("Brew", root =>
            {
                // Left, Right, Left beats half a second apart on a 2.5 second track.
                Rhythm(root, 2.5f, "Left 0.5", "Right 1", "Left 1.5");
                Build.Add<MG_Brew>(root);
                // Registers a separate flip sound for each side, plus the hit sound.
                Build.Sounds(root.transform, "hit", "flip left", "flip right");
                // The skull is decoration: a sprite with a Squishy3D added through the renderer's
                // game object.
                Build.Renderer(Build.Object("Skull", root.transform, 0, 3)).gameObject.AddComponent<Squishy3D>();
                // Both pedals share this one cauldron as the destination for correctly hit parts.
                Transform cauldron = Build.Object("Cauldron", root.transform, 0, 1).transform;
                // side is -1 or 1 and mirrors each pedal's positions: the pedal at x 2·side, the
                // spawn at x 7·side, and the mistake point at x 3·side.
                foreach ((RhythmSection.BeatType type, float side) in new[] { (RhythmSection.BeatType.Left, -1f), (RhythmSection.BeatType.Right, 1f) })
                {
                    GameObject pedal = Build.Object(type + " Pedal", root.transform, 2 * side, -2);
                    Build.Renderer(pedal);
                    // The pedal is both the landing target and the pivot, and it tilts 30 degrees
                    // when hit.
                    Build.Add<Pedal>(pedal,
                        ("_bodyPartSpeed", 10f),
                        ("_spawnDistance", 5f),
                        ("_spawnPoint", Build.Object(type + " Spawn", root.transform, 7 * side, 2).transform),
                        ("_bodyPartTarget", pedal.transform),
                        ("_bodyPartDestination", cauldron),
                        ("_bodyPartMistakeDestination", Build.Object(type + " Mistake", root.transform, 3 * side, -5).transform),
                        ("_type", type),
                        ("_bodyPartPrefab", bodyPart),
                        ("_pivot", pedal.transform),
                        ("_hitAngle", 30f));
                }
            });
            return RhythmGame("Brew", prefab, "BREW!", 4);
        }
    
        // A ghost appears, its sign tells the drum: flash the camera on the beat that follows.
        public static MicroGame GhostFlash()
        {
            GameObject prefab = Host.Prefab("GhostFlash", root =>
            {
                // Each "appear" is an empty beat 0.3 seconds before the drum beat it announces,
                // giving three appear-then-flash pairs.
                Rhythm(root, 2.5f, "appear 0.2", "Left 0.5", "appear 0.7", "Right 1", "appear 1.2", "Left 1.5");
                GameObject ghost = Build.Object("Ghost", root.transform, 0, 1);
                GameObject whiteFlash = Build.Object("White Flash", root.transform);
                // The white flash and the flash on the ghost both start hidden and are shown by
                // MG_GhostFlash.
                whiteFlash.SetActive(false);
                GameObject ghostFlash = Build.Object("Ghost Flash", ghost.transform);
                ghostFlash.SetActive(false);
                // _ghostRend reads the renderer that Build.Renderer(ghost) returned earlier in
                // this argument list. Tuple arguments are evaluated left to right, so the
                // _alphaSprites entry must stay before _ghostRend.
                Build.Add<MG_GhostFlash>(root,
                    ("_flash", Build.Renderer(Build.Object("Flash", root.transform))),
                    ("_whiteFlash", Build.Renderer(whiteFlash)),
                    ("_ghostHighlight", Build.Renderer(Build.Object("Ghost Highlight", ghost.transform))),
                    ("_ghostParent", ghost.transform),
                    ("_scaleCurve", AnimationCurve.Linear(0, 0, 1, 1)),
                    ("_alphaCurve", AnimationCurve.Linear(0, 0, 1, 1)),
                    ("_alphaSprites", new[] { Build.Renderer(ghost) }),
                    ("_sway", ghost.AddComponent<SwayScript>()),
                    ("_shake", Build.Child<ShakeScript>(root.transform, "Camera Shake")),
                    ("_sign", Build.Renderer(Build.Object("Sign", root.transform, 0, -3))),
                    ("_signs", new[] { Build.Sprite(), Build.Sprite(), Build.Sprite() }),
                    ("_ghostRend", ghost.GetComponent<SpriteRenderer>()),
                    ("_squish", Build.Child<Squishy3D>(root.transform, "Camera")),
                    ("_ghostFlash", ghostFlash),
                    ("_snd", Build.Sounds(root.transform, "flash")));
            });
            // Uses the shared rhythm settings with the prompt "FLASH!".
            return RhythmGame("GhostFlash", prefab, "FLASH!", 4);
        }
    
        // Wood blocks slide in from both sides on the beats: chop each with the drum of its side, holding through the long ones.
        public static MicroGame KarateChop()
        {
            // The plank prefab is built first, because the wood block prefab instantiates it and
            // also keeps it as SpritePrefab.
            GameObject plank = Host.Prefab("Plank", root =>
            {
                // The two halves sit 0.25 above and below the centre and separate when PlankBreak
                // breaks the plank.
                GameObject top = Build.Object("Top", root.transform, 0, 0.25f);
                GameObject bottom = Build.Object("Bottom", root.transform, 0, -0.25f);
                Build.Add<PlankBreak>(root,
                    ("_topHalf", top.transform),
                    ("_bottomHalf", bottom.transform),
                    ("_breakSpeed", 5f),
                    ("_randomScale", 2f),
                    ("_topsr", Build.Renderer(top)),
                    ("_botsr", Build.Renderer(bottom)),
                    ("_sway", root.AddComponent<SwayScript>()));
            });
            GameObject woodBlock = Host.Prefab("Wood Block", root =>
            {
                GameObject pivot = Build.Object("Pivot", root.transform);
                // The block starts with one plank, instantiated under its pivot and listed in
                // _planks.
                GameObject first = UnityEngine.Object.Instantiate(plank, pivot.transform);
                WoodPlank wood = Build.Add<WoodPlank>(root,
                    ("SpritePrefab", plank),
                    ("_planks", new System.Collections.Generic.List<GameObject> { first }),
                    ("_breakMoveSpeed", 5f),
                    ("_pivot", pivot.transform));
                RhythmNote note = Build.Add<RhythmNote>(root);
                // Only a correct hit and a failed hold are wired on this note. Other note events
                // are not connected here.
                Build.Get<RhythmNote.BeatEvent>(note, "_onHitCorrect").AddPersistentListener(wood.HitPlank);
                Build.Get<UnityEngine.Events.UnityEvent>(note, "_onHoldMistake").AddPersistentListener(wood.OnHoldMistake);
            });
            GameObject prefab = Host.Prefab("KarateChop", root =>
            {
                // The track is 3 seconds instead of 2.5. The last beat is a held bar starting at
                // 1.5 and lasting 0.6, which becomes an "R" row in the marker file.
                Rhythm(root, 3, "Left 0.5", "Right 1", "Left 1.5 0.6");
                Build.Sounds(root.transform, "chop");
                GameObject fist = Build.Object("Fist", root.transform, 0, -3);
                Build.Renderer(fist);
                // KarateFist is added to the root but pivots the fist object, which moves between
                // hit points at x -0.5 and x 0.5.
                Build.Add<KarateFist>(root,
                    ("_pivot", fist.transform),
                    ("_leftHit", Build.Object("Left Hit", root.transform, -0.5f).transform),
                    ("_rightHit", Build.Object("Right Hit", root.transform, 0.5f).transform),
                    ("_hitAngle", 30f),
                    ("_punchSpeed", 20f));
                // Blocks spawn at x -5 or x 5 and slide to the centre destination. _barOffset and
                // _barMultiplier are the values this game uses for held bars.
                Build.Add<MG_karatechop>(root,
                    ("_woodBlockPrefab", woodBlock),
                    ("_woodBlockSpawnLeft", Build.Object("Spawn Left", root.transform, -5).transform),
                    ("_woodBlockSpawnRight", Build.Object("Spawn Right", root.transform, 5).transform),
                    ("_spawnDistance", 0.5f),
                    ("_blockSpeed", 10f),
                    ("_destination", Build.Object("Destination", root.transform).transform),
                    ("_barOffset", 0.2f),
                    ("_barMultiplier", 1f),
                    ("_fistSquish", fist.AddComponent<Squishy3D>()));
            });
            return RhythmGame("KarateChop", prefab, "CHOP!", 4);
        }
    
        // The recruit plays the bongos: hit the notes and hold the bars of each drum as they rise to it, for the whole song.
        public static MicroGame Recruit()
        {
            // The particle lives for 0.5 seconds, and its speed is drawn from the range 2 to 4.
            GameObject particle = Host.Prefab("Note Particle", root =>
            {
                Build.Add<MG_Recruit_NoteParticle>(root, ("_lifeTime", 0.5f), ("_targetSpeedRange", new Vector2(2, 4)));
                Build.Renderer(root);
            });
            GameObject barNote = Host.Prefab("Bar Note", root =>
            {
                Build.Renderer(root);
                // The hold mask starts hidden, while the default mask stays shown.
                GameObject holdMask = Build.Object("Hold Mask", root.transform);
                holdMask.SetActive(false);
                RhythmNote note = Build.Add<RhythmNote>(root);
                MG_Recruit_BarNote bar = Build.Add<MG_Recruit_BarNote>(root,
                    ("_note", note),
                    ("_maskPivot", Build.Object("Mask Pivot", root.transform).transform),
                    ("_rend", Build.Renderer(Build.Object("Note", root.transform))),
                    ("_holdMask", holdMask),
                    ("_defaultMask", Build.Object("Default Mask", root.transform)),
                    ("_holdNoteBG", Build.Sprite()));
                // This bar note connects five RhythmNote events to MG_Recruit_BarNote, covering
                // hits, holds, mistakes, hold mistakes and destruction.
                Build.Get<RhythmNote.BeatEvent>(note, "_onHitCorrect").AddPersistentListener(bar.OnHitCorrect);
                Build.Get<UnityEngine.Events.UnityEvent>(note, "_onHoldCorrect").AddPersistentListener(bar.OnHoldCorrect);
                Build.Get<UnityEngine.Events.UnityEvent>(note, "_onMistake").AddPersistentListener(bar.OnMistake);
                Build.Get<UnityEngine.Events.UnityEvent>(note, "_onHoldMistake").AddPersistentListener(bar.OnHoldMistake);
                Build.Get<RhythmNote.BoolEvent>(note, "_onDestroyNote").AddPersistentListener(bar.OnDestroyNote);
            });
            GameObject prefab = Host.Prefab("Recruit", root =>
            {
                // Registers the default note, since this builder does not go through Rhythm.
                EmptyNote();
                AudioSource track = Build.Object("Track", root.transform).AddComponent<AudioSource>();
                track.playOnAwake = false;
                // The section gets only a track source, with no track variation. The clip and
                // marker file for this game are carried by the skeleton entry below.
                Build.Add<RhythmSection>(root, ("_track", track));
                // One bongo sound and one held bongo sound for each side.
                Build.Sounds(root.transform, "bongo Left", "bongo Right", "bongo Left hold", "bongo Right hold");
                GameObject skeleton = Build.Object("Bones", root.transform, 0, 1);
                skeleton.SetActive(false);
                // RecruitSkeleton is a non-public nested type of MG_Recruit, so it is looked up by
                // reflection. Array.CreateInstance builds an array of that exact element type, so
                // it can fill the _skeletons field.
                System.Type skeletonType = typeof(MG_Recruit).GetNestedType("RecruitSkeleton", System.Reflection.BindingFlags.NonPublic);
                System.Array skeletons = System.Array.CreateInstance(skeletonType, 1);
                // Build.New fills the entry's fields by name. The last marker, "Right 1.5 0.5", is
                // a held bar of half a second.
                skeletons.SetValue(Build.New(skeletonType,
                    ("name", "Bones"),
                    ("skeleton", Build.Renderer(skeleton)),
                    ("noteSpawn", Build.Object("Note Spawn", skeleton.transform, 0, 1).transform),
                    ("track", Build.Clip("bongo song", 2.5f)),
                    ("markerFile", Markers("Left 0.5", "Right 1", "Right 1.5 0.5")),
                    ("extraTime", 1f),
                    ("_countTowardsAchievement", true)), 0);
                // The game component is created before the drums because each drum's listeners
                // below point at its methods.
                MG_Recruit game = Build.Add<MG_Recruit>(root,
                    ("_skeletons", skeletons),
                    ("_sway", skeleton.AddComponent<SwayScript>()),
                    ("_shake", Build.Child<ShakeScript>(root.transform, "Shake")),
                    ("_squishy", skeleton.AddComponent<Squishy3D>()),
                    ("_noteParticle", particle),
                    ("_notePartColors", new[] { Color.red, Color.blue }),
                    ("_smoke", Build.Renderer(Build.Object("Smoke", root.transform))));
                // Left is at x -1 and Right at x 1. Each drum spawns bar notes of its own type,
                // which rise at speed 10 from distance 5.
                foreach ((RhythmSection.BeatType type, float x) in new[] { (RhythmSection.BeatType.Left, -1f), (RhythmSection.BeatType.Right, 1f) })
                {
                    GameObject drum = Build.Object(type + " Drum", root.transform, x, -2);
                    RhythmDrum rhythmDrum = Build.Add<RhythmDrum>(drum,
                        ("_noteSpeed", 10f),
                        ("_spawnDistance", 5f),
                        ("_type", type),
                        ("_notePrefab", barNote),
                        ("_container", drum.transform),
                        ("_flashRend", Build.Renderer(drum)),
                        ("_correctHit", Build.Sprite()));
                    // Correct drum hits call HitNoteCorrect, and wrong ones call HitNoteIncorrect.
                    Build.Get<DrumHitNoteEvent>(rhythmDrum, "_onCorrect").AddPersistentListener(game.HitNoteCorrect);
                    Build.Get<UnityEngine.Events.UnityEvent>(rhythmDrum, "_onInCorrect").AddPersistentListener(game.HitNoteIncorrect);
                }
            });
            return RhythmGame("Recruit", prefab, "PLAY!", 4);
        }
    
        // The call-and-response beats: the CPU plays a pattern, then the player copies it.
        private static readonly string[] CallAndResponse = { "showcpu 0.1", "cpuleft 0.3", "cpuright 0.6", "cpuleft 0.9", "showplayer 1", "Left 1.2", "Right 1.5", "Left 1.8" };

        /// <summary>
        /// Each of the three animations, "idle", "ready" and "hit", has a single generated sprite
        /// frame. Cast and ToArray turn Build.New's results into a typed SpriteAnimation array for
        /// the _animations field.
        /// </summary>
        private static AnimatedScript Leg(Transform parent, string name, float x)
        {
            GameObject leg = Build.Object(name, parent, x);
            System.Array animations = new[] { "idle", "ready", "hit" }.Select(clip => Build.New(typeof(AnimatedScript.SpriteAnimation),
                ("name", clip), ("frames", new[] { Build.Sprite() }))).Cast<AnimatedScript.SpriteAnimation>().ToArray();
            return Build.Add<AnimatedScript>(leg, ("_rend", Build.Renderer(leg)), ("_animations", animations));
        }

        // The spider drummer plays a pattern on its drums: copy it with yours when it is your turn.
        public static MicroGame SpiderDrums()
        {
            // The CPU beats are empty beats with names such as "cpuleft". The player's Left,
            // Right, Left at 1.2, 1.5 and 1.8 repeat the CPU's pattern at 0.3, 0.6 and 0.9,
            // shifted by 0.9 seconds.
            GameObject prefab = Host.Prefab("SpiderDrums", root =>
            {
                Rhythm(root, 2.5f, CallAndResponse);
                // Registers the "left" and "right" sounds.
                Build.Sounds(root.transform, "left", "right");
                // The player's legs are at x -1 and x 1, and the CPU's legs are further out at x
                // -3 and x 3.
                Build.Add<MG_SpiderDrums>(root,
                    ("_leftLeg", Leg(root.transform, "Left Leg", -1)),
                    ("_rightLeg", Leg(root.transform, "Right Leg", 1)),
                    ("_cpuLeftLeg", Leg(root.transform, "CPU Left Leg", -3)),
                    ("_cpuRightLeg", Leg(root.transform, "CPU Right Leg", 3)));
            });
            return RhythmGame("SpiderDrums", prefab, "COPY!", 4);
        }

        /// <summary>
        /// The component sits on a separate pivot object at the same x as the stick sprite. The hit
        /// pose object is placed 1 unit below it.
        /// </summary>
        private static MG_Xylophone_Sticks Stick(Transform parent, string name, float x, string sound)
        {
            GameObject stick = Build.Object(name, parent, x);
            Build.Renderer(stick);
            // The sound argument is one of the names that Xylophone registers with Build.Sounds,
            // "left" or "right".
            return Build.Add<MG_Xylophone_Sticks>(Build.Object(name + " Pivot", parent, x),
                ("_stick", stick.transform),
                ("_sway", stick.AddComponent<SwayScript>()),
                ("_squish", stick.AddComponent<Squishy3D>()),
                ("_hitRot", Build.Object(name + " Hit", parent, x, -1).transform),
                ("sound", sound));
        }

        // The CPU plays a tune on the xylophone: play it back with your sticks when it is your turn.
        public static MicroGame Xylophone()
        {
            GameObject prefab = Host.Prefab("Xylophone", root =>
            {
                // Shares the call-and-response beats with SpiderDrums.
                Rhythm(root, 2.5f, CallAndResponse);
                Build.Sounds(root.transform, "left", "right");
                // The player's sticks are at x -1 and x 1, and the CPU's sticks are at x -3 and x
                // 3. Each side plays the sound of its own name.
                Build.Add<MG_Xylophone>(root,
                    ("_leftStick", Stick(root.transform, "Left Stick", -1, "left")),
                    ("_rightStick", Stick(root.transform, "Right Stick", 1, "right")),
                    ("_cpuLeftStick", Stick(root.transform, "CPU Left Stick", -3, "left")),
                    ("_cpuRightStick", Stick(root.transform, "CPU Right Stick", 3, "right")));
            });
            return RhythmGame("Xylophone", prefab, "COPY!", 4);
        }
    
        // Drive off on the beat when the light turns green; a miss brings the deer onto the road.
        public static MicroGame StopLight()
        {
            GameObject prefab = Host.Prefab("StopLight", root =>
            {
                // Each beat is preceded by three empty beats: "red" 0.4 seconds before, a "sign"
                // naming the side 0.3 seconds before, and "orange" 0.2 seconds before. This group
                // repeats three times, half a second apart.
                Rhythm(root, 2.5f, "red 0.1", "sign left 0.2", "orange 0.3", "Left 0.5", "red 0.6", "sign right 0.7", "orange 0.8", "Right 1", "red 1.1", "sign left 1.2", "orange 1.3", "Left 1.5");
                Build.Sounds(root.transform, "drive");
                GameObject signs = Build.Object("Signs", root.transform);
                // The deer starts hidden at x 5.
                GameObject deer = Build.Object("Deer", root.transform, 5);
                Build.Renderer(deer);
                deer.SetActive(false);
                GameObject bg = Build.Object("Background", root.transform);
                // The lights are stored in the order red, orange, green, all at y 3. The speed
                // lines are a child of the background pivot.
                Build.Add<MG_StopLight>(root,
                    ("_stopLights", new[] { "Red", "Orange", "Green" }.Select(x => Build.Renderer(Build.Object(x, root.transform, 0, 3)).gameObject).ToArray()),
                    ("_bgPivot", bg.transform),
                    ("_carSway", new[] { Build.Child<SwayScript>(root.transform, "Car") }),
                    ("_speedLines", Build.Renderer(Build.Object("Speed Lines", bg.transform))),
                    ("_signParent", signs),
                    ("_leftSign", Build.Renderer(Build.Object("Left Sign", signs.transform)).gameObject),
                    ("_rightSign", Build.Renderer(Build.Object("Right Sign", signs.transform)).gameObject),
                    ("_deer", deer.transform));
            });
            return RhythmGame("StopLight", prefab, "DRIVE!", 4);
        }
    
        // The log rises through the axes: chop each cut on its beat with the axe of its side, both axes on a double cut.
        public static MicroGame WoodChop()
        {
            GameObject log = Host.Prefab("Log", root =>
            {
                // The log's Rigidbody2D is kinematic, so physics forces do not move it.
                root.AddComponent<Rigidbody2D>().isKinematic = true;
                root.AddComponent<Squishy3D>();
                GameObject bottom = Build.Object("Bottom Parent", root.transform);
                // Only "Top" is parented to the log root. "Cut", "Bottom" and "Both" go under the
                // bottom parent, and the array indices 0 to 3 below follow this order.
                GameObject[] parts = new[] { "Top", "Cut", "Bottom", "Both" }.Select(x => Build.Renderer(Build.Object(x, x == "Top" ? root.transform : bottom.transform)).gameObject).ToArray();
                // Only the top and cut pieces are shown at first. The bottom and both-sides pieces
                // start hidden.
                parts[2].SetActive(false);
                parts[3].SetActive(false);
                Build.Add<MG_WoodChop_BarkBit>(root,
                    ("_bark", Build.Renderer(Build.Object("Bark", root.transform))),
                    ("_bottomParent", bottom.transform),
                    ("_top", parts[0]),
                    ("_cut", parts[1]),
                    ("_bottom", parts[2]),
                    ("_both", parts[3]),
                    ("_group", root.AddComponent<UnityEngine.Rendering.SortingGroup>()));
            });
            GameObject prefab = Host.Prefab("WoodChop", root =>
            {
                // The last beat, "Both", is the double cut that needs both axes.
                Rhythm(root, 2.5f, "Left 0.5", "Right 1", "Both 1.5");
                Build.Sounds(root.transform, "swing", "chop");
                // The axes are at x -1 and x 1, and squish through the Squishy3D added to each
                // renderer's object.
                Build.Add<MG_WoodChop>(root,
                    ("_logPrefab", log),
                    ("_logSpeed", 2f),
                    ("_logPivot", Build.Object("Log Pivot", root.transform).transform),
                    ("_sizePerEmptyBeat", 1f),
                    ("_axeLeft", Build.Renderer(Build.Object("Axe Left", root.transform, -1)).gameObject.AddComponent<Squishy3D>()),
                    ("_axeRight", Build.Renderer(Build.Object("Axe Right", root.transform, 1)).gameObject.AddComponent<Squishy3D>()));
            });
            // Uses the shared rhythm settings with the prompt "CHOP!".
            return RhythmGame("WoodChop", prefab, "CHOP!", 4);
        }
    }
}
