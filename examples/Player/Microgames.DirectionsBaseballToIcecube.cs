/*
 * Builds twelve microgames, Baseball through Icecube, as one part of the static Microgames class.
 * Each public method first calls Host.Prefab with a callback that builds an object tree under the
 * given root. The callback then attaches the game's MG_ component through Build.Add, which takes
 * the root and name/value pairs. Finally, Build.MicroGame wraps that prefab with a callback that
 * sets the action prompt, win and lose texts, Time and, for some games, IsTimeTrial. Any smaller
 * prefab a game spawns (splat, milk, foods, melon, droplet) is built before the main prefab so it
 * can be passed in as a value. The private Wall helper adds the glass colliders for Icecube.
 */
using System.Collections.Generic;
using Melnero.MicroGames;
using UnityEngine;

namespace GamePlayer
{
    // Microgames played with the directions (the Move axes): Baseball to Icecube.
    public static partial class Microgames
    {
        // Swing (any direction) as the thrown ball reaches the plate.
        public static MicroGame Baseball()
        {
            // Everything in this game hangs under "Cam Pivot", so moving or turning the transform
            // passed as _camPivot carries the bat, ball, pitcher hand, speed lines and both ball
            // targets with it.
            GameObject prefab = Host.Prefab("Baseball", root =>
            {
                Transform cam = Build.Object("Cam Pivot", root.transform).transform;
                // The bat sits at (-1, -1) under the pivot, while the ball starts far to the right
                // at x 6.
                Transform bat = Build.Object("Bat", cam, -1, -1).transform;
                GameObject batSprite = Build.Object("Bat Sprite", bat);
                Build.Renderer(batSprite);
                // The ball and the pitcher hand are both placed at (6, 0), so the ball starts at
                // the hand.
                Transform ball = Build.Object("Ball", cam, 6, 0).transform;
                GameObject ballSprite = Build.Object("Ball Sprite", ball);
                Build.Renderer(ballSprite);
                // The pitcher hand gets a renderer here, and a Squishy3D is added to it below when
                // the settings are passed.
                GameObject hand = Build.Object("Pitcher Hand", cam, 6, 0);
                Build.Renderer(hand);
                // The speed lines start inactive and have no renderer of their own; MG_Baseball
                // receives them as _speedLines.
                GameObject speedLines = Build.Object("Speed Lines", cam);
                speedLines.SetActive(false);
                // The ball's two destinations mirror its start. _ballTarget at (-6, 0) is on the
                // far side of the bat, and _ballHitTarget at (8, 6) is up and to the right.
                // _startAngle is -90, while the hit angles run from -10 to 30, so the bat's
                // starting angle lies outside that range. Every setting value is created inline,
                // so all the objects it names must already exist or be built within this call.
                Build.Add<MG_Baseball>(root,
                    ("_bat", bat),
                    ("_hitPower", 400f),
                    ("_rotateDampen", 2f),
                    ("_maxAngleToHit", 30f),
                    ("_minAngleToHit", -10f),
                    ("_ball", ball),
                    ("_ballDistanceToCatchWindow", 5f),
                    ("_catchWindowStart", 0.5f),
                    ("_catchWindowLength", 0.3f),
                    ("_ballTarget", Build.Object("Ball Target", cam, -6, 0).transform),
                    ("_ballHitTarget", Build.Object("Ball Hit Target", cam, 8, 6).transform),
                    ("_speedLines", speedLines),
                    ("_camPivot", cam),
                    ("_hand", hand.AddComponent<Squishy3D>()),
                    ("_intersectPosition", Build.Object("Intersect", cam).transform),
                    ("_batShake", batSprite.AddComponent<ShakeScript>()),
                    ("_ballShake", ballSprite.AddComponent<ShakeScript>()),
                    ("_startAngle", -90f),
                    ("_snd", Build.Sounds(root.transform, "baseball throw", "swing", "hit", "crowd loosing it")));
            });
            // Only the on-screen texts and a 6-second Time are set; IsTimeTrial is left at
            // whatever Build.MicroGame gives it.
            return Build.MicroGame("Baseball", prefab, game =>
            {
                game.Action = "HIT!";
                game.WinText = "HOME RUN";
                game.LoseText = "STRIKE";
                game.Time = 6;
            });
        }

