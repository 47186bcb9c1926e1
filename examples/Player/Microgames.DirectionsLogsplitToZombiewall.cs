/*
 * Builds each of these microgames from code: a factory method creates one or more prefabs through
 * Host.Prefab, whose callback receives the root object and adds children, renderers, colliders and
 * helper components. Those pieces go into the game's MG_ component through Build.Add as (name,
 * value) pairs. Build.MicroGame then wraps the main prefab and sets the prompt, the end texts and
 * the time limit. Helper prefabs (cards, tentacles, blood, planks, splats, zombies) are built
 * before the main prefab, because the main prefab's components take them as values. Layer 8 and
 * the mask 1 << 8 connect RaiseDesk and Zombiewall objects to their components.
 */
using System.Collections.Generic;
using Melnero.MicroGames;
using TMPro;
using UnityEngine;

namespace GamePlayer
{
    // Microgames played with the directions (the Move axes): Logsplit to Zombiewall.
    public static partial class Microgames
    {
        // Chop down (Move Vertical -1) and raise the axe (+1) until the log splits.
        public static MicroGame Logsplit()
        {
            // The prefab callback runs with the new root, so every object below hangs under it and
            // is stored with the prefab.
            GameObject prefab = Host.Prefab("Logsplit", root =>
            {
                GameObject pivot = Build.Object("Axe Pivot", root.transform, 2, -1);
                // The axe sits offset from its pivot, so rotating _rotationPivot through the
                // angles given below swings the blade on an arc instead of spinning it in place.
                GameObject axe = Build.Object("Axe", pivot.transform, -1.5f, 0.5f);
                Build.Renderer(axe);
                // Both halves hang under Logs, so _logs moves them together, while _leftLog and
                // _rightLog reach each half on its own. Each half also gets its own ShakeScript in
                // _shakes.
                GameObject logs = Build.Object("Logs", root.transform, 0, -2);
                GameObject left = Build.Object("Left Log", logs.transform, -0.5f);
                GameObject right = Build.Object("Right Log", logs.transform, 0.5f);
                Build.Renderer(left);
                Build.Renderer(right);
                // The angles go in as -30 (_startAngle), 60 (_firstHitAngle) and 90 (_endAngle),
                // next to _swingSpeed 10 and _lerpThreshold 0.3. The hit count is given as the
                // pair 2 and 4.
                Build.Add<MG_Logsplit>(root,
                    ("_snd", Build.Sounds(root.transform, "fall", "chop")),
                    ("_sway", axe.AddComponent<SwayScript>()),
                    ("_shakes", new[] { left.AddComponent<ShakeScript>(), right.AddComponent<ShakeScript>() }),
                    ("_squish", axe.AddComponent<Squishy3D>()),
                    ("_minHits", 2),
                    ("_maxHits", 4),
                    ("_lerpThreshold", 0.3f),
                    ("_startAngle", -30f),
                    ("_firstHitAngle", 60f),
                    ("_endAngle", 90f),
                    ("_rotationPivot", pivot.transform),
                    ("_swingSpeed", 10f),
                    ("_leftLog", left.transform),
                    ("_rightLog", right.transform),
                    ("_logs", logs.transform));
            });
            // The callback gets the new MicroGame and fills its prompt, win and lose texts, and
            // its time limit.
            return Build.MicroGame("Logsplit", prefab, game =>
            {
                game.Action = "CHOP!";
                game.WinText = "SPLIT";
                game.LoseText = "STILL WHOLE";
                game.Time = 5;
            });
        }

