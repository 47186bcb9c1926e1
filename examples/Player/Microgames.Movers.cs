/*
 * Builds the microgames whose outcome comes from moving objects and their physics contacts, each
 * as a Host.Prefab callback wrapped by Build.MicroGame. The helpers at the end form a chain: Body
 * gives an object a kinematic Rigidbody2D, a trigger circle and a sprite, Mover adds
 * MoveableObjectScript on top, OnTouch adds a RemoteBodyScript and returns its trigger-enter event
 * so a game method can listen, and Animated gives an AnimatedScript named one-frame animations.
 * Nested data types such as MG_Defuse's Wire are found by reflection and filled with Build.New.
 * Objects copied at run time, such as bullets, fruit and mushrooms, are built as separate prefabs
 * before the main one and passed in as fields, while TempleSalt keeps its fish template inside the
 * main prefab.
 */
using System;
using System.Linq;
using System.Reflection;
using Melnero.MicroGames;
using UnityEngine;

namespace GamePlayer
{
    // Microgames where the player moves an object with the Move axes (MoveableObjectScript) or whose touches decide the game.
    public static partial class Microgames
    {
        // Cut the wire the blinking light points at with the cutters.
        public static MicroGame Defuse()
        {
            GameObject prefab = Host.Prefab("Defuse", root =>
            {
                // Wire is private, so the entries go into an array of that exact type; entry i
                // pairs wire i with the indicator above it.
                Type wireType = typeof(MG_Defuse).GetNestedType("Wire", BindingFlags.NonPublic);
                Array wires = Array.CreateInstance(wireType, 3);
                for (int i = 0; i < 3; i++)
                {
                    // Wires at x = -2 + 2i, i.e. -2, 0 and 2, each with a thin 0.2 by 4.5 solid
                    // box, a "cut" animation, a squish and, 3.5 units up, a hidden indicator.
                    GameObject wire = Build.Object("Wire " + i, root.transform, -2 + 2 * i, 0.75f);
                    wire.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 4.5f);
                    Build.Renderer(wire);
                    Animated(wire, "cut");
                    wire.AddComponent<Squishy3D>();
                    GameObject indicator = Build.Object("Indicator " + i, root.transform, -2 + 2 * i, 3.5f);
                    Build.Renderer(indicator);
                    indicator.SetActive(false);
                    wires.SetValue(Build.New(wireType, ("wire", wire), ("indicator", indicator)), i);
                }
                GameObject explosion = Build.Object("Explosion", root.transform);
                explosion.SetActive(false);
                // The cutter is a Mover at (0, -3) with a 0.3 trigger circle and speed 5; the
                // AnimatedScript holding its "close" animation is what _cutter receives.
                GameObject cutter = Mover("Cutter", root.transform, 0, -3, 0.3f, 5);
                cutter.AddComponent<Squishy3D>();
                MG_Defuse game = Build.Add<MG_Defuse>(root,
                    ("_wires", wires),
                    ("_explosion", explosion),
                    ("_cutter", Animated(cutter, "close")),
                    ("_indicatorBlack", Build.Object("Indicator Black", root.transform, 0, 4)));
                Build.Sounds(root.transform, "cut", "explode");
                // A trigger enter on the cutter calls OnCutWire through the RemoteBodyScript that
                // OnTouch adds.
                OnTouch(cutter).AddPersistentListener(game.OnCutWire);
            });
            return Build.MicroGame("Defuse", prefab, game =>
            {
                game.Action = "DEFUSE!";
                game.WinText = "DEFUSED";
                game.LoseText = "KABOOM";
                game.Time = 5;
            });
        }