        // Stay awake: keep turning the head (a new direction each time) to push the sleep meter back.
        public static MicroGame Classroom()
        {
            // The head sits two levels down, root then "Pivot" then "Head Pivot". MG_Classroom
            // gets both the outer pivot and the head transform.
            GameObject prefab = Host.Prefab("Classroom", root =>
            {
                Transform pivot = Build.Object("Pivot", root.transform).transform;
                GameObject head = Build.Object("Head Pivot", pivot);
                // The prompt row is placed at y -3. Its two children sit at x -1 ("Left") and x 1
                // ("Right"), and their renderers are passed in that order as _prompts.
                GameObject prompts = Build.Object("Prompts", root.transform, 0, -3);
                // _headSprites holds three fresh sprites from Build.Sprite, and the same head
                // object supplies _headRend, _headShake and _headPivot. _driftVelRange spans -1 to
                // 1.
                Build.Add<MG_Classroom>(root,
                    ("_driftSpeed", 1.5f),
                    ("_driftVelRange", new Vector2(-1, 1)),
                    ("_wakeImpact", 0.6f),
                    ("_headSprites", new[] { Build.Sprite(), Build.Sprite(), Build.Sprite() }),
                    ("_headRend", Build.Renderer(head)),
                    ("_headShake", head.AddComponent<ShakeScript>()),
                    ("_headPivot", head.transform),
                    ("_pivot", pivot),
                    ("_vignettePivot", Build.Object("Vignette", root.transform).transform),
                    ("_snd", Build.Sounds(root.transform, "sleeping sound")),
                    ("_prompts", new[] { Build.Renderer(Build.Object("Left", prompts.transform, -1)), Build.Renderer(Build.Object("Right", prompts.transform, 1)) }));
            });
            return Build.MicroGame("Classroom", prefab, game =>
            {
                game.Action = "STAY AWAKE!";
                game.WinText = "AWAKE";
                game.LoseText = "ZZZ...";
                game.Time = 5;
                // Classroom is one of four games here that set IsTimeTrial, together with Ghost,
                // Guillotine and Hangman.
                game.IsTimeTrial = true;
            });
        }

        // Flip the egg with Move Vertical up while it is on the pan; tilt the pan with Move Horizontal to keep it there.
        public static MicroGame Egg()
        {
            GameObject prefab = Host.Prefab("Egg", root =>
            {
                // Worked layout with the offsets passed here. The pan pivot is at y -2 and the pan
                // collider is 4 wide by 0.3 tall, so its top edge is at -2 + 0.15 = -1.85.
                Transform panPivot = Build.Object("Pan Pivot", root.transform, 0, -2).transform;
                GameObject pan = Build.Object("Pan", panPivot);
                pan.AddComponent<BoxCollider2D>().size = new Vector2(4, 0.3f);
                Build.Renderer(pan);
                // The range trigger is 0.6 above the pan and 0.9 tall. It spans 0.6 ± 0.45
                // relative to the pan, from -1.85 up to -0.95, so it begins exactly at the pan's
                // top edge. As a child of the pan, it turns with the pan.
                GameObject range = Build.Object("Pan Range", pan.transform, 0, 0.6f);
                BoxCollider2D rangeBox = range.AddComponent<BoxCollider2D>();
                rangeBox.size = new Vector2(4, 0.9f);
                rangeBox.isTrigger = true;
                // The floor trigger lies 3 units below the pan, at y -5, and is 30 wide. An egg
                // that falls anywhere in that width reaches it.
                GameObject floor = Build.Object("Floor", root.transform, 0, -5);
                BoxCollider2D floorBox = floor.AddComponent<BoxCollider2D>();
                floorBox.size = new Vector2(30, 1);
                floorBox.isTrigger = true;

                // The egg's center is at -1.35 and its radius is 0.5, so its lowest point is at
                // -1.85. It starts resting on the pan top, inside the range trigger. The body uses
                // twice the default gravity.
                GameObject egg = Build.Object("Egg", root.transform, 0, -1.35f);
                egg.AddComponent<CircleCollider2D>().radius = 0.5f;
                Rigidbody2D eggBody = egg.AddComponent<Rigidbody2D>();
                eggBody.gravityScale = 2;
                GameObject eggSprite = Build.Object("Egg Sprite", egg.transform);
                // The yolk is nested under the egg sprite and starts hidden; only its transform is
                // handed to MG_Egg.
                GameObject yolk = Build.Object("Yolk", eggSprite.transform);
                Build.Renderer(yolk);
                yolk.SetActive(false);
                // The sound set is built before MG_Egg because _rollLoop is looked up as the
                // "roll" child of that set. If Transform.Find returns null, the GetComponent call
                // throws.
                SoundManagerScript snd = Build.Sounds(root.transform, "roll", "crack", "land", "jump");
                // The game component must exist before the trigger wiring below, which points its
                // events at this instance's methods. _crackSprites holds four sprites.
                MG_Egg game = Build.Add<MG_Egg>(root,
                    ("_snd", snd),
                    ("_force", 8f),
                    ("_panUp", 0.3f),
                    ("_panDampen", 10f),
                    ("_panPivot", panPivot),
                    ("_panRend", pan.transform),
                    ("_angle", 25f),
                    ("_egg", eggBody),
                    ("_rend", Build.Renderer(eggSprite)),
                    ("_crackSprites", new[] { Build.Sprite(), Build.Sprite(), Build.Sprite(), Build.Sprite() }),
                    ("_eggSquish", eggSprite.AddComponent<Squishy3D>()),
                    ("_yolk", yolk.transform),
                    ("_destabilizeValue", 1f),
                    ("_rollLoop", snd.transform.Find("roll").GetComponent<AudioSource>()));
                // Entering and leaving the pan range call OnEggInRange and OnEggOutOfRange on the
                // same game. A second RemoteBodyScript on the floor sends its enter event to
                // OutOfRange.
                RemoteBodyScript rangeBody = Build.Add<RemoteBodyScript>(range);
                Build.Get<OnTrigger2DEvent>(rangeBody, "_onTriggerEnter").AddPersistentListener(game.OnEggInRange);
                Build.Get<OnTrigger2DEvent>(rangeBody, "_onTriggerExit").AddPersistentListener(game.OnEggOutOfRange);
                Build.Get<OnTrigger2DEvent>(Build.Add<RemoteBodyScript>(floor), "_onTriggerEnter").AddPersistentListener(game.OutOfRange);
            });
            return Build.MicroGame("Egg", prefab, game =>
            {
                game.Action = "FLIP!";
                game.WinText = "CRACKED";
                game.LoseText = "DROPPED";
                game.Time = 6;
            });
        }