        // Crank the handle: up, right, down, left is one turn; a few turns grind the body.
        public static MicroGame MeatGrinder()
        {
            GameObject prefab = Host.Prefab("MeatGrinder", root =>
            {
                GameObject machine = Build.Object("Machine", root.transform);
                Build.Renderer(machine);
                GameObject legs = Build.Object("Legs", root.transform, -2, 1);
                List<SpriteRenderer> legRends = new List<SpriteRenderer>();
                // The three leg renderers are created disabled, and nothing in this method turns
                // them on. MG_MeatGrinder holds the list through _legs.
                for (int i = 0; i < 3; i++)
                {
                    SpriteRenderer leg = Build.Renderer(Build.Object("Leg " + i, legs.transform));
                    leg.enabled = false;
                    legRends.Add(leg);
                }
                // MG_MeatGrinder sits on the root and receives only the legs. The mask and handle
                // it sits beside are built afterwards.
                Build.Add<MG_MeatGrinder>(root, ("_legs", legRends));
                GameObject mask = Build.Object("Meat Mask", root.transform, 0, -1);
                // Build.Add returns the added component. Keeping it lets the handle below
                // reference this same MG_MeatMask through _meatMask. The Meat and Meat Destination
                // children both hang under the mask object.
                MG_MeatMask meatMask = Build.Add<MG_MeatMask>(mask,
                    ("_maskTransform", Build.Object("Meat", mask.transform).transform),
                    ("_maskDestination", Build.Object("Meat Destination", mask.transform, 0, -2).transform),
                    ("_speed", 5f));
                GameObject pivot = Build.Object("Handle Pivot", root.transform, 1.5f, 0.5f);
                Build.Renderer(Build.Object("Handle", pivot.transform, 0.8f));
                // The handle's component sits on its pivot. With _turnIncrement 90, four
                // increments add up to 360 degrees, one increment per direction of a turn, and
                // _necessaryRotations is 3. It also receives a squish on the legs group and a
                // shake on the machine, so its input reaches objects outside its own pivot.
                Build.Add<MeatGrinderHandle>(pivot,
                    ("_snd", Build.Sounds(root.transform, "turn", "meat")),
                    ("_handlePivot", pivot.transform),
                    ("_maxAngle", 30f),
                    ("_rotateSpeed", 10f),
                    ("_turnIncrement", 90f),
                    ("_legSquish", legs.AddComponent<Squishy3D>()),
                    ("_machineShake", machine.AddComponent<ShakeScript>()),
                    ("_necessaryRotations", 3),
                    ("_bodyTransform", legs.transform),
                    ("_bodyDestination", Build.Object("Body Destination", root.transform, -0.5f, 0.5f).transform),
                    ("_meatMask", meatMask));
            });
            return Build.MicroGame("MeatGrinder", prefab, game =>
            {
                // gameScreenIndex is set only on some games (MeatGrinder, Octopus, Rat and Skewer
                // use 4). The others leave it as it is.
                game.gameScreenIndex = 4;
                game.Action = "GRIND!";
                game.WinText = "MINCED";
                game.LoseText = "UNGROUND";
                game.Time = 5;
            });
        }

        // Set the microwave's timer to the recipe's time with Move Horizontal and leave it there.
        public static MicroGame Microwave()
        {
            GameObject prefab = Host.Prefab("Microwave", root =>
            {
                // The Food renderer built below is a child of this object, so it shares the
                // microwave's transform. The Recipe Food renderer hangs under the root instead.
                GameObject microwave = Build.Object("Microwave", root.transform);
                Build.Renderer(microwave);
                // One timer label is used twice: as _microwaveText, and through its GameObject as
                // the host of _microwaveTextSquish. It starts at 0:00, in minutes:seconds form.
                TextMeshProUGUI timerText = Build.Child<TextMeshProUGUI>(root.transform, "Timer Text");
                timerText.text = "0:00";
                // _randMinute (0, 1) and _randSecond (10, 45) are passed as Vector2 pairs.
                // _timerUpdateWaitTime 0.08, _holdTime 0.5 and _timerSpeedUp 5 are the timer's
                // settings. The component gets three blank food sprites and the two food
                // renderers.
                Build.Add<MG_Microwave>(root,
                    ("_snd", Build.Sounds(root.transform, "done", "donepress", "press")),
                    ("_microwaveText", timerText),
                    ("_recipeText", Build.Child<TextMeshProUGUI>(root.transform, "Recipe Text")),
                    ("_microwaveTextSquish", timerText.gameObject.AddComponent<Squishy3D>()),
                    ("_microwaveSquish", microwave.AddComponent<Squishy3D>()),
                    ("_randMinute", new Vector2(0, 1)),
                    ("_randSecond", new Vector2(10, 45)),
                    ("_timerUpdateWaitTime", 0.08f),
                    ("_holdTime", 0.5f),
                    ("_timerSpeedUp", 5),
                    ("_foodSprites", new List<Sprite> { Build.Sprite(), Build.Sprite(), Build.Sprite() }),
                    ("_foodLocations", new List<SpriteRenderer> { Build.Renderer(Build.Object("Food", microwave.transform)), Build.Renderer(Build.Object("Recipe Food", root.transform, 3, 2)) }));
            });
            return Build.MicroGame("Microwave", prefab, game =>
            {
                game.Action = "HEAT IT UP!";
                game.WinText = "DING!";
                game.LoseText = "UNDERCOOKED";
                game.Time = 6;
            });
        }