        // Hold the garlic in Nosferatu's way each time he dashes at the trophy.
        public static MicroGame Garlic()
        {
            GameObject prefab = Host.Prefab("Garlic", root =>
            {
                // Trophy and Pivot both sit at (0, -1), so Nosferatu, at -7 along the pivot's
                // local x, starts 7 units to the trophy's side along whatever direction the pivot
                // faces.
                GameObject trophy = Build.Object("Trophy", root.transform, 0, -1);
                Build.Renderer(trophy);
                GameObject pivot = Build.Object("Pivot", root.transform, 0, -1);
                // Nosferatu's trigger circle has no body of its own; the listener for touches is
                // on the garlic, whose Body has the kinematic Rigidbody2D.
                GameObject nosferatu = Build.Object("Nosferatu", pivot.transform, -7, 0);
                nosferatu.AddComponent<CircleCollider2D>().isTrigger = true;
                // Sway, shake and sprite go on Body, a child, so they move the picture relative to
                // Nosferatu's own position.
                GameObject body = Build.Object("Body", nosferatu.transform);
                Build.Renderer(body);
                // Garlic is a Mover at (0, -3.5) with radius 0.4 and speed 6.
                GameObject garlic = Mover("Garlic", root.transform, 0, -3.5f, 0.4f, 6);
                MG_Garlic game = Build.Add<MG_Garlic>(root,
                    ("_nosSway", body.AddComponent<SwayScript>()),
                    ("_nosShake", body.AddComponent<ShakeScript>()),
                    ("_pivot", pivot.transform),
                    ("_nosferatu", nosferatu.transform),
                    ("_trophySquish", trophy.AddComponent<Squishy3D>()),
                    ("_garlicSquish", garlic.AddComponent<Squishy3D>()),
                    ("_snd", Build.Sounds(root.transform, "approach", "block")),
                    ("_speedRange", new Vector2(2.5f, 3.5f)),
                    ("_pause", 0.5f),
                    ("_pauseDistance", -4f),
                    ("_targetDistance", -1f),
                    ("_angleRange", new Vector2(-15, 15)),
                    ("_returnSpeed", 6f),
                    ("_runSpeed", 9f),
                    ("_stepOffsetRange", new Vector2(0.3f, 0.1f)));
                // A trigger enter on the garlic calls OnGarlicCol.
                OnTouch(garlic).AddPersistentListener(game.OnGarlicCol);
            });
            // Screen index 4, the same as every Temple game in this file, with IsTimeTrial set.
            return Build.MicroGame("Garlic", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "PROTECT!";
                game.WinText = "REPELLED";
                game.LoseText = "STOLEN";
                game.Time = 5;
                game.IsTimeTrial = true;
            });
        }

        // Shoot down the flying sandwiches with the fork (Move Horizontal) and move it out of their way.
        public static MicroGame LivingFood()
        {
            // Both bullet prefabs are made before the main prefab so they can be passed in: the
            // player's has initial velocity 8, acceleration 20 and lifetime 1, the enemies' -3, 3
            // and 3.
            GameObject playerBullet = LivingFoodBullet("LivingFood Bullet", true, 8, 20, 1);
            GameObject enemyBullet = LivingFoodBullet("LivingFood Enemy Bullet", false, -3, 3, 3);
            GameObject prefab = Host.Prefab("LivingFood", root =>
            {
                // The fork sits 6 units left of Fork Pivot with a kinematic body, a 1.2 by 0.4
                // trigger box and MoveableObjectScript at speed 5; its sprite is on a child, so
                // the shake moves only the picture.
                GameObject forkPivot = Build.Object("Fork Pivot", root.transform);
                GameObject fork = Build.Object("fork", forkPivot.transform, -6, 0);
                fork.AddComponent<Rigidbody2D>().isKinematic = true;
                BoxCollider2D forkCollider = fork.AddComponent<BoxCollider2D>();
                forkCollider.size = new Vector2(1.2f, 0.4f);
                forkCollider.isTrigger = true;
                Build.Add<MoveableObjectScript>(fork, ("_speed", 5f));
                GameObject forkSprite = Build.Object("Sprite", fork.transform);
                // Each level object groups its sandwiches, all firing the same enemy bullet
                // prefab: level 0 has (8, 0) and (10.5, 0.5), both with fire rate 0; level 1 has
                // (9, 0) at fire rate 2 and (12, -0.5) at 0.
                GameObject[] levels =
                {
                    Build.Object("Level 0", root.transform),
                    Build.Object("Level 1", root.transform),
                };
                Sandwich(levels[0].transform, 8, 0, 0, enemyBullet);
                Sandwich(levels[0].transform, 10.5f, 0.5f, 0, enemyBullet);
                Sandwich(levels[1].transform, 9, 0, 2, enemyBullet);
                Sandwich(levels[1].transform, 12, -0.5f, 0, enemyBullet);
                // Levels are hidden only after their sandwiches are built, then handed over as
                // _levels.
                levels.ForEach(x => x.SetActive(false));
                // The bullet pivot is a child 0.8 units along the fork's x axis, so it moves with
                // the fork.
                Build.Add<MG_LivingFood>(root,
                    ("_snd", Build.Sounds(root.transform, "shoot", "fire", "death", "hurt", "receive damage")),
                    ("_fork", fork.AddComponent<Squishy3D>()),
                    ("_bulletPivot", Build.Object("Bullet Pivot", fork.transform, 0.8f, 0).transform),
                    ("_bulletPrefab", playerBullet),
                    ("_createBulletDelay", 0.1f),
                    ("_forkPivot", forkPivot.transform),
                    ("_forkRend", Build.Renderer(forkSprite)),
                    ("_forkShake", forkSprite.AddComponent<ShakeScript>()),
                    ("_levels", levels));
            });
            return Build.MicroGame("LivingFood", prefab, game =>
            {
                game.Action = "FIGHT!";
                game.WinText = "BON APPETIT";
                game.LoseText = "EATEN";
                game.Time = 6;
                game.IsTimeTrial = true;
            });
        }

        /// <summary>
        /// One bullet prefab for either side: a kinematic body, a 0.25 trigger circle and a sprite
        /// child with renderer and squish; only initVel, acceleration, lifeTime and playerBullet
        /// differ between the two calls.
        /// </summary>
        private static GameObject LivingFoodBullet(string name, bool playerBullet, float initVel, float acceleration, float lifeTime)
        {
            return Host.Prefab(name, bullet =>
            {
                bullet.AddComponent<Rigidbody2D>().isKinematic = true;
                CircleCollider2D collider = bullet.AddComponent<CircleCollider2D>();
                collider.radius = 0.25f;
                collider.isTrigger = true;
                GameObject sprite = Build.Object("Sprite", bullet.transform);
                Build.Add<MG_LivingFood_Bullet>(bullet,
                    ("_initVel", initVel),
                    ("_acceleration", acceleration),
                    ("_fadeSpeed", 5f),
                    ("_lifeTime", lifeTime),
                    ("_canShootDelay", 0.15f),
                    ("_rend", Build.Renderer(sprite)),
                    ("_squish", sprite.AddComponent<Squishy3D>()),
                    ("_playerBullet", playerBullet));
            });
        }

        /// <summary>
        /// A sandwich at (x, y) in its level: kinematic body, a trigger box of default size, and a
        /// sprite child with renderer, shake and squish; every sandwich has health 2, amplitude
        /// 0.3, frequency 3 and speed 2.5, and its bullet spawn is 0.8 units to its left, the side
        /// facing the fork at x = -6.
        /// </summary>
        private static void Sandwich(Transform level, float x, float y, float fireRate, GameObject bulletPrefab)
        {
            GameObject sandwich = Build.Object("Sandwich", level, x, y);
            sandwich.AddComponent<Rigidbody2D>().isKinematic = true;
            sandwich.AddComponent<BoxCollider2D>().isTrigger = true;
            GameObject sprite = Build.Object("Sprite", sandwich.transform);
            Build.Add<MG_LivingFood_Sandwich>(sandwich,
                ("_amplitude", 0.3f),
                ("_frequency", 3f),
                ("_speed", 2.5f),
                ("_fireRate", fireRate),
                ("_health", 2),
                ("_rends", new[] { Build.Renderer(sprite) }),
                ("_shake", sprite.AddComponent<ShakeScript>()),
                ("_squish", sprite.AddComponent<Squishy3D>()),
                ("_bulletPrefab", bulletPrefab),
                ("_bulletSpawnPos", Build.Object("Bullet Spawn", sandwich.transform, -0.8f, 0).transform));
        }

        // Swim the shark onto every fish.
        public static MicroGame Shark()
        {
            GameObject prefab = Host.Prefab("Shark", root =>
            {
                // The shark is a Mover at (-5, 0) with a 0.6 trigger circle and speed 6.
                GameObject shark = Mover("Shark", root.transform, -5, 0, 0.6f, 6);
                MG_Shark_Fish[] fishes = new MG_Shark_Fish[3];
                for (int i = 0; i < fishes.Length; i++)
                {
                    // Fish at x 2 and y = 2i - 2, i.e. -2, 0 and 2, each with its own kinematic
                    // body and a 0.3 trigger circle; sprite, squish and "dead" animation go on the
                    // Flip child.
                    GameObject fish = Build.Object("Fish " + i, root.transform, 2, 2 * i - 2);
                    Rigidbody2D rb = fish.AddComponent<Rigidbody2D>();
                    rb.isKinematic = true;
                    CircleCollider2D collider = fish.AddComponent<CircleCollider2D>();
                    collider.radius = 0.3f;
                    collider.isTrigger = true;
                    GameObject flip = Build.Object("Flip", fish.transform);
                    Build.Renderer(flip);
                    flip.AddComponent<Squishy3D>();
                    // _rb is the body made just above; _center (1, 0) and _edges (4, 2.5) are the
                    // same for every fish.
                    fishes[i] = Build.Add<MG_Shark_Fish>(fish,
                        ("_speed", 1.5f),
                        ("_edges", new Vector2(4, 2.5f)),
                        ("_center", new Vector2(1, 0)),
                        ("_flip", flip.transform),
                        ("_anim", Animated(flip, "dead")),
                        ("_rb", rb));
                }
                MG_Shark game = Build.Add<MG_Shark>(root,
                    ("_snd", Build.Sounds(root.transform, "eat", "move")),
                    ("_squish", shark.AddComponent<Squishy3D>()),
                    ("_fishes", fishes));
                // A trigger enter on the shark calls OnChomp.
                OnTouch(shark).AddPersistentListener(game.OnChomp);
            });
            return Build.MicroGame("Shark", prefab, game =>
            {
                game.Action = "EAT!";
                game.WinText = "FULL";
                game.LoseText = "HUNGRY";
                game.Time = 6;
            });
        }

        // Move each highlighted bone onto its outline.
        public static MicroGame Skeleton()
        {
            GameObject prefab = Host.Prefab("Skeleton", root =>
            {
                MG_Skeleton_Piece[] pieces = new MG_Skeleton_Piece[4];
                for (int i = 0; i < pieces.Length; i++)
                {
                    // Row i puts outline and bone at y = 2.5 - 1.7i, i.e. 2.5, 0.8, -0.9 and -2.6,
                    // outlines at x 2 and bones at x -6, so each bone starts level with its own
                    // outline.
                    GameObject outline = Build.Object("Outline " + i, root.transform, 2, 2.5f - 1.7f * i);
                    Build.Renderer(outline);
                    // The outline's 0.6 box is solid, not a trigger, and has no body of its own.
                    outline.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
                    GameObject bone = Mover("Bone " + i, root.transform, -6, 2.5f - 1.7f * i, 0.3f, 7);
                    // The bone is built as a Mover, but its MoveableObjectScript starts disabled
                    // and the whole bone is hidden at the end of the row.
                    bone.GetComponent<MoveableObjectScript>().enabled = false;
                    Build.Child<SwayScript>(bone.transform, "Sway");
                    // _rend is the renderer Body put on the bone and _target the outline of the
                    // same row; _highlight gets a separate sprite.
                    pieces[i] = Build.Add<MG_Skeleton_Piece>(bone,
                        ("_highlight", Build.Sprite()),
                        ("_rend", bone.GetComponent<SpriteRenderer>()),
                        ("_squish", bone.AddComponent<Squishy3D>()),
                        ("_target", outline));
                    bone.SetActive(false);
                }
                Build.Add<MG_Skeleton>(root,
                    ("_snd", Build.Sounds(root.transform, "assembly", "move")),
                    ("_pieces", pieces));
            });
            return Build.MicroGame("Skeleton", prefab, game =>
            {
                game.Action = "ASSEMBLE!";
                game.WinText = "ASSEMBLED";
                game.LoseText = "IN PIECES";
                game.Time = 7;
            });
        }

        // Keep the screen in front of the man while he walks his path.
        public static MicroGame TempleBitter()
        {
            GameObject prefab = Host.Prefab("TempleBitter", root =>
            {
                // Two paths, each a parent whose Point children come in creation order: path 0
                // goes (-5, -1), (0, 2), (5, -1), path 1 goes (-5, -1), (0, -3), (5, 1), and both
                // start where the man is placed.
                Transform[] paths = { Build.Object("Path 0", root.transform).transform, Build.Object("Path 1", root.transform).transform };
                foreach ((int path, float x, float y) in new[] { (0, -5, -1), (0, 0, 2), (0, 5, -1), (1, -5, -1), (1, 0, -3), (1, 5, 1) })
                {
                    Build.Object("Point", paths[path], x, y);
                }
                // Man holds Flip, which holds Body; sprite, sway, shake and squish live on Body,
                // and Flip is handed over separately as _manFlip.
                GameObject man = Build.Object("Man", root.transform, -5, -1);
                GameObject flip = Build.Object("Flip", man.transform);
                GameObject body = Build.Object("Body", flip.transform);
                Build.Renderer(body);
                // MoveableObjectScript at speed 6 is added and disabled in one statement; the game
                // reaches it through _screen.
                GameObject screen = Build.Object("Screen", root.transform, 0, -4);
                Build.Renderer(screen);
                Build.Add<MoveableObjectScript>(screen, ("_speed", 6f)).enabled = false;
                // Flowers at (6, -1), one unit past the x where both paths end.
                GameObject flowers = Build.Object("Flowers", root.transform, 6, -1);
                // Screen Target is a child of Man, 0.5 units above him, so it follows him along
                // the path.
                Build.Add<MG_TempleBitter>(root,
                    ("_snd", Build.Sounds(root.transform, "hide", "walk", "win", "loss")),
                    ("_speed", 0.25f),
                    ("_positionSets", paths),
                    ("_maxDistance", new Vector2(1.5f, 1.5f)),
                    ("_screen", screen.GetComponent<MoveableObjectScript>()),
                    ("_man", man.transform),
                    ("_manSway", body.AddComponent<SwayScript>()),
                    ("_manShake", body.AddComponent<ShakeScript>()),
                    ("_flowersSquish", flowers.AddComponent<Squishy3D>()),
                    ("_screenTarget", Build.Object("Screen Target", man.transform, 0, 0.5f).transform),
                    ("_manFlip", flip.transform),
                    ("_manSquish", body.AddComponent<Squishy3D>()));
            });
            return Build.MicroGame("TempleBitter", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "HIDE HIM!";
                game.WinText = "UNSEEN";
                game.LoseText = "SPOTTED";
                game.Time = 7;
                game.IsTimeTrial = true;
            });
        }

        // Slash (Move Vertical down) every fish while it is out of the water.
        public static MicroGame TempleSalt()
        {
            GameObject prefab = Host.Prefab("TempleSalt", root =>
            {
                // The sound manager is made first because the fish template below takes it as
                // _snd.
                SoundManagerScript snd = Build.Sounds(root.transform, "whoosh", "hit", "jump out", "jump in");
                // Sword at (0, 4) with Sword Pivot at its origin; the blade under the pivot has a
                // kinematic body and a 14 by 3 trigger box that starts disabled.
                GameObject swordPivot = Build.Object("Sword Pivot", Build.Object("Sword", root.transform, 0, 4).transform);
                GameObject blade = Build.Object("Blade", swordPivot.transform);
                blade.AddComponent<Rigidbody2D>().isKinematic = true;
                BoxCollider2D swordCol = blade.AddComponent<BoxCollider2D>();
                swordCol.size = new Vector2(14, 3);
                swordCol.isTrigger = true;
                swordCol.enabled = false;
                Build.Renderer(blade);
                // The fish to copy: active under an inactive holder, so that its copies play while it does not.
                GameObject templates = Build.Object("Fish Templates", root.transform);
                templates.SetActive(false);
                GameObject fish = Build.Object("Fish", templates.transform);
                GameObject pivot = Build.Object("Pivot", fish.transform);
                // The fish's body sits 2.5 units along the pivot's x axis, so turning Pivot moves
                // it on a circle of radius 2.5.
                GameObject body = Build.Object("Body", pivot.transform, 2.5f, 0);
                CircleCollider2D fishCol = body.AddComponent<CircleCollider2D>();
                fishCol.isTrigger = true;
                // Cut starts hidden and holds the back and front halves, while the whole-fish
                // sprite is Normal on Body.
                GameObject cut = Build.Object("Cut", body.transform);
                cut.SetActive(false);
                Build.Add<MG_TempleSalt_Fish>(fish,
                    ("_speedRange", new Vector2(80, 100)),
                    ("_minAngle", 30f),
                    ("_maxAngle", 150f),
                    ("_cutPartSpeed", 2f),
                    ("_collider", fishCol),
                    ("_pivot", pivot.transform),
                    ("_normal", Build.Renderer(Build.Object("Normal", body.transform))),
                    ("_cut", cut),
                    ("_cutBack", Build.Renderer(Build.Object("Cut Back", cut.transform))),
                    ("_cutFront", Build.Renderer(Build.Object("Cut Front", cut.transform))),
                    ("_sway", body.AddComponent<SwayScript>()),
                    ("_snd", snd));
                GameObject flash = Build.Object("Flash", root.transform);
                flash.SetActive(false);
                // Spawn positions at x = 3i - 3, i.e. -3, 0 and 3, all at y = -3; _fishPrefabs
                // holds the one template inside this prefab.
                MG_TempleSalt game = Build.Add<MG_TempleSalt>(root,
                    ("_cooldownTime", 0.5f),
                    ("_swordDown", 5f),
                    ("_swordCol", swordCol),
                    ("_positions", Enumerable.Range(0, 3).Select(i => Build.Object("Spawn " + i, root.transform, 3 * i - 3, -3).transform).ToArray()),
                    ("_fishCount", 3),
                    ("_fishDelay", 0.8f),
                    ("_fishPrefabs", new[] { fish }),
                    ("_swordPivot", swordPivot.transform),
                    ("_flash", flash));
                // A trigger enter on the blade calls OnCollideWithFish.
                OnTouch(blade).AddPersistentListener(game.OnCollideWithFish);
            });
            return Build.MicroGame("TempleSalt", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "SLASH!";
                game.WinText = "SASHIMI";
                game.LoseText = "GOT AWAY";
                game.Time = 6;
            });
        }

        // Flap the crow (Move Vertical up) up to the pomegranate without falling onto the lady.
        public static MicroGame TempleSour()
        {
            GameObject prefab = Host.Prefab("TempleSour", root =>
            {
                // The game script comes first so HitFlower can be bound right below.
                MG_TempleSour game = Build.Add<MG_TempleSour>(root);
                // The pomegranate's trigger circle keeps its default radius, and its touch is
                // reported by its own RemoteBodyScript.
                GameObject fruit = Build.Object("Pomegranate", root.transform, 0, 4);
                fruit.AddComponent<CircleCollider2D>().isTrigger = true;
                Build.Renderer(fruit);
                OnTouch(fruit).AddPersistentListener(game.HitFlower);
                // The lady at (0, -4.5) has a 3 by 1 trigger box and an MG_TempleSour_Lady with no
                // fields set.
                GameObject lady = Build.Object("Lady", root.transform, 0, -4.5f);
                BoxCollider2D ladyCol = lady.AddComponent<BoxCollider2D>();
                ladyCol.size = new Vector2(3, 1);
                ladyCol.isTrigger = true;
                Build.Renderer(lady);
                lady.AddComponent<MG_TempleSour_Lady>();
                // The crow is a Body, not a Mover, so it carries no MoveableObjectScript; its
                // script gets idle and move animations, _velAdd 0.08 and _fallSpeed 0.2.
                GameObject crow = Body("crow", root.transform, 0, -2, 0.4f);
                Build.Add<MG_TempleSour_Crow>(crow,
                    ("_snd", Build.Sounds(root.transform, "fly", "loss", "win")),
                    ("_squish", crow.AddComponent<Squishy3D>()),
                    ("_anim", Animated(crow, "idle", "move")),
                    ("_fruitSquish", fruit.AddComponent<Squishy3D>()),
                    ("_velAdd", 0.08f),
                    ("_fallSpeed", 0.2f));
            });
            return Build.MicroGame("TempleSour", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "FLY!";
                game.WinText = "SOUR!";
                game.LoseText = "SHOO";
                game.Time = 5;
            });
        }

        // Catch every launched fruit in the bowl before it falls to the floor.
        public static MicroGame TempleSweet()
        {
            // The fruit prefab is built first and passed in below. Its Rigidbody2D keeps Unity's
            // default dynamic body type, so gravity and forces act on it, and its 0.3 circle is
            // solid, not a trigger, so it can strike the bowl's solid colliders.
            GameObject fruit = Host.Prefab("TempleSweet Fruit", root =>
            {
                root.AddComponent<Rigidbody2D>();
                root.AddComponent<CircleCollider2D>().radius = 0.3f;
                Build.Renderer(root);
                Build.Add<MG_TempleSweet_Fruit>(root,
                    ("_squish", root.AddComponent<Squishy3D>()),
                    ("_xDistanceToIncreaseGrav", 1f));
            });
            GameObject prefab = Host.Prefab("TempleSweet", root =>
            {
                Build.Sounds(root.transform, "shoot", "catch", "miss");
                // The bowl is kinematic and moved by MoveableObjectScript at speed 9; its collider
                // parts are children without bodies of their own, so Unity attaches them to the
                // bowl's Rigidbody2D.
                GameObject bowl = Build.Object("Bowl", root.transform, 0, -2);
                bowl.AddComponent<Rigidbody2D>().isKinematic = true;
                Build.Renderer(bowl);
                Build.Add<MoveableObjectScript>(bowl, ("_speed", 9f));
                // Bottom, 2.4 by 0.5 at the centre, spans y -0.25 to 0.25; each wall, 0.5 by 1.7
                // at x ±1.2 and y 0.6, spans y -0.25 to 1.45, so walls and bottom share their
                // lower edge and form a cup open at the top.
                foreach ((string name, float x, float y, float width, float height) in new[] { ("Bottom", 0, 0, 2.4f, 0.5f), ("Left", -1.2f, 0.6f, 0.5f, 1.7f), ("Right", 1.2f, 0.6f, 0.5f, 1.7f) })
                {
                    Build.Object(name, bowl.transform, x, y).AddComponent<BoxCollider2D>().size = new Vector2(width, height);
                }
                // The floor is a 40 by 1 trigger at y = -6.5, below the bowl and spawn points.
                GameObject floor = Build.Object("Floor", root.transform, 0, -6.5f);
                BoxCollider2D floorCol = floor.AddComponent<BoxCollider2D>();
                floorCol.size = new Vector2(40, 1);
                floorCol.isTrigger = true;
                // Fruit come from two points at (±1.5, 2.5); the force and delay ranges are passed
                // as Vector2 pairs, and _fruitCount is 3.
                Build.Add<MG_TempleSweet>(root,
                    ("_xForceRange", new Vector2(-2.5f, 2.5f)),
                    ("_yForceRange", new Vector2(3, 5)),
                    ("_delayRange", new Vector2(0.8f, 1.2f)),
                    ("_fruitCount", 3),
                    ("_spawnPoints", new[] { Build.Object("Spawn Left", root.transform, -1.5f, 2.5f).transform, Build.Object("Spawn Right", root.transform, 1.5f, 2.5f).transform }),
                    ("_fruitPrefabs", new[] { fruit }),
                    ("_bowlSquish", bowl.AddComponent<Squishy3D>()));
            });
            return Build.MicroGame("TempleSweet", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "CATCH!";
                game.WinText = "SWEET";
                game.LoseText = "SPLAT";
                game.Time = 7;
                game.IsTimeTrial = true;
            });
        }

        // Touch every mushroom with the blade to slice it.
        public static MicroGame TempleUmami()
        {
            // The mushroom prefab has a trigger box on its root, with its sprite and squish on the
            // Pivot child.
            GameObject mushroom = Host.Prefab("TempleUmami Mushroom", root =>
            {
                root.AddComponent<BoxCollider2D>().isTrigger = true;
                GameObject pivot = Build.Object("Pivot", root.transform);
                Build.Renderer(pivot);
                Build.Add<MG_TempleUmami_Mushroom>(root,
                    ("_squish", pivot.AddComponent<Squishy3D>()),
                    ("_pivot", pivot.transform),
                    ("_fallSpeed", 6f),
                    ("_arcHeight", 1f));
            });
            GameObject prefab = Host.Prefab("TempleUmami", root =>
            {
                // The blade is a Mover at (0, -3.5) with radius 0.3 and speed 7.
                Mover("Blade", root.transform, 0, -3.5f, 0.3f, 7);
                // Four spawn points, written as (x, y) pairs and turned into transforms: (-4, 2),
                // (-1.5, -1), (1.5, 2) and (4, -1); _maxMushrooms is 3.
                Build.Add<MG_TempleUmami>(root,
                    ("_snd", Build.Sounds(root.transform, "cut")),
                    ("_spawnLocations", new[] { (-4f, 2f), (-1.5f, -1f), (1.5f, 2f), (4f, -1f) }
                        .Select(p => Build.Object("Spawn", root.transform, p.Item1, p.Item2).transform).ToList()),
                    ("_mushroomPrefab", mushroom),
                    ("_maxMushrooms", 3));
            });
            return Build.MicroGame("TempleUmami", prefab, game =>
            {
                game.gameScreenIndex = 4;
                game.Action = "SLICE!";
                game.WinText = "UMAMI";
                game.LoseText = "TOO SLOW";
                game.Time = 6;
            });
        }

        // An object the player moves with the Move axes.
        private static GameObject Mover(string name, Transform parent, float x, float y, float radius, float speed)
        {
            // Body first, then MoveableObjectScript with its _speed, so every mover has the
            // kinematic body, trigger and sprite.
            GameObject mover = Body(name, parent, x, y, radius);
            Build.Add<MoveableObjectScript>(mover, ("_speed", speed));
            return mover;
        }

        // A kinematic body with a round trigger, so that its touches are found.
        private static GameObject Body(string name, Transform parent, float x, float y, float radius)
        {
            GameObject body = Build.Object(name, parent, x, y);
            // Kinematic, so gravity and forces leave it alone and only code moves it.
            body.AddComponent<Rigidbody2D>().isKinematic = true;
            // The trigger circle has the given radius in local units.
            CircleCollider2D collider = body.AddComponent<CircleCollider2D>();
            collider.radius = radius;
            collider.isTrigger = true;
            // The sprite goes on the body object itself, which is why Skeleton can fetch it with
            // GetComponent.
            Build.Renderer(body);
            return body;
        }

        // The trigger-enter event of a RemoteBodyScript on the object, for the prefab's listener.
        private static OnTrigger2DEvent OnTouch(GameObject gameObject)
        {
            // Each call adds a new RemoteBodyScript, so calling it twice on one object gives two
            // scripts and two events; the event comes back as the instance the field holds, so
            // listeners added to it stay on the component.
            return Build.Get<OnTrigger2DEvent>(Build.Add<RemoteBodyScript>(gameObject), "_onTriggerEnter");
        }

        // Sprite animations by name, each one blank frame.
        private static AnimatedScript Animated(GameObject gameObject, params string[] names)
        {
            // Each named animation gets a single new blank sprite as its one frame, e.g.
            // Animated(crow, "idle", "move") gives two one-frame animations; ToArray makes the
            // array the field takes.
            return Build.Add<AnimatedScript>(gameObject, ("_animations", names
                .Select(name => new AnimatedScript.SpriteAnimation { name = name, frames = new[] { Build.Sprite() } }).ToArray()));
        }
    }
}