        // For each hand: chop its finger (Move Vertical down), then hold down and drag it off to the left (Move Horizontal left).
        public static MicroGame FingerChop()
        {
            // The splat is a standalone prefab made only of a renderer on its root. It is built
            // before FingerChop so it can be passed as _splatPrefab.
            GameObject splat = Host.Prefab("Splat", root => Build.Renderer(root));
            GameObject prefab = Host.Prefab("FingerChop", root =>
            {
                // The hand pivot starts at x 8.88, off to the right.
                Transform handPivot = Build.Object("Hand Pivot", root.transform, 8.88f).transform;
                Transform[] hands = new Transform[2];
                // The loop makes two hands. Each is a renderer with a "fingerPivot" child at x
                // 0.5, and each starts inactive, so neither shows until something turns it on.
                for (int i = 0; i < hands.Length; i++)
                {
                    hands[i] = Build.Object("Hand " + i, handPivot).transform;
                    Build.Renderer(hands[i].gameObject);
                    Build.Renderer(Build.Object("fingerPivot", hands[i], 0.5f));
                    hands[i].gameObject.SetActive(false);
                }
                // The knife has two states under one pivot: "Knife Ready" at the pivot and "Knife
                // Chop" 1 unit lower. Each is passed as a GameObject, so the game can turn them on
                // and off.
                Transform knifeRoot = Build.Object("Knife", root.transform, 0, 1).transform;
                GameObject knifePivot = Build.Object("Knife Pivot", knifeRoot);
                GameObject ready = Build.Object("Knife Ready", knifePivot.transform);
                Build.Renderer(ready);
                GameObject chop = Build.Object("Knife Chop", knifePivot.transform, 0, -1);
                Build.Renderer(chop);
                // _squishHand goes on the shared hand pivot rather than on either hand, so it acts
                // on both hands at once.
                Build.Add<MG_FingerChop>(root,
                    ("_snd", Build.Sounds(root.transform, "drag", "chop")),
                    ("_knifeAcc", 30f),
                    ("_hands", hands),
                    ("_handPivot", handPivot),
                    ("_knifePivot", knifePivot.transform),
                    ("_knifeReady", ready),
                    ("_knifeChop", chop),
                    ("_squishKnife", knifePivot.AddComponent<Squishy3D>()),
                    ("_squishHand", handPivot.gameObject.AddComponent<Squishy3D>()),
                    ("_splatPrefab", splat));
            });
            return Build.MicroGame("FingerChop", prefab, game =>
            {
                game.Action = "CHOP!";
                game.WinText = "DELICIOUS";
                game.LoseText = "TOO SLOW";
                game.Time = 6;
            });
        }