        // Nosferatu's cards: sort each drawn card (Move Horizontal to choose, Move Vertical -1 to drop) onto the stack of its first letter.
        public static MicroGame NosferatuBoss()
        {
            // The card prefab is built first, because the main prefab below hands it to
            // MG_NosferatuBoss as _cardPrefab. A SortingGroup on the root makes Unity sort the
            // face, back and highlight as one unit against other cards.
            GameObject card = Host.Prefab("NosferatuBoss Card", root =>
            {
                GameObject face = Build.Object("Face", root.transform);
                GameObject highlight = Build.Object("Highlight", root.transform);
                // The highlight starts hidden. The component receives it as a GameObject, so it
                // can be switched with SetActive.
                highlight.SetActive(false);
                Build.Add<MG_NosferatuBoss_Card>(root,
                    ("_flipSpeed", 8f),
                    ("_rend", Build.Renderer(face)),
                    ("_back", Build.Object("Back", root.transform)),
                    ("_squish", face.AddComponent<Squishy3D>()),
                    ("_highlight", highlight),
                    ("_sortGroup", root.AddComponent<UnityEngine.Rendering.SortingGroup>()),
                    ("Shake", face.AddComponent<ShakeScript>()));
            });
            GameObject prefab = Host.Prefab("NosferatuBoss", root =>
            {
                List<Sprite> sprites = new List<Sprite>();
                // The six names come in pairs sharing a first letter (bat/blood, coffin/cape,
                // garlic/grave). That gives three first letters, the same as the number of stacks
                // built below.
                foreach (string name in new[] { "bat", "blood", "coffin", "cape", "garlic", "grave" })
                {
                    Sprite sprite = Build.Sprite();
                    sprite.name = name;
                    sprites.Add(sprite);
                }
                MG_NosferatuBoss_Stack[] stacks = new MG_NosferatuBoss_Stack[3];
                for (int i = 0; i < stacks.Length; i++)
                {
                    // The x values i * 3 - 3 place the stacks at -3, 0 and 3, each at y -2.
                    // Build.Add returns each stack component into the array.
                    stacks[i] = Build.Add<MG_NosferatuBoss_Stack>(Build.Object("Stack " + i, root.transform, i * 3 - 3, -2));
                }
                Transform[] deck = new Transform[4];
                for (int i = 0; i < deck.Length; i++)
                {
                    // The four deck cards differ only in the second value: 2, 2.05, 2.10 and 2.15,
                    // a thin visual pile. They are passed as bare transforms in _fakeStack.
                    deck[i] = Build.Object("Deck Card " + i, root.transform, 5, 2 + i * 0.05f).transform;
                    Build.Renderer(deck[i].gameObject);
                }
                // Eyes hangs under the Nosferatu object, so it follows that object's transform.
                GameObject nosferatu = Build.Object("Nosferatu", root.transform, 0, 2);
                Build.Add<MG_NosferatuBoss>(root,
                    ("_sprites", sprites.ToArray()),
                    ("_cardPrefab", card),
                    ("_cardStacks", stacks),
                    ("_fakeStack", deck),
                    ("_eyes", Build.Object("Eyes", nosferatu.transform).transform),
                    ("_snd", Build.Sounds(root.transform, "draw card", "card down")));
            });
            return Build.MicroGame("NosferatuBoss", prefab, game =>
            {
                game.gameScreenIndex = 3;
                game.Action = "SORT HIS CARDS!";
                game.WinText = "ALL SORTED";
                game.LoseText = "MIXED UP";
                // At 20 this limit is far above the 4 to 6 of the other games here. It comes with
                // UsesHealth and IsBoss.
                game.Time = 20;
                game.UsesHealth = true;
                game.IsBoss = true;
            });
        }

        // Cut the octopus' tentacles: Move Horizontal picks a side, Move Vertical slashes.
        public static MicroGame Octopus()
        {
            // Blood is built first, then the tentacle that takes it as _bloodSplatter, then the
            // octopus that takes the tentacle as _tentaclePrefab. Each step needs the one before.
            GameObject blood = Host.Prefab("Octopus Blood", root => Build.Renderer(root));
            GameObject tentacle = Host.Prefab("Octopus Tentacle", root =>
            {
                // Every tentacle instance starts from this local position of (0, -0.5) on its
                // prefab root.
                root.transform.localPosition = new Vector3(0, -0.5f);
                GameObject pivot = Build.Object("pivot", root.transform);
                BoxCollider2D hit = pivot.AddComponent<BoxCollider2D>();
                hit.isTrigger = true;
                // The offset of (-2, 0) matches the arm's position under the same pivot. The 1.5
                // by 1 trigger therefore covers the arm art and turns with the pivot.
                hit.offset = new Vector2(-2, 0);
                hit.size = new Vector2(1.5f, 1);
                GameObject arm = Build.Object("Tentacle", pivot.transform, -2, 0);
                Build.Renderer(arm);
                // The component sits on the tentacle root, while its collider and art sit on the
                // pivot it receives as _pivot.
                Build.Add<MG_Octopus_Tentacle>(root,
                    ("_pivot", pivot.transform),
                    ("_fallSpeed", 5f),
                    ("_scaleSpeed", 8f),
                    ("_squish", arm.AddComponent<Squishy3D>()),
                    ("_sway", arm.AddComponent<SwayScript>()),
                    ("_bloodSplatter", blood),
                    ("_timeUntilHit", 0.3f));
            });
            GameObject prefab = Host.Prefab("Octopus", root =>
            {
                Build.Renderer(Build.Object("Octopus", root.transform, 0, 1));
                GameObject knife = Build.Object("Knife", root.transform);
                // Unity reports 2D trigger contacts only when a collider in the pair has a
                // Rigidbody2D, and the tentacle triggers have none. This body lets the knife's 0.5
                // by 0.5 edge detect them, and being kinematic keeps gravity and forces from
                // moving it.
                knife.AddComponent<Rigidbody2D>().isKinematic = true;
                BoxCollider2D edge = knife.AddComponent<BoxCollider2D>();
                edge.isTrigger = true;
                edge.size = new Vector2(0.5f, 0.5f);
                GameObject blade = Build.Object("Blade", knife.transform);
                Build.Renderer(blade);
                // _knifeHitAngleZ 45 and _knifeDestinationX 2 are the knife's values, and
                // _tentaclesToCut is 4. _mgKnife is added to the knife object itself, alongside
                // its collider.
                Build.Add<MG_Octopus>(root,
                    ("_snd", Build.Sounds(root.transform, "move", "chop")),
                    ("_knife", knife.transform),
                    ("_knifeMoveSpeed", 12f),
                    ("_knifeHitAngleZ", 45f),
                    ("_knifeDestinationX", 2f),
                    ("_knifeSquish", blade.AddComponent<Squishy3D>()),
                    ("_tentaclePrefab", tentacle),
                    ("_tentaclesToCut", 4),
                    ("_mgKnife", knife.AddComponent<MG_Octopus_Knife>()));
            });
            return Build.MicroGame("Octopus", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "CUT!";
                game.WinText = "CALAMARI";
                game.LoseText = "TOO MANY ARMS";
                game.Time = 6;
            });
        }

