/*
 * Builds the prefab and settings for a set of cursor microgames. Each public method passes a setup
 * callback to Host.Prefab, and that callback lays out child objects, renderers, colliders and the
 * game's own components. Build.MicroGame then wraps the prefab with its prompt, result texts, time
 * and cursor flag. Clickable objects get a CursorObject whose click-down or click-up events are
 * wired with persistent listeners to methods of those components, so play happens in the
 * components and this code only places objects and connects events. Fader, Option and Paintable
 * build the parts repeated by HeartMonitor and Painting and the drawable surfaces of Chalk,
 * Footsteps and Painting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melnero.MicroGames;
using TMPro;
using UnityEngine;

namespace GamePlayer
{
    // Cursor microgames (the cursor moves with the mouse axes and clicks with "Mouse Click"): Burger to Painting.
    public static partial class Microgames
    {
        // Click the ingredient buttons in the order shown on the clipboard, bottom bun first.
        public static MicroGame Burger()
        {
            // The enum's names drive both the sprite list and the button loop, so sprite i, button
            // i and piece type i line up by index. _specificIngredientOffset is a fixed list of
            // five values and is not derived from this array.
            string[] pieces = Enum.GetNames(typeof(MG_Burger.BurgerPiece));
            GameObject prefab = Host.Prefab("Burger", root =>
            {
                // The clipboard and its "Clipboard Dest" target share x -5, so going from one to
                // the other is a straight vertical move of 8 units, from y -8 up to y 0.
                GameObject clipboard = Build.Object("Clipboard", root.transform, -5, -8);
                TransformLerper lerper = Build.Lerper(clipboard, 8, 8, ("dest", Build.Object("Clipboard Dest", root.transform, -5, 0).transform));
                Sprite[] sprites = new Sprite[pieces.Length];
                for (int i = 0; i < pieces.Length; i++)
                {
                    // Each sprite is named after its enum name, so sprite 0 carries the first name
                    // that Enum.GetNames returns.
                    sprites[i] = Build.Sprite();
                    sprites[i].name = pieces[i];
                }
                // The preview location is a child of the clipboard, so anything placed there moves
                // along with the clipboard. The plate sits on the root at (3, -1).
                MG_Burger game = Build.Add<MG_Burger>(root,
                    ("_minBurgerSize", 1),
                    ("_maxBurgerSize", 3),
                    ("_burgerPieceSprite", new List<Sprite>(sprites)),
                    ("_specificIngredientOffset", new List<float> { 0.4f, 0.4f, 0.3f, 0.4f, 0.3f }),
                    ("_previewLocation", Build.Object("Preview", clipboard.transform, 0, -1.5f).transform),
                    ("_previewSpriteGO", Host.Prefab("Preview Piece", p => Build.Renderer(p))),
                    ("_ingredientOffset", 0.4f),
                    ("_burgerLocation", Build.Object("Plate", root.transform, 3, -1).transform),
                    ("_burgerSpriteGO", Host.Prefab("Burger Piece", p => { Build.Renderer(p); p.AddComponent<Squishy3D>(); })),
                    ("_clipboardLerper", lerper));
                // Buttons are spaced 1.5 units apart from x 0.5 on the row y -3.5. Piece 0 sits at
                // 0.5, piece 1 at 2 and piece 2 at 3.5.
                for (int i = 0; i < pieces.Length; i++)
                {
                    GameObject button = Build.Object(pieces[i], root.transform, 0.5f + i * 1.5f, -3.5f);
                    button.AddComponent<BoxCollider2D>();
                    Build.Renderer(button);
                    // Casting the loop index to BurgerPiece matches button i to the name pieces[i]
                    // only while the enum's values run consecutively from zero, because
                    // Enum.GetNames lists names in value order.
                    MG_Burger_Piece piece = Build.Add<MG_Burger_Piece>(button, ("_pieceType", (MG_Burger.BurgerPiece)i), ("_mg", game));
                    // A click-down on a button calls AddPieceToBurger on that same button's piece.
                    // That piece already holds its type and the game it reports to.
                    Build.Add<CursorObject>(button)._onClickDown.AddPersistentListener(piece.AddPieceToBurger);
                }
            });
            return Build.MicroGame("Burger", prefab, game =>
            {
                game.Action = "MAKE THE BURGER!";
                game.WinText = "ORDER UP!";
                game.LoseText = "WRONG ORDER";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Hold the click and trace the body outline with the chalk; the parts of the collected cruise clues show on it.
        public static MicroGame Chalk()
        {
            GameObject prefab = Host.Prefab("Chalk", root =>
            {
                GameObject board = Build.Object("Floor", root.transform, -4, -2.5f);
                // 160 by 100 pixels at 20 pixels per unit gives an 8 by 5 unit surface. With its
                // corner at (-4, -2.5) it spans -4..4 and -2.5..2.5, centred on the root. It
                // starts fully transparent.
                board.AddComponent<SpriteRenderer>().sprite = Paintable(160, 100, 20, Color.clear);
                // These are flattened x, y pairs for five corners of a 3 by 2 rectangle centred on
                // the outline. The last pair repeats the first, which closes the shape.
                float[] outline = { -1.5f, -1, 1.5f, -1, 1.5f, 1, -1.5f, 1, -1.5f, -1 };
                List<Transform> points = new List<Transform>();
                GameObject body = Build.Object("Outline", root.transform);
                // The test i + 2 < outline.Length stops at i = 6, so the four pairs starting at 0,
                // 2, 4 and 6 each open one edge toward the next pair. That gives four edges times
                // six points, 24 in all.
                for (int i = 0; i + 2 < outline.Length; i += 2)
                {
                    for (int k = 0; k < 6; k++)
                    {
                        // k / 6 runs from 0 to 5/6, so each edge contributes its start point but
                        // never its end point, which the next edge adds as its own start. On the
                        // first edge, k = 1 gives x = -1.5 + 3/6 = -1 at y -1. Points fall 0.5
                        // apart on the long edges and about 0.33 apart on the short ones.
                        points.Add(Build.Object("Point", body.transform,
                            Mathf.Lerp(outline[i], outline[i + 2], k / 6f), Mathf.Lerp(outline[i + 1], outline[i + 3], k / 6f)).transform);
                    }
                }
                // A part of the body for each cruise clue (named after it), shown once that clue is collected.
                GameObject[] parts = CruiseClues().Select((clue, i) => Build.Object(clue.clueName, body.transform, 2 - 2 * i, 0)).ToArray();
                // Part i sits on the outline's centre line at x = 2 - 2i, so the first three parts
                // land at 2, 0 and -2. Each part gets a renderer so it can be shown.
                Array.ForEach(parts, part => Build.Renderer(part));
                Build.Sounds(root.transform, "chalk");
                // MG_Chalk receives the 24 outline points and a DrawableSprite on the transparent
                // floor. _minDistance 0.6 is larger than the 0.5 and 0.33 spacing between
                // neighbouring points.
                Build.Add<MG_Chalk>(root,
                    ("_points", points.ToArray()),
                    ("_draw", Build.Add<DrawableSprite>(board)),
                    ("_minDistance", 0.6f),
                    ("_maxWrongPlacements", 10),
                    ("_percentageToClear", 90f),
                    ("_bodyParts", parts));
            });
            return Build.MicroGame("Chalk", prefab, game =>
            {
                game.gameScreenIndex = 3;
                game.Action = "TRACE THE BODY!";
                game.WinText = "CASE OPEN";
                game.LoseText = "SMUDGED";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Drag the mummy into the coffin with its own picture.
        public static MicroGame Coffin()
        {
            GameObject prefab = Host.Prefab("Coffin", root =>
            {
                // Four coffin prefabs and four mummy prefabs are built, paired by index.
                // _coffinPositions, set below, holds three places.
                GameObject[] coffins = new GameObject[4];
                GameObject[] mummies = new GameObject[4];
                for (int i = 0; i < coffins.Length; i++)
                {
                    // index is a fresh copy on every pass. Each prefab's callback therefore keeps
                    // its own number even if Host.Prefab runs the callback after the loop has
                    // moved on.
                    int index = i;
                    coffins[i] = Host.Prefab("Coffin " + i, c =>
                    {
                        // Coffins go on layer 8, the same layer the mummy's mask 1 << 8 (value
                        // 256) selects below.
                        c.layer = 8;
                        c.AddComponent<BoxCollider2D>().size = new Vector2(2, 3);
                        Build.Renderer(c);
                        c.AddComponent<Squishy3D>();
                        // The mummy drawn inside the coffin starts hidden and is handed to the
                        // coffin as _mummy.
                        GameObject inside = Build.Object("Mummy Inside", c.transform);
                        Build.Renderer(inside);
                        inside.SetActive(false);
                        Build.Add<MG_Coffin_Coffin>(c, ("Index", index), ("_mummy", inside), ("_shake", c.AddComponent<ShakeScript>()));
                    });
                    mummies[i] = Host.Prefab("Mummy " + i, m =>
                    {
                        m.AddComponent<BoxCollider2D>();
                        Build.Renderer(m);
                        MG_Coffin_Mummy mummy = Build.Add<MG_Coffin_Mummy>(m, ("Index", index), ("_microgameLayer", (LayerMask)(1 << 8)), ("_shake", m.AddComponent<ShakeScript>()));
                        // The mummy is draggable, and releasing the click calls OnDrop, so a drop
                        // is judged when the button comes up.
                        Build.Add<CursorObject>(m, ("CanDragAndDrop", true))._onClickUp.AddPersistentListener(mummy.OnDrop);
                    });
                }
                // The coffin places are at x -5, 0 and 5 on the row y 1.5. The mummy waits below
                // them at (0, -3).
                Build.Add<MG_Coffin>(root,
                    ("_snd", Build.Sounds(root.transform, "pickup", "putdown")),
                    ("_coffins", coffins),
                    ("_mummies", mummies),
                    ("_coffinPositions", new[] { -5f, 0f, 5f }.Select(x => Build.Object("Coffin Position", root.transform, x, 1.5f).transform).ToArray()),
                    ("_mummyPosition", Build.Object("Mummy Position", root.transform, 0, -3).transform));
            });
            return Build.MicroGame("Coffin", prefab, game =>
            {
                game.Action = "BURY IT!";
                game.WinText = "REST IN PEACE";
                game.LoseText = "WRONG COFFIN";
                game.Time = 6;
                game.UsesCursor = true;
            });
        }

        // Click every difference between the two pictures.
        public static MicroGame Differences()
        {
            GameObject prefab = Host.Prefab("Differences", root =>
            {
                Build.Renderer(Build.Object("Left Picture", root.transform, -4, 0));
                Build.Renderer(Build.Object("Right Picture", root.transform, 4, 0));
                MG_Differences game = Build.Add<MG_Differences>(root,
                    ("_snd", Build.Sounds(root.transform, "found")),
                    ("_minDifferences", 2),
                    ("_maxDifferences", 3));
                // These are flattened x, y pairs for five spots. All of them fall between x 2.5
                // and 5.5, over the right picture centred at x 4. Relative to that picture they
                // sit at (-1.5, 2), (1.5, 2), (-1.5, -1), (1.5, -1) and (0, -3).
                float[] spots = { 2.5f, 2, 5.5f, 2, 2.5f, -1, 5.5f, -1, 4, -3 };
                for (int i = 0; i < spots.Length; i += 2)
                {
                    GameObject spot = Build.Object("Difference", root.transform, spots[i], spots[i + 1]);
                    // The collider lives on a separate "Hit" child rather than on the spot or its
                    // sprite. The piece receives that child as _cursorObject, and the click is
                    // also caught there.
                    GameObject hit = Build.Object("Hit", spot.transform);
                    hit.AddComponent<BoxCollider2D>();
                    DifferencePiece piece = Build.Add<DifferencePiece>(spot,
                        ("_mg", game),
                        ("_sprite", Build.Renderer(Build.Object("Sprite", spot.transform))),
                        ("_squish", spot.AddComponent<Squishy3D>()),
                        ("_cursorObject", hit),
                        ("_scaleSpeed", 5f));
                    Build.Add<CursorObject>(hit)._onClickDown.AddPersistentListener(piece.DifferenceFound);
                    // Build.Get returns the list held in the game's _differences field. All five
                    // spots are appended to it in creation order, while the game is configured
                    // with 2 to 3 differences.
                    Build.Get<List<DifferencePiece>>(game, "_differences").Add(piece);
                }
            });
            return Build.MicroGame("Differences", prefab, game =>
            {
                game.Action = "SPOT THE DIFFERENCES!";
                game.WinText = "SHARP EYES";
                game.LoseText = "MISSED ONE";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Drag two number blocks into the boxes so that the sum (or difference) is the number shown.
        public static MicroGame Equation()
        {
            GameObject prefab = Host.Prefab("Equation", root =>
            {
                MG_Equation game = Build.Add<MG_Equation>(root,
                    ("_signText", Build.Child<TextMeshProUGUI>(root.transform, "Sign Text")),
                    ("_targetNumberText", Build.Child<TextMeshProUGUI>(root.transform, "Target Number")));
                for (int i = 0; i < 2; i++)
                {
                    // Box 0 sits at x -2 and box 1 at x 2, both at y 1. _position passes that same
                    // 0 or 1 to the NumberBox.
                    GameObject box = Build.Object("Box " + i, root.transform, i == 0 ? -2 : 2, 1);
                    BoxCollider2D boxCollider = box.AddComponent<BoxCollider2D>();
                    // As a trigger, the box lets a block pass into it and reports the overlap
                    // instead of pushing the block away.
                    boxCollider.isTrigger = true;
                    boxCollider.size = new Vector2(1.2f, 1.2f);
                    Build.Renderer(box);
                    Build.Add<NumberBox>(box, ("_mg", game), ("_position", i), ("_squish", box.AddComponent<Squishy3D>()));
                }
                for (int n = 0; n < 10; n++)
                {
                    // The ten blocks run from x -4.5 to 4.5, one unit apart on y -3. Block n shows
                    // digit n, and its 0.8-wide collider leaves a 0.2 gap to each neighbour.
                    GameObject block = Build.Object("NumberBlock " + n, root.transform, n - 4.5f, -3);
                    block.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
                    // In 2D physics a trigger reports contacts only when one of the two colliders
                    // has a Rigidbody2D. A kinematic body lets block and box contacts register
                    // without gravity or collisions moving the block.
                    block.AddComponent<Rigidbody2D>().isKinematic = true;
                    // The block's sprite is named with its digit, so block 7's sprite is called
                    // "7".
                    Build.Renderer(block).sprite.name = n.ToString();
                    NumberBlock number = Build.Add<NumberBlock>(block, ("_squish", block.AddComponent<Squishy3D>()));
                    CursorObject cursorObject = Build.Add<CursorObject>(block, ("CanDragAndDrop", true));
                    // Pressing on a block calls MoveWithMouse, and releasing it calls Dropped, so
                    // one drag runs from click-down to click-up.
                    cursorObject._onClickDown.AddPersistentListener(number.MoveWithMouse);
                    cursorObject._onClickUp.AddPersistentListener(number.Dropped);
                    Build.Get<List<GameObject>>(game, "_blocks").Add(block);
                }
            });
            return Build.MicroGame("Equation", prefab, game =>
            {
                game.Action = "SOLVE IT!";
                game.WinText = "CORRECT";
                game.LoseText = "WRONG";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Drag the wiper over the muddy footprints until the floor is clean.
        public static MicroGame Footsteps()
        {
            GameObject prefab = Host.Prefab("Footsteps", root =>
            {
                GameObject floor = Build.Object("Footprints", root.transform, -2, -1);
                // 200 by 100 pixels at 50 pixels per unit gives a 4 by 2 unit surface. With its
                // corner at (-2, -1) it spans -2..2 and -1..1, centred on the root, and it starts
                // filled with a brown mud colour.
                floor.AddComponent<SpriteRenderer>().sprite = Paintable(200, 100, 50, new Color(0.4f, 0.3f, 0.2f));
                GameObject wiper = Build.Object("Wiper", root.transform, 4, -3);
                wiper.AddComponent<BoxCollider2D>();
                Build.Renderer(wiper);
                Build.Sounds(root.transform, "wipe loop");
                Build.Add<MG_Footsteps>(root,
                    ("_draw", Build.Add<DrawableSprite>(floor)),
                    ("_wiper", Build.Add<CursorObject>(wiper, ("CanDragAndDrop", true))),
                    ("_cursorPoint", Build.Object("Wipe Point", wiper.transform).transform),
                    ("_percentageToClear", 70f),
                    ("_pitchScale", 5f),
                    ("_pitchMin", 0.8f),
                    ("_pitchMax", 1.5f));
            });
            return Build.MicroGame("Footsteps", prefab, game =>
            {
                game.Action = "CLEAN UP!";
                game.WinText = "SPOTLESS";
                game.LoseText = "STILL MUDDY";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Take the note from each tree trunk that comes into the clearing.
        public static MicroGame ForestPapers()
        {
            GameObject prefab = Host.Prefab("ForestPapers", root =>
            {
                // The trunk is a separate prefab passed to the game as _trunkPrefab. Its trunk
                // sprite and note both hang under one pivot, so moving or scaling the pivot
                // carries the note with it.
                GameObject trunk = Host.Prefab("Trunk", t =>
                {
                    GameObject pivot = Build.Object("Trunk Pivot", t.transform);
                    GameObject note = Build.Object("Note", pivot.transform, 0, 0.5f);
                    note.AddComponent<BoxCollider2D>();
                    MG_ForestPapers_Trunk script = Build.Add<MG_ForestPapers_Trunk>(t,
                        ("_trunkSprite", Build.Renderer(pivot)),
                        ("_noteSprite", Build.Renderer(note)),
                        ("_moveSpeed", 5f),
                        ("_spawnEdgeX", 5f),
                        ("_spawnEdgeY", new Vector2(-2, 2)),
                        ("_trunkPivot", pivot.transform),
                        ("_scaleSpeed", 5f),
                        ("_adjustedScale", 0.8f),
                        ("_notePivot", note.transform),
                        ("_noteDesignSprite", Build.Renderer(Build.Object("Note Design", note.transform))));
                    CursorObject cursorObject = Build.Add<CursorObject>(note);
                    // Both listeners run on the same click-down. Completed reports the note, and
                    // SetClickableSimpleFalse then turns off clicking on that note.
                    cursorObject._onClickDown.AddPersistentListener(script.Completed);
                    cursorObject._onClickDown.AddPersistentListener(cursorObject.SetClickableSimpleFalse);
                });
                // The two spawn edges sit at x -10 and 10 on y 0. Three trunks must be cleared,
                // and three note design sprites are offered.
                Build.Add<MG_ForestPapers>(root,
                    ("_treeSpawnPositions", new List<Transform>
                    {
                        Build.Object("Left Edge", root.transform, -10, 0).transform,
                        Build.Object("Right Edge", root.transform, 10, 0).transform,
                    }),
                    ("_snd", Build.Sounds(root.transform, "tree", "page")),
                    ("_trunksToClear", 3),
                    ("_trunkPrefab", trunk),
                    ("_noteDesigns", new List<Sprite> { Build.Sprite(), Build.Sprite(), Build.Sprite() }));
            });
            return Build.MicroGame("ForestPapers", prefab, game =>
            {
                game.Action = "GET THE PAGES!";
                game.WinText = "ALL PAGES";
                game.LoseText = "IT FOUND YOU";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        // Drag the frequency and amplitude faders until the heartbeat matches the target line.
        public static MicroGame HeartMonitor()
        {
            GameObject prefab = Host.Prefab("HeartMonitor", root =>
            {
                // The frequency fader sits at x 4 and the amplitude fader at x 6.5. Both dial
                // panels are shared by MG_Heart_Monitor, MG_Heart and the meters below.
                MG_Heart_DialPanel frequency = Fader(root.transform, "Frequency", 4);
                MG_Heart_DialPanel amplitude = Fader(root.transform, "Amplitude", 6.5f);
                GameObject screen = Build.Object("Screen", root.transform, -2, 0);
                Transform amplitudePivot = Build.Object("Amplitude Pivot", screen.transform).transform;
                // The frequency pivot is a child of the amplitude pivot, and the path points are
                // children of the frequency pivot. Any transform set on the amplitude pivot
                // therefore also applies to the frequency pivot and to every path point.
                Transform frequencyPivot = Build.Object("Frequency Pivot", amplitudePivot).transform;
                // These are flattened x, y pairs for six points: flat from x -3 to -1, a peak at
                // (-0.5, 1.5), a dip at (0, -1), then flat again to x 3.
                float[] beat = { -3, 0, -1, 0, -0.5f, 1.5f, 0, -1, 0.5f, 0, 3, 0 };
                // Twelve values hold six x, y pairs, so the path has 12 / 2 = 6 points.
                Transform[] path = new Transform[beat.Length / 2];
                for (int i = 0; i < path.Length; i++)
                {
                    path[i] = Build.Object("Path", frequencyPivot, beat[i * 2], beat[i * 2 + 1]).transform;
                }
                Build.Add<MG_Heart_Monitor>(root,
                    ("_accuracyFreq", 0.1f),
                    ("_accuracyAmpl", 0.1f),
                    ("_speedRange", new Vector2(0.5f, 2)),
                    ("_posRange", new Vector2(-1, 1)),
                    ("_sizeRange", new Vector2(0.5f, 1.5f)),
                    ("_frequencyPanel", frequency),
                    ("_amplitudePanel", amplitude),
                    ("_trail", Build.Object("Trail", screen.transform).AddComponent<TrailRenderer>()),
                    ("_path", path),
                    ("_amplitudePivot", amplitudePivot),
                    ("_frequencyPivot", frequencyPivot),
                    ("_targetLine", Build.Object("Target Line", screen.transform).AddComponent<LineRenderer>()));

                GameObject heart = Build.Object("Heart", root.transform, -6, 3);
                Build.Sounds(root.transform, "beep", "beat1", "beat2", "grab fader", "release fader");
                // _beatSpriteIndex 1 and _secondBeatSpriteIndex 2 index into the four-sprite
                // _sprites array. The single Squishy3D sits on the heart object itself.
                Build.Add<MG_Heart>(root,
                    ("_heart", Build.Renderer(heart)),
                    ("_sprites", new[] { Build.Sprite(), Build.Sprite(), Build.Sprite(), Build.Sprite() }),
                    ("_fpsRange", new Vector2(4, 12)),
                    ("_squishSizeRange", new Vector2(0.1f, 0.3f)),
                    ("_sizeRange", new Vector2(0.8f, 1.2f)),
                    ("_frequencyPanel", frequency),
                    ("_amplitudePanel", amplitude),
                    ("_squishes", new[] { heart.AddComponent<Squishy3D>() }),
                    ("_beatSpriteIndex", 1),
                    ("_secondBeatSpriteIndex", 2));
                // Each fader gets a meter 3 units above its panel. The meter's arrow swings across
                // the range 60 to -60 and reads from that panel.
                foreach (MG_Heart_DialPanel panel in new[] { frequency, amplitude })
                {
                    GameObject meter = Build.Object("Meter", panel.transform, 0, 3);
                    Build.Add<MG_Heart_MeterBox>(meter,
                        ("_dialArrow", Build.Object("Arrow", meter.transform).transform),
                        ("_rotRange", new Vector2(60, -60)),
                        ("_dampen", 5f),
                        ("_springStrength", 0.2f),
                        ("_panel", panel));
                }
            });
            return Build.MicroGame("HeartMonitor", prefab, game =>
            {
                game.Action = "MATCH THE PULSE!";
                // No WinText is set for this game.
                game.LoseText = "FLATLINE";
                game.Time = 8;
                game.UsesCursor = true;
            });
        }

        /// <summary>
        /// Places a fader panel at (x, 0) with a draggable knob and returns the panel's dial, so
        /// callers can share the dial between components. The knob's click-down and click-up start
        /// and end the drag through the dial, which moves the knob within a y range of -2..2
        /// starting from 0.5.
        /// </summary>
        private static MG_Heart_DialPanel Fader(Transform parent, string name, float x)
        {
            GameObject panel = Build.Object(name + " Fader", parent, x, 0);
            GameObject knob = Build.Object("Knob", panel.transform);
            knob.AddComponent<BoxCollider2D>();
            Build.Renderer(knob);
            CursorObject cursorObject = Build.Add<CursorObject>(knob, ("CanDragAndDrop", true), ("_overrideDragBehaviour", true));
            MG_Heart_DialPanel dial = Build.Add<MG_Heart_DialPanel>(panel,
                ("_yRange", new Vector2(-2, 2)),
                ("_knob", knob.transform),
                ("_cursorObj", cursorObject),
                ("_startValue", 0.5f));
            cursorObject._onClickDown.AddPersistentListener(dial.OnDragStart);
            cursorObject._onClickUp.AddPersistentListener(dial.OnDragEnd);
            return dial;
        }

        // Paint freely with the colours and brushes; Save keeps the painting (Painting.png), the return button leaves.
        public static MicroGame Painting()
        {
            GameObject prefab = Host.Prefab("Painting", root =>
            {
                GameObject canvas = Build.Object("Canvas", root.transform, -5, -2.5f);
                SpriteRenderer rend = canvas.AddComponent<SpriteRenderer>();
                // 160 by 100 pixels at 20 pixels per unit gives 8 by 5 units. With its corner at
                // (-5, -2.5) the canvas spans x -5..3 and y -2.5..2.5, and it starts white.
                rend.sprite = Paintable(160, 100, 20, Color.white);
                // ClearTexture receives the renderer and the texture of the canvas sprite that was
                // just made. The Save button below calls its SaveTexture.
                ClearTexture clear = Build.Add<ClearTexture>(canvas, ("_rend", rend), ("_tex", rend.sprite.texture));
                GameObject reference = Build.Object("Reference", root.transform, -1, 3.5f);
                Build.Renderer(reference);
                Build.Add<MG_Painting>(root,
                    ("_reference", reference),
                    ("_draw", Build.Add<DrawableSprite>(canvas, ("_createCopy", false))),
                    ("_drawColor", Color.black),
                    ("_snd", Build.Sounds(root.transform, "signing", "colour", "brush")),
                    ("_defaultSize", 6));
                // The colour options sit at x 5, on rows 2, 0.8 and -0.4, which is 1.2 apart.
                // Their _pitchChange values are 0, 0.1 and 0.2.
                Color[] colours = { Color.black, Color.red, Color.blue };
                for (int i = 0; i < colours.Length; i++)
                {
                    MG_Painting_Option option = Option(root.transform, "Colour " + i, 5, 2 - i * 1.2f, ("_ColorField", true), ("_color", colours[i]), ("_pitchChange", i * 0.1f));
                    option.GetComponent<CursorObject>()._onClickDown.AddPersistentListener(option.AdjustColor);
                }
                // The brush options sit at x 6.5, on rows 2 and 0.8, with sizes 4 + i * 8, which
                // gives 4 and 12. The default size set above is 6.
                for (int i = 0; i < 2; i++)
                {
                    MG_Painting_Option option = Option(root.transform, "Brush " + i, 6.5f, 2 - i * 1.2f, ("_SizeField", true), ("_size", 4 + i * 8), ("_pitchChange", i * 0.1f));
                    option.GetComponent<CursorObject>()._onClickDown.AddPersistentListener(option.AdjustSize);
                }
                // Save and Clear pass no fields, so their MG_Painting_Option keeps its defaults.
                // Only the listeners added here give those buttons a purpose.
                Option(root.transform, "Save", 5, -2.5f).GetComponent<CursorObject>()._onClickDown.AddPersistentListener(clear.SaveTexture);
                // GetComponent finds the DrawableSprite that was added to the canvas for
                // MG_Painting above, so Clear erases the same surface that is painted on.
                Option(root.transform, "Clear", 6.5f, -2.5f).GetComponent<CursorObject>()._onClickDown.AddPersistentListener(canvas.GetComponent<DrawableSprite>().ClearTexture);
            });
            return Build.MicroGame("Painting", prefab, game =>
            {
                game.Action = "PAINT!";
                game.ExitText = "BEAUTIFUL";
                // The game has no timer and the player may exit, and ExitText takes the place of
                // win and lose texts.
                game.NoTimer = true;
                game.CanExit = true;
                game.UsesCursor = true;
            });
        }

        /// <summary>
        /// Builds a clickable option with a collider, a renderer and a CursorObject, and sets its
        /// MG_Painting_Option fields from the name and value pairs given. It returns the option
        /// rather than the CursorObject, so callers use GetComponent to wire the click.
        /// </summary>
        private static MG_Painting_Option Option(Transform parent, string name, float x, float y, params (string, object)[] fields)
        {
            GameObject option = Build.Object(name, parent, x, y);
            option.AddComponent<BoxCollider2D>();
            Build.Renderer(option);
            Build.Add<CursorObject>(option);
            return Build.Add<MG_Painting_Option>(option, fields);
        }

        // A paintable sprite of one colour, its pivot at the bottom left corner (DrawableSprite counts pixels from there).
        private static Sprite Paintable(int width, int height, float pixelsPerUnit, Color color)
        {
            Texture2D texture = new Texture2D(width, height);
            // The array holds width * height colours, the exact pixel count that SetPixels writes.
            // Array.Fill sets each of those pixels to the one colour.
            Color[] pixels = new Color[width * height];
            Array.Fill(pixels, color);
            texture.SetPixels(pixels);
            // The sprite's size in units is its pixel size divided by pixelsPerUnit. For example,
            // 160 by 100 pixels at 20 gives 8 by 5 units.
            return Sprite.Create(texture, new Rect(0, 0, width, height), Vector2.zero, pixelsPerUnit);
        }
    }
}