        // Hop the pawn around the board (one hop per press) away from the ghost until time runs out.
        public static MicroGame Ghost()
        {
            GameObject prefab = Host.Prefab("Ghost", root =>
            {
                // The pawn carries a kinematic Rigidbody2D while the ghost has only a trigger
                // collider. Unity needs a Rigidbody2D in a pair to report the trigger, and the
                // pawn supplies it.
                GameObject pawn = Build.Object("Pawn", root.transform);
                pawn.AddComponent<CircleCollider2D>().radius = 0.4f;
                pawn.AddComponent<Rigidbody2D>().isKinematic = true;
                GameObject anglePivot = Build.Object("Angle Pivot", pawn.transform);
                GameObject pawnSprite = Build.Object("Pawn Sprite", anglePivot.transform);
                Build.Renderer(pawnSprite);
                // The ghost starts at (-4.5, 1.5), and its trigger circle has radius 0.5 against
                // the pawn's 0.4.
                GameObject ghost = Build.Object("Ghost", root.transform, -4.5f, 1.5f);
                CircleCollider2D ghostCircle = ghost.AddComponent<CircleCollider2D>();
                ghostCircle.radius = 0.5f;
                ghostCircle.isTrigger = true;
                GameObject flip = Build.Object("Flip Pivot", ghost.transform);
                Build.Renderer(flip);
                // The 15 targets form a 5-by-3 grid spaced 1.5 apart, using integer division for
                // the row. Index 0 gives x (0-2)*1.5 = -3 and y (0-1)*1.5 = -1.5. Index 7 gives
                // (0, 0). Index 14 gives x (4-2)*1.5 = 3 and y (2-1)*1.5 = 1.5.
                Transform[] targets = new Transform[15];
                for (int i = 0; i < targets.Length; i++)
                {
                    targets[i] = Build.Object("Ghost Target", root.transform, (i % 5 - 2) * 1.5f, (i / 5 - 1) * 1.5f).transform;
                }
                // _edges (3, 1.5) matches the outer ring of that grid, and _distancePerHop 1.5
                // matches its spacing, so hops from _center land on grid points. The pawn sprite
                // holds both the squish and a BouncerScript with its own force and gravity.
                MG_Ghost game = Build.Add<MG_Ghost>(root,
                    ("_timeBetweenChangeDirectionRange", new Vector2(0.5f, 1)),
                    ("_ghostSpeed", 3f),
                    ("_ghostTurnSpeed", 4f),
                    ("_speedIncrease", 3f),
                    ("_pawn", pawn.transform),
                    ("_ghost", ghost.transform),
                    ("_edges", new Vector2(3, 1.5f)),
                    ("_center", Vector2.zero),
                    ("_distancePerHop", 1.5f),
                    ("_squish", pawnSprite.AddComponent<Squishy3D>()),
                    ("_bounce", Build.Add<BouncerScript>(pawnSprite, ("_force", 5f), ("_gravity", 40f))),
                    ("_anglePivot", anglePivot.transform),
                    ("_ghostTargets", targets),
                    ("_flipPivot", flip.transform),
                    ("_shakes", new[] { flip.AddComponent<ShakeScript>() }),
                    ("_snd", Build.Sounds(root.transform, "boo", "move", "captured")));
                // The ghost's trigger-enter event calls OnTouchGhost, which needs the game
                // component created just above.
                Build.Get<OnTrigger2DEvent>(Build.Add<RemoteBodyScript>(ghost), "_onTriggerEnter").AddPersistentListener(game.OnTouchGhost);
            });
            return Build.MicroGame("Ghost", prefab, game =>
            {
                game.Action = "ESCAPE!";
                game.WinText = "SAFE";
                game.LoseText = "BOO!";
                game.Time = 5;
                game.IsTimeTrial = true;
            });
        }