        // Throw planks under the desk (Move Horizontal -1) when the swinging hand is level with it.
        public static MicroGame RaiseDesk()
        {
            // Build.Lerper gets the board, the numbers 10 and 15, and two named target transforms.
            // Both targets sit 5.5 left of the plank root, and "fail" also sits 4 lower.
            GameObject plank = Host.Prefab("RaiseDesk Plank", root =>
            {
                GameObject board = Build.Object("Board", root.transform);
                Build.Renderer(board);
                Build.Lerper(board, 10, 15,
                    ("pos", Build.Object("pos", root.transform, -5.5f).transform),
                    ("fail", Build.Object("fail", root.transform, -5.5f, -4).transform));
            });
            GameObject prefab = Host.Prefab("RaiseDesk", root =>
            {
                // The art and the Under Desk collider share Desk Pivot. Moving or turning
                // _deskPivot therefore carries the target along with the art.
                GameObject desk = Build.Object("Desk", root.transform, -3, -2);
                GameObject deskPivot = Build.Object("Desk Pivot", desk.transform);
                GameObject deskArt = Build.Object("Desk Art", deskPivot.transform);
                Build.Renderer(deskArt);
                GameObject target = Build.Object("Under Desk", deskPivot.transform);
                target.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 2.4f);
                // The loss wall is a 1 by 20 collider at x -5, covering a tall strip beside the
                // desk.
                GameObject loss = Build.Object("Loss Wall", root.transform, -5);
                loss.AddComponent<BoxCollider2D>().size = new Vector2(1, 20);
                // Both colliders are put on layer 8. _microgameLayer below is 1 << 8 = 256, a mask
                // with only layer 8 set, so changing one means changing the other.
                target.layer = loss.layer = 8;
                // The hand renderer sits on Hand Pivot, a child of Arm at x 3. Plank Spawn is a
                // child of the hand, so the spawn point follows its swing.
                GameObject hand = Build.Object("Hand Pivot", Build.Object("Arm", root.transform, 3).transform);
                Build.Renderer(hand);
                // The game needs three raises, with _throwWaitTime 0.3 between throws. The plank
                // prefab and both pivots are wired in here.
                Build.Add<MG_RaiseDesk>(root,
                    ("_plankSpawnPos", Build.Object("Plank Spawn", hand.transform).transform),
                    ("_plankPrefab", plank),
                    ("_deskPivot", deskPivot.transform),
                    ("_handPivot", hand.transform),
                    ("_raisesNeeded", 3),
                    ("_throwWaitTime", 0.3f),
                    ("_shake", deskArt.AddComponent<ShakeScript>()),
                    ("_squish", deskArt.AddComponent<Squishy3D>()),
                    ("_snd", Build.Sounds(root.transform, "throw", "hit")),
                    ("_microgameLayer", (LayerMask)(1 << 8)));
            });
            return Build.MicroGame("RaiseDesk", prefab, game =>
            {
                game.gameScreenIndex = 2;
                game.Action = "RAISE THE DESK!";
                game.WinText = "HIGHER!";
                game.LoseText = "MISSED";
                game.Time = 6;
            });
        }

        // Turn the rat on the spit (Move Vertical) until its three spots are roasted in the flame below.
        public static MicroGame Rat()
        {
            GameObject prefab = Host.Prefab("Rat", root =>
            {
                GameObject rat = Build.Object("Rat", root.transform);
                GameObject body = Build.Object("Rat Body", rat.transform);
                // There are eight burn points, one every PI / 4 radians (45 degrees). At i = 2 the
                // angle is PI / 2, which gives cos 0 and sin 1. Every point's last two values
                // (cos, sin) lie on a unit circle, while the first value stays 0.
                MG_Rat_BurnPoint[] points = new MG_Rat_BurnPoint[8];
                for (int i = 0; i < points.Length; i++)
                {
                    float angle = i * Mathf.PI / 4;
                    // Each point hangs under the rat transform, so rotating _ratTransform carries
                    // all eight around it. The rat transform is also passed as _ratCenter.
                    GameObject point = Build.Object("Burn Point " + i, rat.transform, 0, Mathf.Cos(angle), Mathf.Sin(angle));
                    GameObject spot = Build.Object("Spot", point.transform);
                    GameObject check = Build.Object("Check", point.transform);
                    // The check mark starts hidden. The spot carries the renderer, shake and
                    // squish given to the burn point.
                    check.SetActive(false);
                    points[i] = Build.Add<MG_Rat_BurnPoint>(point,
                        ("_yDistance", 0.7f),
                        ("_burnTime", 0.3f),
                        ("_targetColor", Color.black),
                        ("_doneCheckMark", check),
                        ("_ratCenter", rat.transform),
                        ("_shake", spot.AddComponent<ShakeScript>()),
                        ("_squish", spot.AddComponent<Squishy3D>()),
                        ("_rend", Build.Renderer(spot)));
                    // Each point is deactivated after its component is added, so no point shows at
                    // start. MG_Rat holds all eight in _burnPoints.
                    point.SetActive(false);
                }
                // _rotAcc 720 and _rotDampen 3 are the rat's rotation values. The body gets a
                // SkinnedMeshRenderer, not a SpriteRenderer from Build.Renderer.
                Build.Add<MG_Rat>(root,
                    ("_snd", Build.Sounds(root.transform, "done", "cookloop")),
                    ("_rotAcc", 720f),
                    ("_rotDampen", 3f),
                    ("_ratTransform", rat.transform),
                    ("_burnPoints", points),
                    ("_rend", body.AddComponent<SkinnedMeshRenderer>()),
                    ("_squish", body.AddComponent<Squishy3D>()));
            });
            return Build.MicroGame("Rat", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "ROAST!";
                game.WinText = "CRISPY";
                game.LoseText = "RAW";
                game.Time = 6;
            });
        }

        // Saw through the neck: each new direction pushed is a stroke.
        public static MicroGame Saw()
        {
            // The splat prefab comes first because MG_Saw takes it as _splatPrefab. Its renderer
            // is on a child that the component receives as _rot.
            GameObject splat = Host.Prefab("Saw Splat", root =>
            {
                GameObject rot = Build.Object("Splat", root.transform);
                Build.Renderer(rot);
                Build.Add<MG_Saw_Splat>(root, ("_rot", rot.transform));
            });
            GameObject prefab = Host.Prefab("Saw", root =>
            {
                // The saw pivot is nested under Saw Rig at x -2, so the pivot's movement is
                // measured relative to that rig.
                GameObject pivot = Build.Object("Saw Pivot", Build.Object("Saw Rig", root.transform, -2).transform);
                GameObject saw = Build.Object("Saw", pivot.transform);
                Build.Renderer(saw);
                // Head hangs under Neck at y 1. Its art is a separate child carrying the shake, so
                // _head and the shaken art are different transforms.
                GameObject head = Build.Object("Head", Build.Object("Neck", root.transform, 0, 1).transform);
                GameObject headArt = Build.Object("Head Art", head.transform);
                Build.Renderer(headArt);
                // _targetX 3, _impulse 0.25, _headScale 0.1 and _sawHeight 0.3 are the saw's
                // tuning values. _shakes is an array holding one entry.
                Build.Add<MG_Saw>(root,
                    ("_targetX", 3f),
                    ("_impulse", 0.25f),
                    ("_headScale", 0.1f),
                    ("_sawHeight", 0.3f),
                    ("_sawPivot", pivot.transform),
                    ("_saw", saw.transform),
                    ("_shakes", new[] { headArt.AddComponent<ShakeScript>() }),
                    ("_head", head.transform),
                    ("_splatPrefab", splat),
                    ("_snd", Build.Sounds(root.transform, "saw", "headpop")));
            });
            return Build.MicroGame("Saw", prefab, game =>
            {
                game.Action = "SAW!";
                game.WinText = "OFF WITH IT";
                game.LoseText = "STILL ATTACHED";
                game.Time = 5;
            });
        }

        // Sign the paper: the Move axes drive the pen, which inks the screen-sized sheet; signing until time-out wins.
        public static MicroGame Signing()
        {
            GameObject prefab = Host.Prefab("Signing", root =>
            {
                // The texture is 1920 by 1080 pixels. Sprite.Create's rect must fit inside the
                // texture, so resizing one means resizing the rect too. The pivot of (0.5, 0.5)
                // centres the sheet on Signature.
                Texture2D sheet = new Texture2D(1920, 1080);
                SpriteRenderer drawRend = Build.Object("Signature", root.transform).AddComponent<SpriteRenderer>();
                drawRend.sprite = UnityEngine.Sprite.Create(sheet, new Rect(0, 0, 1920, 1080), new Vector2(0.5f, 0.5f));
                GameObject pen = Build.Object("Pen", root.transform, -2, -1);
                Build.Renderer(pen);
                // The pen transform and the renderer whose sprite is the sheet are passed together
                // with the black ink colour. _drawSpeed is 0.05 and _signingVolume 0.8, with a
                // single "signing" sound.
                Build.Add<MG_Signing>(root,
                    ("_snd", Build.Sounds(root.transform, "signing")),
                    ("_squish", pen.AddComponent<Squishy3D>()),
                    ("_drawRend", drawRend),
                    ("_drawCol", Color.black),
                    ("_penPos", pen.transform),
                    ("_drawSpeed", 0.05f),
                    ("_signingVolume", 0.8f));
            });
            return Build.MicroGame("Signing", prefab, game =>
            {
                game.Action = "SIGN!";
                game.WinText = "SIGNED";
                game.Time = 4;
                // Like Zombiewall, this is a time trial.
                game.IsTimeTrial = true;
            });
        }

        // Skewer three eyeballs: Move Horizontal slides the skewer, Move Vertical -1 stabs.
        public static MicroGame Skewer()
        {
            GameObject prefab = Host.Prefab("Skewer", root =>
            {
                List<Transform> eyeballs = new List<Transform>();
                List<Transform> spots = new List<Transform>();
                // Five spots at x = i * 1.5 - 3 give -3, -1.5, 0, 1.5 and 3, all at y -1. Only
                // three eyeballs are made for them.
                for (int i = 0; i < 5; i++)
                {
                    spots.Add(Build.Object("Eyeball Spot " + i, root.transform, i * 1.5f - 3, -1).transform);
                }
                for (int i = 0; i < 3; i++)
                {
                    // The eyeballs are created under the root, not under the spots. Each has a 0.4
                    // radius collider and an MG_Eyeball.
                    GameObject eyeball = Build.Object("eyeball " + i, root.transform);
                    eyeball.AddComponent<CircleCollider2D>().radius = 0.4f;
                    Build.Renderer(eyeball);
                    eyeball.AddComponent<MG_Eyeball>();
                    eyeballs.Add(eyeball.transform);
                }
                // MG_EyeSkewer receives both lists: three eyeball transforms and five spots.
                Build.Add<MG_EyeSkewer>(root, ("_eyeballs", eyeballs), ("_eyeballLocations", spots));
                GameObject skewer = Build.Object("Skewer", root.transform, 0, 3);
                // As with the octopus knife, a kinematic body lets the trigger tip register
                // contacts with the eyeball colliders. The tip is 0.3 by 1, 1.5 below the skewer,
                // which starts at y 3.
                skewer.AddComponent<Rigidbody2D>().isKinematic = true;
                BoxCollider2D tip = skewer.AddComponent<BoxCollider2D>();
                tip.isTrigger = true;
                tip.offset = new Vector2(0, -1.5f);
                tip.size = new Vector2(0.3f, 1);
                GameObject art = Build.Object("Skewer Art", skewer.transform);
                Build.Renderer(art);
                List<GameObject> skewered = new List<GameObject>();
                for (int i = 0; i < 3; i++)
                {
                    // The three skewered eyeballs sit under the art at -1.5, -1.0 and -0.5 and
                    // start hidden. They are handed over as _eyeballSprites, one per eyeball made
                    // above.
                    skewered.Add(Build.Object("Skewered Eyeball " + i, art.transform, 0, -1.5f + i * 0.5f));
                    Build.Renderer(skewered[i]);
                    skewered[i].SetActive(false);
                }
                // _clampX 4, _downY 0, _speed 200, _dampen 20 and _skewSpeed 30 are the skewer's
                // movement values. Its sound is built under the skewer, not under the root.
                Build.Add<MG_Skewer>(skewer,
                    ("_snd", Build.Sounds(skewer.transform, "skew")),
                    ("_speed", 200f),
                    ("_dampen", 20f),
                    ("_sway", art.AddComponent<SwayScript>()),
                    ("_squish", art.AddComponent<Squishy3D>()),
                    ("_clampX", 4f),
                    ("_downY", 0f),
                    ("_skewSpeed", 30f),
                    ("_eyeballSprites", skewered));
            });
            return Build.MicroGame("Skewer", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "SKEWER!";
                game.WinText = "KEBAB";
                game.LoseText = "EYES ON YOU";
                game.Time = 6;
            });
        }

        // Stamp each tax form (Move Vertical -1), then file it: red rectangles right, green ellipses left.
        public static MicroGame Taxes()
        {
            GameObject prefab = Host.Prefab("Taxes", root =>
            {
                // One rectangle sprite and one ellipse sprite are created, and every form receives
                // these same two instances.
                Sprite rectangle = Build.Sprite(), ellipse = Build.Sprite();
                MG_Taxes_Form[] forms = new MG_Taxes_Form[3];
                for (int i = 0; i < forms.Length; i++)
                {
                    // The last value steps 0, 0.01 and 0.02, so the three forms stacked at one
                    // spot do not share a depth.
                    GameObject form = Build.Object("Form " + i, root.transform, 0, 0, i * 0.01f);
                    GameObject paper = Build.Object("Paper", form.transform);
                    Build.Renderer(paper);
                    GameObject mark = Build.Object("Stamp Mark", form.transform);
                    // The mark starts hidden. The Shape renderer below is its child, so the shape
                    // is hidden with it.
                    mark.SetActive(false);
                    forms[i] = Build.Add<MG_Taxes_Form>(form,
                        ("_stamp", Build.Renderer(mark)),
                        ("_squish", paper.AddComponent<Squishy3D>()),
                        ("_push", 30f),
                        ("_dampen", 4f),
                        ("_redColor", Color.red),
                        ("_greenColor", Color.green),
                        ("_shake", paper.AddComponent<ShakeScript>()),
                        ("_rectangleSprite", rectangle),
                        ("_ellipseSprite", ellipse),
                        ("_shapeSR", Build.Renderer(Build.Object("Shape", mark.transform))));
                }
                // The stamp starts at y 5, the hand pivot at y -4, and the folders at x -4 and 4.
                // Each folder gets its own squish and shake.
                GameObject stamp = Build.Object("Stamp", root.transform, 0, 5);
                GameObject handPivot = Build.Object("Hand Pivot", root.transform, 0, -4);
                GameObject hand = Build.Object("Hand", handPivot.transform);
                GameObject left = Build.Object("Left Folder", root.transform, -4, -2);
                GameObject right = Build.Object("Right Folder", root.transform, 4, -2);
                Build.Renderer(stamp);
                Build.Renderer(hand);
                Build.Renderer(left);
                Build.Renderer(right);
                Build.Add<MG_Taxes>(root,
                    ("_snd", Build.Sounds(root.transform, "Stamp", "paper")),
                    ("_stamp", stamp.transform),
                    ("_hand", hand.transform),
                    ("_handPivot", handPivot.transform),
                    ("_stampSquish", stamp.AddComponent<Squishy3D>()),
                    ("_handSquish", hand.AddComponent<Squishy3D>()),
                    ("_forms", forms),
                    ("_folderSquishLeft", left.AddComponent<Squishy3D>()),
                    ("_folderSquishRight", right.AddComponent<Squishy3D>()),
                    ("_folderShakeLeft", left.AddComponent<ShakeScript>()),
                    ("_folderShakeRight", right.AddComponent<ShakeScript>()));
            });
            return Build.MicroGame("Taxes", prefab, game =>
            {
                game.Action = "FILE YOUR TAXES!";
                game.WinText = "FILED";
                game.LoseText = "AUDITED";
                game.Time = 6;
            });
        }

        // Push the trolley: mash Move Horizontal to pump the gauge past its mark and hold it there until the push is charged.
        public static MicroGame Trolley()
        {
            GameObject prefab = Host.Prefab("Trolley", root =>
            {
                // Cam Pivot parents the trolley, the arm pivot and the speedlines, so moving
                // _camPivot carries all three. The gauge pivot below hangs under the root instead.
                GameObject camPivot = Build.Object("Cam Pivot", root.transform);
                GameObject trolley = Build.Object("Trolley", camPivot.transform, 2, -1);
                Build.Renderer(trolley);
                Animation anim = trolley.AddComponent<Animation>();
                // With playAutomatically off, neither clip plays on its own. The two clips are
                // registered under the names in the loop.
                anim.playAutomatically = false;
                foreach (string clip in new[] { "trolleyanim", "trolleyanimpush" })
                {
                    anim.AddClip(new AnimationClip { name = clip, length = 1 }, clip);
                }
                GameObject armPivot = Build.Object("Arm Pivot", camPivot.transform, -1, 0);
                GameObject arm = Build.Object("Arm", armPivot.transform, 1, 0);
                GameObject speedlines = Build.Object("Speedlines", camPivot.transform);
                // The speedlines start hidden and are passed as a GameObject.
                speedlines.SetActive(false);
                // The gauge goes to -180 degrees, and the arm to 30 (or 60 at max power).
                // _pumpPower is 0.25 with _pumpDampen 1, and _minPumpValueForMaxPower is 0.6.
                // _pumpPowerMultiplierRange runs from 1 down to 0.5.
                Build.Add<MG_Trolley>(root,
                    ("_armPivot", armPivot.transform),
                    ("_guagePivot", Build.Object("Gauge Pivot", root.transform, -3, 3).transform),
                    ("_maxGuageAngle", -180f),
                    ("_maxArmAngle", 30f),
                    ("_armMaxPowerAngle", 60f),
                    ("_pumpDampen", 1f),
                    ("_pumpPower", 0.25f),
                    ("_minPumpValueForMaxPower", 0.6f),
                    ("_pumpPowerMultiplierRange", new Vector2(1, 0.5f)),
                    ("_armShake", arm.AddComponent<ShakeScript>()),
                    ("_speedlines", speedlines),
                    ("_camPivot", camPivot.transform),
                    ("_armRends", new[] { Build.Renderer(arm) }),
                    ("_chargeSpeed", 1f),
                    ("_trolleyShake", trolley.AddComponent<ShakeScript>()),
                    ("_chargeColor", Color.red),
                    ("_trolleyAnim", anim),
                    ("_snd", Build.Sounds(root.transform, "charge", "pump", "freezeframe", "slam in air", "push gently")));
            });
            return Build.MicroGame("Trolley", prefab, game =>
            {
                game.Action = "PUSH!";
                game.LoseText = "NO PUSH";
                game.Time = 5;
            });
        }

        // Hold the wall: Move Horizontal moves the gunner, Move Vertical -1 shoots the zombie below back; survive until time-out.
        public static MicroGame Zombiewall()
        {
            GameObject zombie = Host.Prefab("Zombiewall Zombie", root =>
            {
                // Each zombie starts at y -5, between _minY -6 and _loseY 1. Its root is on layer
                // 8 with a 1 by 1.5 collider.
                root.transform.localPosition = new Vector3(0, -5);
                root.layer = 8;
                root.AddComponent<BoxCollider2D>().size = new Vector2(1, 1.5f);
                GameObject body = Build.Object("Body", root.transform);
                Build.Renderer(body);
                // _speed 100, _impact 20 and _dampen 5 drive the zombie's movement.
                // _maxDistanceToLastZombie is 2 and _randXWidth is 3.
                Build.Add<MG_Zombiewall_Zombie>(root,
                    ("_speed", 100f),
                    ("_impact", 20f),
                    ("_dampen", 5f),
                    ("_minY", -6f),
                    ("_loseY", 1f),
                    ("_maxDistanceToLastZombie", 2f),
                    ("_shake", body.AddComponent<ShakeScript>()),
                    ("_sway", body.AddComponent<SwayScript>()),
                    ("_randXWidth", 3f),
                    ("_snd", Build.Sounds(root.transform, "popup", "hurt")));
            });
            GameObject prefab = Host.Prefab("Zombiewall", root =>
            {
                // The wall sits at y 1.5, between the zombies' start and the gunner at y 3.
                Build.Renderer(Build.Object("Wall", root.transform, 0, 1.5f));
                GameObject gunner = Build.Object("Gunner", root.transform, 0, 3);
                GameObject bodyPivot = Build.Object("Body Pivot", gunner.transform);
                GameObject body = Build.Object("Body", bodyPivot.transform);
                Build.Renderer(body);
                // The muzzle flash starts hidden, offset 0.25 right and 0.5 below the gunner, and
                // is passed as a GameObject.
                GameObject flash = Build.Object("Flash", gunner.transform, 0.25f, -0.5f);
                flash.SetActive(false);
                // _zombies holds the one zombie prefab. _layer is 1 << 8, the mask matching the
                // layer set on that prefab's root. _speed 200, _width 4 and _dampen 20 are the
                // gunner's values.
                Build.Add<MG_Zombiewall>(root,
                    ("_snd", Build.Sounds(root.transform, "walk", "shoot")),
                    ("_gunner", gunner.transform),
                    ("_speed", 200f),
                    ("_width", 4f),
                    ("_flash", flash),
                    ("_dampen", 20f),
                    ("_bodyPivot", bodyPivot.transform),
                    ("_sway", body.AddComponent<SwayScript>()),
                    ("_zombies", new[] { zombie }),
                    ("_layer", (LayerMask)(1 << 8)));
            });
            return Build.MicroGame("Zombiewall", prefab, game =>
            {
                game.Action = "HOLD THE WALL!";
                game.WinText = "HELD";
                game.LoseText = "OVERRUN";
                game.Time = 6;
                // As a time trial, the game has a win text and a lose text, unlike Signing.
                game.IsTimeTrial = true;
            });
        }
    }
}
