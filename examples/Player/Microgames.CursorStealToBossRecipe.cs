/*
 * Builds the prefab and settings for twelve more cursor microgames, in the same way as the other
 * part of this class. A Host.Prefab callback lays out objects and components, CursorObject click
 * events are wired to component methods, and Build.MicroGame sets prompt, texts, time and flags.
 * LockBits and Inspect reach nonpublic nested types through reflection and fill typed arrays with
 * instances made by Build.New. Objects that components search by physics are put on layer 8 and
 * paired with a 1 << 8 mask. Pipe, LockBits, Area and Button build the repeated pieces, and Pipe's
 * record arrays set out the pipe layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Melnero.MicroGames;
using TMPro;
using UnityEngine;

namespace GamePlayer
{
    // Cursor microgames: Steal, Virus, Memory, SimonSays, GhostCounting, Lock, Pipes, SewerPipes, Puzzle, SkeletonBoss, Inspect and BossRecipe.
    public static partial class Microgames
    {
        // Click the purse and keep the click held while the woman looks away, until the pack is out.
        public static MicroGame Steal()
        {
            GameObject prefab = Host.Prefab("Steal", root =>
            {
                GameObject woman = Build.Object("Woman", root.transform, -3, 1);
                Build.Renderer(woman);
                // The alert mark floats 2 units above the woman, and the "Looking" child shares
                // her position. Both start hidden and are switched only by the listeners below.
                GameObject alert = Build.Object("Alert", woman.transform, 0, 2);
                GameObject looking = Build.Object("Looking", woman.transform);
                alert.SetActive(false);
                looking.SetActive(false);
                GameObject purse = Build.Object("Purse", root.transform, 2, -1);
                // The purse's 2 by 1.5 collider is its click target. The cigarettes are placed one
                // unit above its centre.
                purse.AddComponent<BoxCollider2D>().size = new Vector2(2, 1.5f);
                Build.Renderer(purse);
                MG_Steal game = Build.Add<MG_Steal>(root,
                    ("_snd", Build.Sounds(root.transform, "Search")),
                    ("_searchTime", 1f),
                    ("_cigPack", Build.Renderer(Build.Object("Cigarettes", purse.transform, 0, 1))),
                    ("_hand", Build.Renderer(Build.Object("Hand", root.transform, 4, -3))),
                    ("_redColor", Color.red));
                // The game's own events drive what is shown. Anticipating shows the alert, looking
                // at the player swaps the alert for the looking state, and looking away hides it
                // again.
                Build.Get<UnityEngine.Events.UnityEvent>(game, "_onWomanAnticipate").AddPersistentListener(() => alert.SetActive(true));
                Build.Get<UnityEngine.Events.UnityEvent>(game, "_onWomanLookAt").AddPersistentListener(() => { alert.SetActive(false); looking.SetActive(true); });
                Build.Get<UnityEngine.Events.UnityEvent>(game, "_onWomanLookAway").AddPersistentListener(() => looking.SetActive(false));
                // A click-down on the purse calls OnClickPurse.
                Build.Add<CursorObject>(purse)._onClickDown.AddPersistentListener(game.OnClickPurse);
            });
            return Build.MicroGame("Steal", prefab, game =>
            {
                game.Action = "STEAL!";
                game.WinText = "GOT THEM";
                game.LoseText = "CAUGHT";
                game.Time = 6;
                game.UsesCursor = true;
            });
        }

        // Zap every virus wandering on the screen.
        public static MicroGame Virus()
        {
            GameObject prefab = Host.Prefab("Virus", root =>
            {
                // The laser starts hidden at the bottom centre, (0, -4). The game receives its
                // transform.
                GameObject laser = Build.Object("Laser", root.transform, 0, -4);
                Build.Renderer(laser);
                laser.SetActive(false);
                MG_Virus game = Build.Add<MG_Virus>(root, ("_snd", Build.Sounds(root.transform, "delete")), ("_laser", laser.transform));
                GameObject[] viruses = new GameObject[3];
                for (int i = 0; i < viruses.Length; i++)
                {
                    // The viruses are placed at x -4, 0 and 4 on row y 1, each with a 1.5 by 1.5
                    // click area.
                    GameObject virus = viruses[i] = Build.Object("Virus " + i, root.transform, i * 4 - 4, 1);
                    virus.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
                    GameObject flip = Build.Object("Flip", virus.transform);
                    // Each virus gets one sprite animation named "explode" with two frames. The
                    // animation is built as a SpriteAnimation through Build.New and is drawn on
                    // the "Flip" child.
                    AnimatedScript anim = Build.Add<AnimatedScript>(flip,
                        ("_rend", Build.Renderer(flip)),
                        ("_animations", new[] { (AnimatedScript.SpriteAnimation)Build.New(typeof(AnimatedScript.SpriteAnimation), ("name", "explode"), ("frames", new[] { Build.Sprite(), Build.Sprite() })) }));
                    // Speed, edge limits and shake are handed to the enemy. _edges is (6, 3).
                    MG_Virus_Enemy enemy = Build.Add<MG_Virus_Enemy>(virus,
                        ("_speed", 0.8f),
                        ("_edges", new Vector2(6, 3)),
                        ("_flip", flip.transform),
                        ("_anim", anim),
                        ("_shake", flip.AddComponent<ShakeScript>()));
                    CursorObject cursorObject = Build.Add<CursorObject>(virus);
                    // virus is declared inside the loop body, so each lambda keeps its own virus
                    // rather than the last one made.
                    cursorObject._onClickDown.AddPersistentListener(() => game.OnHit(virus.transform));
                    cursorObject._onClickDown.AddPersistentListener(enemy.Hit);
                    cursorObject._onClickDown.AddPersistentListener(enemy.DestroyMe);
                    // One click-down fires five listeners, registered in this order: the game's
                    // OnHit with the virus transform, enemy.Hit, enemy.DestroyMe, game.OnComplete,
                    // and finally disabling further clicks on this virus.
                    cursorObject._onClickDown.AddPersistentListener(game.OnComplete);
                    cursorObject._onClickDown.AddPersistentListener(cursorObject.SetClickableSimpleFalse);
                }
                // The array is handed to the game only after all three viruses exist.
                Build.Set(game, "_viruses", viruses);
            });
            return Build.MicroGame("Virus", prefab, game =>
            {
                game.Action = "ZAP THEM!";
                game.WinText = "CLEAN";
                game.LoseText = "INFECTED";
                game.Time = 6;
                game.UsesCursor = true;
            });
        }

        // Turn the photos two at a time and find the four pairs.
        public static MicroGame Memory()
        {
            GameObject prefab = Host.Prefab("Memory", root =>
            {
                MG_Memory game = Build.Add<MG_Memory>(root, ("_snd", Build.Sounds(root.transform, "match", "nomatch")));
                // Position i lies on a 4 by 2 grid: x = i % 4 * 3 - 4.5 gives -4.5, -1.5, 1.5 and
                // 4.5, and y is 1.5 for i < 4 and -2 otherwise. The photos themselves get no
                // coordinates here, and the positions go into a separate list.
                for (int i = 0; i < 8; i++)
                {
                    Build.Get<List<Transform>>(game, "_polaroidPositions").Add(Build.Object("Position", root.transform, i % 4 * 3 - 4.5f, i < 4 ? 1.5f : -2).transform);
                    GameObject photo = Build.Object("Polaroid", root.transform);
                    photo.AddComponent<BoxCollider2D>().size = new Vector2(2, 2.5f);
                    Build.Renderer(photo);
                    // Integer division gives i / 2 = 0, 0, 1, 1, 2, 2, 3, 3. The eight photos
                    // therefore form four pairs, and the two photos of a pair are made one after
                    // the other.
                    GameObject picture = Build.Object("Picture " + i / 2, photo.transform);
                    Build.Renderer(picture);
                    picture.SetActive(false);
                    CursorObject cursorObject = Build.Add<CursorObject>(photo);
                    Polaroid polaroid = Build.Add<Polaroid>(photo, ("Type", i / 2), ("_picture", picture), ("_cursorObject", cursorObject), ("_squish", photo.AddComponent<Squishy3D>()));
                    // The picture starts hidden, and a click-down calls TurnUp on that photo's
                    // Polaroid.
                    cursorObject._onClickDown.AddPersistentListener(polaroid.TurnUp);
                    Build.Get<List<Polaroid>>(game, "_polaroids").Add(polaroid);
                }
            });
            return Build.MicroGame("Memory", prefab, game =>
            {
                game.Action = "FIND THE PAIRS!";
                game.WinText = "GOOD MEMORY";
                game.LoseText = "FORGOT";
                game.Time = 10;
                game.UsesCursor = true;
            });
        }

        // Watch the skulls light up, then click them in the same order; a second, longer round follows.
        public static MicroGame SimonSays()
        {
            GameObject prefab = Host.Prefab("SimonSays", root =>
            {
                // The sequence can grow to 10 skulls. _initialMGTime 12 equals the Time set for
                // this game below, and each skull flash lasts 0.3.
                MG_SimonSays game = Build.Add<MG_SimonSays>(root,
                    ("_snd", Build.Sounds(root.transform, "flash")),
                    ("_maxSequenceLength", 10),
                    ("_initialMGTime", 12),
                    ("_skullWatchTime", 0.3f));
                for (int i = 0; i < 4; i++)
                {
                    // The four skulls sit at x -4.5, -1.5, 1.5 and 4.5 on y 0, and Position gives
                    // each its index 0 to 3.
                    GameObject skull = Build.Object("Skull " + i, root.transform, i * 3 - 4.5f, 0);
                    skull.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
                    Build.Renderer(skull);
                    SpriteRenderer glow = Build.Renderer(Build.Object("Glow", skull.transform));
                    // The glow starts fully transparent.
                    glow.color = Color.clear;
                    SimonSkull simonSkull = Build.Add<SimonSkull>(skull, ("Position", i), ("_mg", game), ("_glow", glow), ("_squish", skull.AddComponent<Squishy3D>()));
                    Build.Add<CursorObject>(skull)._onClickDown.AddPersistentListener(simonSkull.OnClick);
                    // The skulls are appended to _choices in Position order, so list index equals
                    // Position.
                    Build.Get<List<SimonSkull>>(game, "_choices").Add(simonSkull);
                }
            });
            return Build.MicroGame("SimonSays", prefab, game =>
            {
                game.Action = "REPEAT AFTER ME!";
                game.WinText = "PERFECT";
                game.LoseText = "WRONG";
                game.Time = 12;
                game.UsesCursor = true;
            });
        }

        // Count the ghosts that cross the screen and set the counter to their number with the + and - clickers.
        public static MicroGame GhostCounting()
        {
            GameObject prefab = Host.Prefab("GhostCounting", root =>
            {
                // Ghosts come from a prefab moving at speed 6. The radius is 6, and the spawn time
                // bounds are 0.5 and 1.2.
                MG_GhostCounting game = Build.Add<MG_GhostCounting>(root,
                    ("_ghostPrefab", Host.Prefab("Ghost", g => { Build.Renderer(g); Build.Add<MovingGhost>(g, ("_speed", 6f)); })),
                    ("_radius", 6f),
                    ("_numberText", Build.Child<TextMeshProUGUI>(root.transform, "Counter")),
                    ("_minGhostSpawnTime", 0.5f),
                    ("_maxGhostSpawnTime", 1.2f));
                // Deconstructing the tuples builds a Plus clicker at (7, -1.5) with _isPositive
                // true and a Minus clicker at (7, -3.5) with _isPositive false.
                foreach ((string name, float y, bool positive) in new[] { ("Plus", -1.5f, true), ("Minus", -3.5f, false) })
                {
                    GameObject button = Build.Object(name, root.transform, 7, y);
                    button.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
                    Build.Renderer(button);
                    Clicker clicker = Build.Add<Clicker>(button, ("_squish", button.AddComponent<Squishy3D>()), ("_mg", game), ("_isPositive", positive));
                    Build.Add<CursorObject>(button)._onClickDown.AddPersistentListener(clicker.Clicked);
                }
            });
            return Build.MicroGame("GhostCounting", prefab, game =>
            {
                game.Action = "COUNT THE GHOSTS!";
                game.WinText = "RIGHT COUNT";
                game.LoseText = "WRONG COUNT";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Click the key's bits to change their sizes until they match the lock's, then click the lock.
        public static MicroGame Lock()
        {
            GameObject prefab = Host.Prefab("Lock", root =>
            {
                GameObject padlock = Build.Object("Padlock", root.transform, 4, 0);
                padlock.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
                Build.Renderer(padlock);
                CursorObject lockObj = Build.Add<CursorObject>(padlock);
                // The Animation component is placed on root and does not play on its own.
                Animation animation = root.AddComponent<Animation>();
                animation.playAutomatically = false;
                foreach ((string clipName, string call) in new[] { ("correctopenlock", "SetGameStateWon"), ("incorrectopenlock", "SetGameStateLost") })
                {
                    // Each clip is 0.8 long and carries one event at its end. That event calls
                    // SetGameStateWon or SetGameStateLost on the scripts of root, the object that
                    // holds the Animation. The clip is registered under its own name.
                    AnimationClip clip = new AnimationClip { name = clipName, length = 0.8f };
                    clip.AddEvent(new AnimationEvent { time = 0.8f, functionName = call });
                    animation.AddClip(clip, clipName);
                }
                MG_Lock game = Build.Add<MG_Lock>(root,
                    ("_snd", Build.Sounds(root.transform, "in", "success", "fail")),
                    ("_animation", animation),
                    ("_lockObj", lockObj),
                    ("_incorrectShakes", new[] { padlock.AddComponent<ShakeScript>() }),
                    ("_correctSquish", padlock.AddComponent<Squishy3D>()));
                // Clicking the padlock calls TryLock.
                lockObj._onClickDown.AddPersistentListener(game.TryLock);
                // The key bits sit on row y -2 and can be clicked. The lock parts sit on row y 2
                // and cannot, so the lock parts only show the target sizes.
                Build.Set(game, "_fingerBits", LockBits(root.transform, game, "Key Bit", -2, true));
                Build.Set(game, "_lockParts", LockBits(root.transform, game, "Lock Part", 2, false));
            });
            return Build.MicroGame("Lock", prefab, game =>
            {
                game.Action = "PICK THE LOCK!";
                game.WinText = "OPEN";
                game.LoseText = "JAMMED";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Three bits in a row, each drawn at the end of the one before; the key's start Large, Medium, Small and change size when clicked.
        private static MG_Lock_FingerBit[] LockBits(Transform parent, MG_Lock game, string name, float y, bool clickable)
        {
            // GetNestedType returns null when no nonpublic nested type "FingerBit" exists.
            // Array.CreateInstance then throws, so that type must be present.
            Type bitType = typeof(MG_Lock_FingerBit).GetNestedType("FingerBit", BindingFlags.NonPublic);
            MG_Lock_FingerBit[] bits = new MG_Lock_FingerBit[3];
            for (int i = 0; i < bits.Length; i++)
            {
                // All three bits of a row start at the same point, (-5, y).
                GameObject bit = Build.Object(name + " " + i, parent, -5, y);
                // Each bit gets a typed array of three FingerBit entries, one per Size value from
                // 0 to 2, built through Build.New and stored with SetValue.
                Array sizes = Array.CreateInstance(bitType, 3);
                for (int s = 0; s < 3; s++)
                {
                    GameObject shape = Build.Object(((MG_Lock_FingerBit.Size)s).ToString(), bit.transform);
                    Build.Renderer(shape);
                    // A shape's end point lies further out as its size value grows: 1.2 + s * 0.4
                    // gives 1.2, 1.6 and 2.0.
                    Transform end = Build.Object("End", shape.transform, 1.2f + s * 0.4f, 0).transform;
                    sizes.SetValue(Build.New(bitType, ("size", (MG_Lock_FingerBit.Size)s), ("gameObject", shape), ("endPoint", end)), s);
                }
                // Non-clickable bits keep an empty array, so the ForEach below adds no listener
                // for them.
                CursorObject[] cursorObjs = new CursorObject[0];
                if (clickable)
                {
                    BoxCollider2D box = bit.AddComponent<BoxCollider2D>();
                    // The collider is shifted 0.4 units to the right of the bit's origin.
                    box.offset = new Vector2(0.4f, 0);
                    cursorObjs = new[] { Build.Add<CursorObject>(bit) };
                }
                bits[i] = Build.Add<MG_Lock_FingerBit>(bit,
                    ("_size", (MG_Lock_FingerBit.Size)(2 - i)),
                    ("_bits", sizes),
                    ("_lockScript", game),
                    ("_squishy", bit.AddComponent<Squishy3D>()),
                    ("_cursorObjs", cursorObjs));
                // bits[i] is read when the lambda runs. The listener targets this pass's bit as
                // long as ForEach runs the lambda before the loop advances.
                cursorObjs.ForEach(x => x._onClickDown.AddPersistentListener(bits[i].ChangeSize));
            }
            return bits;
        }

        // Click the pipes to turn them until the blood runs from the heart's pipe to the end.
        public static MicroGame Pipes()
        {
            GameObject prefab = Host.Prefab("Pipes", root =>
            {
                GameObject line = Build.Object("Line", root.transform);
                // The first layout has four straight pipes at x -4, -2, 0 and 2 with angles 90, 0,
                // 90 and 90. Each has openings toward (-2, 0) and (2, 0) before it is turned.
                foreach ((float x, float angle) in new[] { (-4f, 90f), (-2f, 0f), (0f, 90f), (2f, 90f) })
                {
                    Pipe(line.transform, x, 0, angle, true, -2, 0, 2, 0);
                }
                GameObject bend = Build.Object("Bend", root.transform);
                // These are records of seven values: x, y, angle, then two opening offsets. The
                // first record is a pipe at (-4, 0) turned 90 with openings toward (-2, 0) and (0,
                // 2). The 42 values hold six pipes.
                float[] bendPipes = { -4, 0, 90, -2, 0, 0, 2, -4, 2, 180, 0, -2, 2, 0, -2, 2, 90, -2, 0, 2, 0, 0, 2, 0, -2, 0, 0, -2, 0, 0, 270, 0, 2, 2, 0, 2, 0, 90, -2, 0, 2, 0 };
                // The step of 7 reads one record per pass. The array length must be a multiple of
                // 7, or the last pass reads past its end.
                for (int i = 0; i < bendPipes.Length; i += 7)
                {
                    Pipe(bend.transform, bendPipes[i], bendPipes[i + 1], bendPipes[i + 2], true, bendPipes[i + 3], bendPipes[i + 4], bendPipes[i + 5], bendPipes[i + 6]);
                }
                // Both layouts start hidden and are handed to the game together in _games.
                line.SetActive(false);
                bend.SetActive(false);
                GameObject heart = Build.Object("Heart", root.transform, -6, 2);
                Build.Add<MG_Pipes>(root,
                    ("_snd", Build.Sounds(root.transform, "finish", "turn")),
                    ("_games", new[] { line.transform, bend.transform }),
                    ("_startPipe", Pipe(root.transform, -6, 0, 0, false, 2, 0)),
                    ("_endPipe", Pipe(root.transform, 4, 0, 0, false, -2, 0)),
                    ("_heart", Build.Add<AnimatedScript>(heart,
                        ("_rend", Build.Renderer(heart)),
                        ("_animations", new[] { (AnimatedScript.SpriteAnimation)Build.New(typeof(AnimatedScript.SpriteAnimation), ("name", "beat"), ("frames", new[] { Build.Sprite(), Build.Sprite() })) }))),
                    ("_valve", Build.Object("Valve", root.transform, 6, 2).transform));
            });
            return Build.MicroGame("Pipes", prefab, game =>
            {
                game.Action = "CONNECT THE PIPES!";
                game.WinText = "PUMPING";
                game.LoseText = "CLOGGED";
                game.Time = 10;
                game.UsesCursor = true;
            });
        }

        // A pipe at (x, y) turned by angle, its openings pointing at the cells at the offsets (dx, dy, ...); a clickable one turns a quarter when clicked.
        private static MG_Pipes_Pipe Pipe(Transform parent, float x, float y, float angle, bool clickable, params float[] openings)
        {
            // The rotation is set before the openings are added. The direction markers are
            // children of the pipe, so they turn with it: with angle 90, the opening (2, 0) points
            // toward (0, 2).
            GameObject pipe = Build.Object(clickable ? "Pipe" : "End Pipe", parent, x, y);
            pipe.transform.localEulerAngles = new Vector3(0, 0, angle);
            Build.Renderer(pipe);
            List<Transform> directions = new List<Transform>();
            // Openings are read as dx, dy pairs, so their count must be even.
            for (int i = 0; i < openings.Length; i += 2)
            {
                directions.Add(Build.Object("Direction", pipe.transform, openings[i], openings[i + 1]).transform);
            }
            MG_Pipes_Pipe script = Build.Add<MG_Pipes_Pipe>(pipe,
                ("_directions", directions.ToArray()),
                ("_turnSpeed", 500f),
                ("_bloods", new[] { Build.Renderer(Build.Object("Blood", pipe.transform)) }),
                ("_squish", new[] { pipe.AddComponent<Squishy3D>() }),
                ("_beatStep", 15));
            if (clickable)
            {
                // Only clickable pipes get a collider, 1.8 by 1.8. That is a little under the
                // 2-unit spacing the layouts use, so neighbouring pipes' click areas do not
                // overlap.
                pipe.AddComponent<BoxCollider2D>().size = new Vector2(1.8f, 1.8f);
                Build.Add<CursorObject>(pipe)._onClickDown.AddPersistentListener(script.TurnPipe);
            }
            return script;
        }

        // The sewer's pipes: turn them to link the boiler to the drain (it drains the sewer), then leave with the return button; the layout is kept.
        public static MicroGame SewerPipes()
        {
            GameObject prefab = Host.Prefab("SewerPipes", root =>
            {
                GameObject pipes = Build.Object("Pipes", root.transform);
                // These records use the same seven-value format as Pipes: x, y, angle and two
                // opening offsets. The 42 values give six pipes.
                float[] layout = { -4, 0, 90, -2, 0, 0, -2, -4, -2, 90, 0, 2, 2, 0, -2, -2, 90, -2, 0, 2, 0, 0, -2, 180, -2, 0, 0, 2, 0, 0, 90, 0, -2, 2, 0, 2, 0, 90, -2, 0, 2, 0 };
                for (int i = 0; i < layout.Length; i += 7)
                {
                    Pipe(pipes.transform, layout[i], layout[i + 1], layout[i + 2], true, layout[i + 3], layout[i + 4], layout[i + 5], layout[i + 6]);
                }
                GameObject boiler = Build.Object("Boiler", root.transform, -6, 2);
                Build.Renderer(boiler);
                // The start and end pipes mirror those of Pipes, at (-6, 0) and (4, 0). The
                // boiler's ShakeScript is passed as _boiler, and an "undo" sound is added to the
                // set.
                Build.Add<MG_SewerPipes>(root,
                    ("_snd", Build.Sounds(root.transform, "finish", "turn", "undo")),
                    ("_pipesParent", pipes.transform),
                    ("_startPipe", Pipe(root.transform, -6, 0, 0, false, 2, 0)),
                    ("_endPipe", Pipe(root.transform, 4, 0, 0, false, -2, 0)),
                    ("_boiler", boiler.AddComponent<ShakeScript>()),
                    ("_valve", Build.Object("Valve", root.transform, 6, 2).transform));
            });
            return Build.MicroGame("SewerPipes", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "LINK THE PIPES!";
                // There is no timer, and the return button is enabled.
                game.NoTimer = true;
                game.CanExit = true;
                game.UsesCursor = true;
            });
        }

        // Drag the pieces into their spots of the picture (one of two puzzles; the second needs three of the four pieces).
        public static MicroGame Puzzle()
        {
            GameObject prefab = Host.Prefab("Puzzle", root =>
            {
                MG_Puzzle game = Build.Add<MG_Puzzle>(root, ("_snd", Build.Sounds(root.transform, "correct")));
                List<CursorObject> pieces = new List<CursorObject>();
                for (int i = 0; i < 4; i++)
                {
                    // The four draggable pieces wait at x -4.5, -1.5, 1.5 and 4.5 on row y -3.2.
                    // They are listed in _pieces in that order.
                    GameObject piece = Build.Object("Piece " + i, root.transform, i * 3 - 4.5f, -3.2f);
                    piece.AddComponent<BoxCollider2D>().size = new Vector2(1.8f, 1.8f);
                    Build.Renderer(piece);
                    pieces.Add(Build.Add<CursorObject>(piece, ("CanDragAndDrop", true)));
                    Build.Get<List<GameObject>>(game, "_pieces").Add(piece);
                }
                // These are two sets of flattened x, y spots. Puzzle 0 uses a 2 by 2 block at x ±1
                // and y 2.5 and 0.5. Puzzle 1 uses a row at y 1 from x -3 to 3.
                float[][] spots = { new float[] { -1, 2.5f, 1, 2.5f, -1, 0.5f, 1, 0.5f }, new float[] { -3, 1, -1, 1, 1, 1, 3, 1 } };
                for (int p = 0; p < spots.Length; p++)
                {
                    GameObject puzzle = Build.Object("Puzzle " + p, root.transform);
                    for (int i = 0; i < 4; i++)
                    {
                        GameObject spot = Build.Object("Spot " + i, puzzle.transform, spots[p][i * 2], spots[p][i * 2 + 1]);
                        // Spot i of either puzzle refers to piece i, so the same four pieces serve
                        // both puzzles.
                        Build.Add<PuzzlePiece>(spot, ("_piece", pieces[i]));
                        // p == 0 || i < 3 keeps every spot of puzzle 0 and hides only spot 3 of
                        // puzzle 1.
                        spot.SetActive(p == 0 || i < 3);
                    }
                    // Both puzzles start hidden and are appended to _puzzles in order.
                    puzzle.SetActive(false);
                    Build.Get<List<GameObject>>(game, "_puzzles").Add(puzzle);
                }
            });
            return Build.MicroGame("Puzzle", prefab, game =>
            {
                game.Action = "SOLVE THE PUZZLE!";
                game.WinText = "COMPLETE";
                game.LoseText = "IN PIECES";
                game.Time = 10;
                game.UsesCursor = true;
            });
        }

        // Boss: pull the bones by the cursor into their places of the skeleton without bumping them into the walls.
        public static MicroGame SkeletonBoss()
        {
            GameObject prefab = Host.Prefab("SkeletonBoss", root =>
            {
                Build.Sounds(root.transform, "pickup", "release", "hit", "place");
                GameObject edge = Build.Object("Edge", root.transform);
                // The four walls box the play area. The side walls are 1 by 10 at x ±8, and the
                // top and bottom walls are 17 by 1 at y ±4.6.
                foreach ((float x, float y, float w, float h) in new[] { (-8f, 0f, 1f, 10f), (8f, 0f, 1f, 10f), (0f, 4.6f, 17f, 1f), (0f, -4.6f, 17f, 1f) })
                {
                    Build.Object("Wall", edge.transform, x, y).AddComponent<BoxCollider2D>().size = new Vector2(w, h);
                }
                string[] bones = { "Skull", "Ribs", "Pelvis" };
                SpriteRenderer[] places = new SpriteRenderer[bones.Length];
                for (int i = 0; i < bones.Length; i++)
                {
                    // The places sit at x 4, stepping down 2.2 units from y 2.5: 2.5, 0.3 and
                    // -1.9. Their trigger colliders detect a bone entering.
                    GameObject place = Build.Object(bones[i], root.transform, 4, 2.5f - i * 2.2f);
                    place.AddComponent<BoxCollider2D>().isTrigger = true;
                    place.AddComponent<Squishy3D>();
                    places[i] = Build.Renderer(place);
                    // The renderer of each place is turned off, and the array of these renderers
                    // becomes the game's _completeSprites.
                    places[i].enabled = false;

                    // Bone i shares its name with place i and starts at x -5, -3 or -1 on row y
                    // -2.
                    GameObject bone = Build.Object(bones[i], root.transform, -5 + i * 2, -2);
                    bone.AddComponent<BoxCollider2D>();
                    Build.Renderer(bone);
                    Rigidbody2D rb = bone.AddComponent<Rigidbody2D>();
                    // With no gravity and a drag of 6, a bone drifts only when something pushes it
                    // and slows quickly. The piece is given a force of 30 for the drag.
                    rb.gravityScale = 0;
                    rb.drag = 6;
                    rb.angularDrag = 6;
                    // The bone is draggable, with the drag override set. Its click-down and
                    // click-up start and end the drag in the piece.
                    CursorObject cursorObject = Build.Add<CursorObject>(bone, ("CanDragAndDrop", true), ("_overrideDragBehaviour", true));
                    MG_SkeletonBoss_Piece piece = Build.Add<MG_SkeletonBoss_Piece>(bone, ("_force", 30f), ("_cursorObj", cursorObject), ("_rb", rb), ("_shake", bone.AddComponent<ShakeScript>()));
                    cursorObject._onClickDown.AddPersistentListener(piece.OnDragStart);
                    cursorObject._onClickUp.AddPersistentListener(piece.OnDragEnd);
                }
                GameObject widget = Build.Object("Widget", root.transform);
                // The edge renderer sits on the wall parent, and its hit colour is red.
                Build.Add<MG_SkeletonBoss>(root,
                    ("_widget", widget.transform),
                    ("_widgetRend", Build.Renderer(Build.Object("Widget Sprite", widget.transform))),
                    ("_widgetLine", widget.AddComponent<LineRenderer>()),
                    ("_edgeRend", Build.Renderer(edge)),
                    ("_edgeHitColor", Color.red),
                    ("_completeSprites", places));
            });
            return Build.MicroGame("SkeletonBoss", prefab, game =>
            {
                game.Action = "BUILD THE SKELETON!";
                game.WinText = "IT LIVES";
                game.LoseText = "BROKEN BONES";
                game.Time = 20;
                game.UsesCursor = true;
                // Health is used and the game is marked as a boss, with 20 for Time.
                game.UsesHealth = true;
                game.IsBoss = true;
            });
        }

        // Hold the click and turn the model with the mouse (or the Move axes) until the clue's sparkle faces the magnifier.
        // The clue is the one named by MicrogameController.MicroGameMessage: the vase's top with no message (the tester), the ring on the hand with "ring".
        public static MicroGame Inspect()
        {
            GameObject prefab = Host.Prefab("Inspect", root =>
            {
                Transform pivot = Build.Object("Model Pivot", root.transform).transform;
                // GetNestedType returns null when no nonpublic nested type "InspectClue" exists,
                // and Array.CreateInstance then throws. The array holds two clues, filled at the
                // indices given in the tuples.
                Type clueType = typeof(MG_Inspect).GetNestedType("InspectClue", BindingFlags.NonPublic);
                Array clues = Array.CreateInstance(clueType, 2);
                foreach ((int i, string message, string name, Vector3 spot) in new[] { (0, "", "Vase", Vector3.up), (1, "ring", "Hand", Vector3.right) })
                {
                    GameObject model = Build.Object(name, pivot);
                    // The models go on layer 8, the layer that the mask 1 << 8 passed to
                    // MG_Inspect selects. They carry a 3D SphereCollider of radius 1.5.
                    model.layer = 8;
                    model.AddComponent<SphereCollider>().radius = 1.5f;
                    model.AddComponent<MeshRenderer>();
                    // The sparkle pivot sits 1.55 along the clue's direction, just outside the
                    // radius 1.5 sphere. That puts it at (0, 1.55) on the vase and (1.55, 0) on
                    // the hand.
                    Transform sparklePivot = Build.Object("Sparkle Pivot", model.transform, spot.x * 1.55f, spot.y * 1.55f).transform;
                    // Both models start hidden.
                    model.SetActive(false);
                    clues.SetValue(Build.New(clueType, ("message", message), ("model", model), ("sparklePivot", sparklePivot)), i);
                }
                GameObject sparkle = Build.Object("Sparkle", root.transform);
                // The magnifier sits under a pivot placed at z -5.
                Transform cam = Build.Object("Magnifier", Build.Object("Magnifier Pivot", root.transform, 0, 0, -5).transform).transform;
                Build.Sounds(root.transform, "zoom", "rightangle");
                // _maxDistance 1.5 matches the model collider's radius, and _accuracy is 0.85.
                Build.Add<MG_Inspect>(root,
                    ("_inspectClues", clues),
                    ("_modelPivot", pivot),
                    ("_rotateSpeed", 10f),
                    ("_sparkle", sparkle.transform),
                    ("_microgameLayer", (LayerMask)(1 << 8)),
                    ("_cam", cam),
                    ("_magnifyRend", cam.gameObject.AddComponent<MeshRenderer>()),
                    ("_maxDistance", 1.5f),
                    ("_accuracy", 0.85f),
                    ("_sparkleSway", sparkle.AddComponent<SwayScript>()),
                    ("_sparkleRend", Build.Renderer(sparkle)),
                    ("_sparkleSquish", sparkle.AddComponent<Squishy3D>()),
                    ("_soundCutoff", 0.01f));
            });
            return Build.MicroGame("Inspect", prefab, game =>
            {
                game.gameScreenIndex = 3;
                game.Action = "FIND THE CLUE!";
                game.LoseText = "NOTHING FOUND";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Boss: cook the soup of the recipe shown: water and stove on, each ingredient whole or chopped on the board, salt and pepper, then stir.
        public static MicroGame BossRecipe()
        {
            GameObject prefab = Host.Prefab("BossRecipe", root =>
            {
                GameObject recipe = Build.Object("Recipe", root.transform, -6, 3.5f);
                // The recipe is a container with a VerticalLayoutGroup and becomes the game's
                // _instructionContainer. Instruction text objects come from a prefab carrying a
                // TextMeshPro.
                recipe.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
                // The pot, board and counter are areas on layer 8 with box colliders of 2.5 by 2,
                // 3 by 2 and 4 by 3.
                GameObject pot = Area(root.transform, "Pot", 3, -1, 2.5f, 2);
                GameObject water = Build.Object("Water", pot.transform);
                water.SetActive(false);
                // The soup content pivot sits 1.5 below the pot's origin, and the hidden stream
                // sits 2 above it.
                Transform soup = Build.Object("Soup", pot.transform, 0, -1.5f).transform;
                GameObject stream = Build.Object("Stream", pot.transform, 0, 2);
                stream.SetActive(false);
                GameObject board = Area(root.transform, "Board", -2, -2.5f, 3, 2);
                GameObject counter = Area(root.transform, "Counter", -5.5f, 0, 4, 3);
                Transform knife = Build.Object("Knife Pivot", root.transform, 0.5f, -2.5f).transform;
                Transform dial = Build.Object("Dial", root.transform, 5.5f, -3).transform;
                string[] names = { "Carrot", "Potato", "Onion", "Mushroom" };
                MG_BossRecipe_Ingredient[] ingredients = new MG_BossRecipe_Ingredient[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    // The four ingredients sit on a 2 by 2 grid of offsets under the counter: x is
                    // -1 or 1 as i % 2 is 0 or 1, and y is 0.7 for i < 2 and -0.7 otherwise.
                    GameObject ingredient = Build.Object(names[i], counter.transform, i % 2 * 2 - 1, i < 2 ? 0.7f : -0.7f);
                    ingredient.AddComponent<BoxCollider2D>();
                    GameObject whole = Build.Object("Whole", ingredient.transform);
                    GameObject chopped = Build.Object("Chopped", ingredient.transform);
                    Build.Renderer(whole);
                    Build.Renderer(chopped);
                    chopped.SetActive(false);
                    // GetComponent<Collider2D>() finds the BoxCollider2D that Area added, so each
                    // ingredient knows the board, pot and counter colliders. The 1 << 8 mask
                    // selects their layer 8.
                    ingredients[i] = Build.Add<MG_BossRecipe_Ingredient>(ingredient,
                        ("_squish", ingredient.AddComponent<Squishy3D>()),
                        ("_normal", whole),
                        ("_chop", chopped),
                        ("_chopBoard", board.GetComponent<Collider2D>()),
                        ("_soup", pot.GetComponent<Collider2D>()),
                        ("_safeArea", counter.GetComponent<Collider2D>()),
                        ("_microGameLayer", (LayerMask)(1 << 8)));
                    CursorObject cursorObject = Build.Add<CursorObject>(ingredient, ("CanDragAndDrop", true));
                    // Each drag runs from click-down, which calls OnDragStart, to click-up, which
                    // calls OnDragEnd.
                    cursorObject._onClickDown.AddPersistentListener(ingredients[i].OnDragStart);
                    cursorObject._onClickUp.AddPersistentListener(ingredients[i].OnDragEnd);
                }
                Transform knifeDown = Build.Object("Knife Down", root.transform).transform;
                // These targets fix the end angles: -45 for the knife and -90 for the stove dial.
                knifeDown.localEulerAngles = new Vector3(0, 0, -45);
                Transform dialOn = Build.Object("Dial On", root.transform).transform;
                dialOn.localEulerAngles = new Vector3(0, 0, -90);
                // The two smoke objects sit 0.5 to either side above the pot and start hidden.
                GameObject[] smoke = { Build.Object("Smoke", pot.transform, -0.5f, 1.5f), Build.Object("Smoke", pot.transform, 0.5f, 1.5f) };
                smoke.ForEach(x => x.SetActive(false));
                MG_BossRecipe game = Build.Add<MG_BossRecipe>(root,
                    ("_fillSpeed", 3f),
                    ("_knifePivot", knife),
                    ("_knifeTarget", knifeDown),
                    ("_chopPosition", board.transform),
                    ("_soupContentPivot", soup),
                    ("_water", water),
                    ("_stream", stream),
                    ("_smokeParts", smoke),
                    ("_dial", dial),
                    ("_dialTarget", dialOn),
                    ("_ingredients", ingredients),
                    ("_instructionPrefab", Host.Prefab("Instruction", p => p.AddComponent<TextMeshPro>())),
                    ("_instructionContainer", recipe.transform));
                Button(root.transform, "Faucet", 3, 3).AddPersistentListener(game.ToggleFaucet);
                // The stove button is a child of the dial and the knife button a child of the
                // knife pivot, so each moves and turns with its part.
                Button(dial, "Stove", 0, 0).AddPersistentListener(game.EnableStove);
                Button(knife, "Knife", 0, 0).AddPersistentListener(game.Chop);
                Button(root.transform, "Salt", -1, 3.5f).AddPersistentListener(game.AddSalt);
                Button(root.transform, "Pepper", 0.5f, 3.5f).AddPersistentListener(game.AddPepper);
                Button(root.transform, "Spoon", 5.5f, 1).AddPersistentListener(game.StirSoup);
            });
            return Build.MicroGame("BossRecipe", prefab, game =>
            {
                // Water, stove, chopping, salt, pepper and stirring are each one click that calls
                // the matching game method, with 30 for Time and the boss flag set.
                game.gameScreenIndex = 4;
                game.Action = "FOLLOW THE RECIPE!";
                game.WinText = "DELICIOUS";
                game.LoseText = "DISGUSTING";
                game.Time = 30;
                game.UsesCursor = true;
                game.IsBoss = true;
            });
        }

        // A place where things are dropped: a collider on the microgame layer.
        private static GameObject Area(Transform parent, string name, float x, float y, float width, float height)
        {
            // The area goes on layer 8, the layer the ingredients' 1 << 8 mask selects. The
            // collider takes the given size and is not a trigger.
            GameObject area = Build.Object(name, parent, x, y);
            area.layer = 8;
            area.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
            Build.Renderer(area);
            return area;
        }

        // A clickable object; its click-down event is returned.
        private static UnityEngine.Events.UnityEvent Button(Transform parent, string name, float x, float y)
        {
            GameObject button = Build.Object(name, parent, x, y);
            button.AddComponent<BoxCollider2D>();
            Build.Renderer(button);
            // The click-down event is returned rather than the object, so callers can chain
            // AddPersistentListener directly.
            return Build.Add<CursorObject>(button)._onClickDown;
        }
    }
}