        // Move the crane (Move Horizontal) over the milk among the food, lower the claw (Move Vertical down) and lift it out.
        public static MicroGame GrabMilk()
        {
            // The milk's 0.8-by-1.2 box collider is not a trigger, so the claw's trigger is what
            // reports contact with it.
            GameObject milk = Host.Prefab("Milk", root =>
            {
                root.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.2f);
                Build.Renderer(root);
            });
            // The food prefabs are built once and passed as a list; MG_GrabMilk gets them as
            // _foods along with _piecesToSpawn 9.
            List<GameObject> foods = new List<GameObject>
            {
                Host.Prefab("Bread", root => Build.Renderer(root)),
                Host.Prefab("Cheese", root => Build.Renderer(root)),
            };
            GameObject prefab = Host.Prefab("GrabMilk", root =>
            {
                // The game component is added before the crane because the crane receives it as
                // _mg.
                MG_GrabMilk game = Build.Add<MG_GrabMilk>(root,
                    ("_milk", milk),
                    ("_foods", foods),
                    ("_foodSpawnHeight", -3f),
                    ("_spawnEdge", 6f),
                    ("_piecesToSpawn", 9));
                // The crane starts at (-5, 2), and its _edge of 6 equals the game's _spawnEdge.
                GameObject crane = Build.Object("Crane", root.transform, -5, 2);
                GameObject sway = Build.Object("Claw Sway", crane.transform);
                GameObject bottom = Build.Object("Claw", sway.transform);
                // The claw is a trigger box with a kinematic Rigidbody2D. The milk carries only a
                // collider, so this body gives the pair the Rigidbody2D that Unity needs for
                // trigger events.
                BoxCollider2D claw = bottom.AddComponent<BoxCollider2D>();
                claw.size = new Vector2(0.6f, 1);
                claw.isTrigger = true;
                bottom.AddComponent<Rigidbody2D>().isKinematic = true;
                // Two claw looks are built: "Claw Grab" is disabled at start and "Claw Idle" is
                // left enabled. Both renderers are passed so the crane can switch between them.
                SpriteRenderer grab = Build.Renderer(Build.Object("Claw Grab", bottom.transform));
                grab.enabled = false;
                MG_GrabMilk_Crane craneScript = Build.Add<MG_GrabMilk_Crane>(crane,
                    ("_mg", game),
                    ("_speed", 40f),
                    ("_dampen", 10f),
                    ("_clampArea", true),
                    ("_edge", 6f),
                    ("_bottomSway", sway.AddComponent<SwayScript>()),
                    ("_swayScaleSpeed", 4f),
                    ("_bottomSquish", sway.AddComponent<Squishy3D>()),
                    ("_bottomTransform", bottom.transform),
                    ("_grabHeight", -5f),
                    ("_grabSpeed", 10f),
                    ("_grabWaitTime", 0.5f),
                    ("_snd", Build.Sounds(crane.transform, "crane loop", "move", "grab")),
                    ("_IdleRender", Build.Renderer(Build.Object("Claw Idle", bottom.transform))),
                    ("_grabRender", grab));
                // The claw's trigger-enter event calls GrabMilk on the crane script, not on the
                // game component.
                Build.Get<OnTrigger2DEvent>(Build.Add<RemoteBodyScript>(bottom), "_onTriggerEnter").AddPersistentListener(craneScript.GrabMilk);
            });
            return Build.MicroGame("GrabMilk", prefab, game =>
            {
                game.Action = "GRAB THE MILK!";
                game.WinText = "GOT MILK";
                game.LoseText = "NO MILK";
                game.Time = 6;
            });
        }

        // Grate the finger: push the grater down (Move Vertical down), then back up, again and again until it is done.
        public static MicroGame Grater()
        {
            GameObject prefab = Host.Prefab("Grater", root =>
            {
                // The grater sits at the root's origin, and the hand is 2 units above it with the
                // finger as its child.
                GameObject grater = Build.Object("Grater", root.transform);
                Build.Renderer(grater);
                GameObject hand = Build.Object("Hand", root.transform, 0, 2);
                GameObject finger = Build.Object("Finger", hand.transform);
                Build.Renderer(finger);
                // The finger has two markers: "Finger Start" at y 2, the hand's own height, and
                // "Finger Destination" at y 0.5. The blood mask is nested under the finger, and
                // _bloodMaskDestination is also (0, 0.5, 0). The particle system is added to a new
                // empty object.
                Build.Add<MG_Grater>(root,
                    ("_snd", Build.Sounds(root.transform, "down", "up")),
                    ("_grater", grater.transform),
                    ("_finger", finger.transform),
                    ("_grateDistance", 1f),
                    ("_fingerDestination", Build.Object("Finger Destination", root.transform, 0, 0.5f).transform),
                    ("_fingerStart", Build.Object("Finger Start", root.transform, 0, 2).transform),
                    ("_grateSpeed", 10f),
                    ("_grateUpspeed", 10f),
                    ("_progressSpeed", 5f),
                    ("_progressIncrease", 0.2f),
                    ("_maxProgress", 0.5f),
                    ("_grateProgressNeeded", 2f),
                    ("_graterSquish", grater.AddComponent<Squishy3D>()),
                    ("_handSquish", hand.AddComponent<Squishy3D>()),
                    ("_ps", Build.Object("Particles", root.transform).AddComponent<ParticleSystem>()),
                    ("_bloodMask", Build.Object("Blood Mask", finger.transform).transform),
                    ("_bloodMaskDestination", new Vector3(0, 0.5f, 0)));
            });
            return Build.MicroGame("Grater", prefab, game =>
            {
                // Grater is the only game in this part that sets gameScreenIndex.
                game.gameScreenIndex = 4;
                game.Action = "GRATE!";
                game.WinText = "GRATED";
                game.LoseText = "TOO SLOW";
                game.Time = 5;
            });
        }

        // Dig each dirt patch: push the shovel in (Move Vertical down), hold a moment, and let go.
        public static MicroGame Grave()
        {
            GameObject prefab = Host.Prefab("Grave", root =>
            {
                // The three patches step down by 0.3, giving y -1, -1.3 and -1.6, with
                // sortingOrder 10, 9 and 8. A higher sortingOrder draws on top, so each patch
                // draws over the ones below it.
                MG_Grave_Dirtpatch[] patches = new MG_Grave_Dirtpatch[3];
                for (int i = 0; i < patches.Length; i++)
                {
                    GameObject patch = Build.Object("Dirt Patch " + i, root.transform, 0, -1 - i * 0.3f);
                    SpriteRenderer rend = Build.Renderer(patch);
                    rend.sortingOrder = 10 - i;
                    // Each patch component gets its own renderer and shake. Here the key is "Rend"
                    // without the leading underscore the other keys use.
                    patches[i] = Build.Add<MG_Grave_Dirtpatch>(patch, ("Rend", rend), ("_shake", patch.AddComponent<ShakeScript>()));
                }
                // The shovel hangs 1.5 above "Angle Pivot", so turning the pivot swings the shovel
                // around that point.
                GameObject anglePivot = Build.Object("Angle Pivot", root.transform);
                GameObject shovel = Build.Object("Shovel", anglePivot.transform, 0, 1.5f);
                Build.Add<MG_Grave>(root,
                    ("_snd", Build.Sounds(root.transform, "shovel", "shovelcomplete")),
                    ("_shovel", Build.Renderer(shovel)),
                    ("_anglePivot", anglePivot.transform),
                    ("_patches", patches),
                    ("_baseCooldown", 0.15f));
            });
            return Build.MicroGame("Grave", prefab, game =>
            {
                game.Action = "DIG!";
                game.WinText = "DUG";
                game.LoseText = "TOO SLOW";
                game.Time = 4;
            });
        }

        // Drop the blade (any direction) on each melon as it passes under it; an unsliced melon that gets through loses.
        public static MicroGame Guillotine()
        {
            // The melon prefab places its root at x -8, left of the blade. It uses a kinematic
            // Rigidbody2D and a 0.5-radius circle, and it holds three looks: unsliced (shown) and
            // two sliced halves (hidden).
            GameObject melon = Host.Prefab("Melon", root =>
            {
                root.transform.position = new Vector3(-8, 0, 0);
                root.AddComponent<CircleCollider2D>().radius = 0.5f;
                root.AddComponent<Rigidbody2D>().isKinematic = true;
                GameObject unsliced = Build.Object("Unsliced", root.transform);
                Build.Renderer(unsliced);
                GameObject left = Build.Object("Sliced Left", root.transform);
                Build.Renderer(left);
                left.SetActive(false);
                GameObject right = Build.Object("Sliced Right", root.transform);
                Build.Renderer(right);
                right.SetActive(false);
                // The melon's squish and shake are on the unsliced child, not on the root, and
                // _speedRange runs from 3.5 to 4.5.
                Build.Add<MG_Guillotine_Melon>(root,
                    ("_speedRange", new Vector2(3.5f, 4.5f)),
                    ("_unsliced", unsliced),
                    ("_slicedLeft", left),
                    ("_slicedRight", right),
                    ("_maxX", 2f),
                    ("_squish", unsliced.AddComponent<Squishy3D>()),
                    ("_shake", unsliced.AddComponent<ShakeScript>()));
            });
            GameObject prefab = Host.Prefab("Guillotine", root =>
            {
                // The cut zone is a 1.6-by-2 trigger on the guillotine root itself, centered under
                // the blade.
                BoxCollider2D zone = root.AddComponent<BoxCollider2D>();
                zone.size = new Vector2(1.6f, 2);
                zone.isTrigger = true;
                // The blade starts at y 3, and "Blade Target" is at y 0.5. The flash starts
                // inactive.
                GameObject blade = Build.Object("Blade", root.transform, 0, 3);
                Build.Renderer(blade);
                GameObject flash = Build.Object("Flash", root.transform);
                flash.SetActive(false);
                // _melons holds a single prefab, and _timeBetweenMelonsRange is 1.2 to 1.8.
                Build.Add<MG_Guillotine>(root,
                    ("_snd", Build.Sounds(root.transform, "meloncut", "blade")),
                    ("_timeBetweenMelonsRange", new Vector2(1.2f, 1.8f)),
                    ("_cooldown", 0.3f),
                    ("_melons", new[] { melon }),
                    ("_guillotine", blade.transform),
                    ("_guillotineTarget", Build.Object("Blade Target", root.transform, 0, 0.5f).transform),
                    ("_flash", flash));
            });
            return Build.MicroGame("Guillotine", prefab, game =>
            {
                game.Action = "SLICE!";
                game.WinText = "SLICED";
                game.LoseText = "MISSED";
                game.Time = 6;
                game.IsTimeTrial = true;
            });
        }

        // Move the chalk between the letters (Move Horizontal); the code sets no result, so it is won at time-out.
        public static MicroGame Hangman()
        {
            GameObject prefab = Host.Prefab("Hangman", root =>
            {
                // The three letters sit at x (i-1)*2, giving -2, 0 and 2, all at y -2. Each gets a
                // renderer and a Squishy3D, and the Squishy3D list is what is passed as
                // _letterOptions.
                Squishy3D[] letters = new Squishy3D[3];
                for (int i = 0; i < letters.Length; i++)
                {
                    GameObject letter = Build.Object("Letter " + i, root.transform, (i - 1) * 2, -2);
                    Build.Renderer(letter);
                    letters[i] = letter.AddComponent<Squishy3D>();
                }
                GameObject chalk = Build.Object("Chalk", root.transform);
                Build.Renderer(chalk);
                Build.Add<MG_Hangman>(root,
                    ("_letterOptions", letters),
                    ("_chalk", chalk.transform),
                    ("_chalkSquish", chalk.AddComponent<Squishy3D>()));
            });
            return Build.MicroGame("Hangman", prefab, game =>
            {
                game.Action = "GUESS!";
                game.WinText = "SAVED";
                game.LoseText = "HANGED";
                game.Time = 4;
                game.IsTimeTrial = true;
            });
        }

        // Push the scissors along the cut (Move Horizontal right) until the hot dog is cut open.
        public static MicroGame HotDog()
        {
            // Each droplet is a root with a renderer and an MG_HotDog_Droplet, with fade speed 2
            // to 4 and lifetime 0.3 to 0.6.
            GameObject droplet = Host.Prefab("Droplet", root => Build.Add<MG_HotDog_Droplet>(root,
                ("_fadeSpeedRange", new Vector2(2, 4)),
                ("_lifeTimeRange", new Vector2(0.3f, 0.6f)),
                ("_speed", 5f),
                ("_rend", Build.Renderer(root))));
            GameObject prefab = Host.Prefab("HotDog", root =>
            {
                // ScissorObject is a non-public nested type of MG_HotDog, so it is reached by
                // reflection. If no nested type has that name, GetNestedType returns null, and the
                // Array.CreateInstance call below throws.
                System.Type scissorType = typeof(MG_HotDog).GetNestedType("ScissorObject", System.Reflection.BindingFlags.NonPublic);
                GameObject scissor = Build.Object("Scissor", root.transform, -3, 2);
                GameObject scissorSprite = Build.Object("Scissor Sprite", scissor.transform);
                // The four cut points lie at x -3 + i*2, giving -3, -1, 1 and 3 along y 0. The
                // scissor starts at (-3, 2), above the first point, and _scissorTarget is set to
                // that first point.
                Transform[] path = new Transform[4];
                for (int i = 0; i < path.Length; i++)
                {
                    path[i] = Build.Object("Cut Point " + i, root.transform, -3 + i * 2, 0).transform;
                }
                // The laceration mask starts at x -3, over the first cut point, and its target
                // sits at x 3, over the last one.
                Transform lacMask = Build.Object("Laceration Mask", root.transform, -3, 0).transform;
                Transform lacMaskTarget = Build.Object("Laceration Mask Target", root.transform, 3, 0).transform;
                // Array.CreateInstance makes a real ScissorObject[] of length 1, so its element
                // type is ScissorObject rather than object. Its single element moves the mask
                // toward the one target position.
                System.Array scissorObjects = System.Array.CreateInstance(scissorType, 1);
                scissorObjects.SetValue(Build.New(scissorType, ("transf", lacMask), ("positions", new[] { lacMaskTarget })), 0);
                Build.Add<MG_HotDog>(root,
                    ("_speed", 3f),
                    ("_dampen", 2f),
                    ("_cutDampenRange", new Vector2(1, 4)),
                    ("_maxTimePerCut", 3f),
                    ("_snd", Build.Sounds(root.transform, "hit", "cutloop", "drop")),
                    ("_scissor", Build.New(scissorType, ("transf", scissor.transform), ("positions", path))),
                    ("_scissorObjects", scissorObjects),
                    ("_lacMask", lacMask),
                    ("_lacMaskTarget", lacMaskTarget),
                    ("_scissorTarget", path[0]),
                    ("_scissorSway", scissorSprite.AddComponent<SwayScript>()),
                    ("_scissorRend", Build.Renderer(scissorSprite)),
                    ("_scissorBloody", Build.Sprite()),
                    ("_dropletFreq", 5),
                    ("_dropletRange", 0.3f),
                    ("_dropletPrefab", droplet),
                    ("_dropletSpawn", scissor.transform));
            });
            return Build.MicroGame("HotDog", prefab, game =>
            {
                game.Action = "CUT!";
                game.WinText = "";
                game.LoseText = "TOO SLOW";
                game.Time = 5;
            });
        }

        // Move the hand (Move Horizontal) over the glass and drop the ice cube in (Move Vertical down).
        public static MicroGame Icecube()
        {
            GameObject prefab = Host.Prefab("Icecube", root =>
            {
                // The ice cube is a child of the hand at 0.5 below it, with a kinematic
                // Rigidbody2D. It moves with the hand until something changes that body, and
                // MG_Icecube receives it as _iceRB.
                GameObject hand = Build.Object("Hand", root.transform, -2, 3);
                GameObject handSprite = Build.Object("Hand Sprite", hand.transform);
                Build.Renderer(handSprite);
                GameObject cube = Build.Object("Ice Cube", hand.transform, 0, -0.5f);
                cube.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                Rigidbody2D cubeBody = cube.AddComponent<Rigidbody2D>();
                cubeBody.isKinematic = true;
                Build.Renderer(cube);
                GameObject glass = Build.Object("Glass", root.transform, 2, -3);
                // Worked glass sizes: the side walls are at x ±0.9 and 0.2 wide, covering ±0.8 to
                // ±1.0. The bottom is at y -0.9 and 2 wide, covering -1 to 1. The "drink" trigger
                // is 1.6 wide, filling the gap between the walls exactly, and spans y -0.7 to 0.1.
                Wall(glass.transform, "glass left", -0.9f, 0, 0.2f, 1.6f);
                Wall(glass.transform, "glass right", 0.9f, 0, 0.2f, 1.6f);
                Wall(glass.transform, "glass bottom", 0, -0.9f, 2, 0.2f);
                Wall(glass.transform, "drink", 0, -0.3f, 1.6f, 0.8f).isTrigger = true;
                SoundManagerScript snd = Build.Sounds(root.transform, "drop", "water", "glass");
                // The cube's own script and the game component share one sound set, which plays
                // "drop", "water" and "glass".
                Build.Add<MG_icecube_cube>(cube, ("_snd", snd));
                Build.Add<MG_Icecube>(root,
                    ("_pivot", hand.transform),
                    ("_speed", 30f),
                    ("_dampen", 8f),
                    ("_sway", handSprite.AddComponent<SwayScript>()),
                    ("_iceRB", cubeBody),
                    ("_velIncrease", 0.5f),
                    ("_snd", snd),
                    ("_squish", handSprite.AddComponent<Squishy3D>()));
            });
            return Build.MicroGame("Icecube", prefab, game =>
            {
                game.Action = "DROP!";
                game.WinText = "REFRESHING";
                game.LoseText = "MISSED";
                game.Time = 5;
            });
        }

        /// <summary>
        /// Makes a named child of the parent at (x, y) and gives it a box collider of the given
        /// width and height. The collider is returned so a caller can change it further, as the
        /// "drink" wall does when it sets isTrigger.
        /// </summary>
        private static BoxCollider2D Wall(Transform parent, string name, float x, float y, float width, float height)
        {
            BoxCollider2D box = Build.Object(name, parent, x, y).AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }
    }
}
