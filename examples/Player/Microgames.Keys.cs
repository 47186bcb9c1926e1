/*
 * Builds six key-driven microgames, each as a prefab filled by a Host.Prefab callback and then
 * wrapped by Build.MicroGame with its texts and time. Private helpers hold the shared parts:
 * KeyCapOn makes one key cap, KeyComboOn a KeyCombo whose key prefab is itself made by KeyCapOn,
 * KeyInputOn a row of code-entry slots, and KeyLerperOn a TransformLerper with one target node.
 * Game logic is joined to the keys through UnityEvents held in KeyCap, KeyCombo and
 * KeyCapInputDisplay fields; Build.Get reaches each event by name and the game's method is added
 * as a persistent listener. The static import of KeyCombo.ComboKey lets key values be written as
 * bare letters such as D or J.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Melnero.MicroGames;
using UnityEngine;
using UnityEngine.Events;
using static KeyCombo.ComboKey;

namespace GamePlayer
{
    // The key microgames: key combos (KeyCombo of KeyCaps) and code entry (KeyCapInputDisplay).
    public static partial class Microgames
    {
        // Shut the door on the monster: type the door's key combo.
        public static MicroGame CloseDoor()
        {
            GameObject prefab = Host.Prefab("CloseDoor", root =>
            {
                // The monster sits at z = 1 at half scale, with its sprite on the same object.
                GameObject monster = Build.Object("Monster", root.transform, 0, 0, 1);
                monster.transform.localScale = Vector3.one * 0.5f;
                Build.Renderer(monster);
                // Door Pivot at (-2, 0) with the door sprite 2 units along its x axis, so the
                // pivot is the door's edge; with an unrotated root, turning it 70° about the
                // vertical axis puts the sprite at about (2·cos 70°, 0, -2·sin 70°) ≈ (0.68, 0,
                // -1.88) from the pivot.
                GameObject door = Build.Object("Door Pivot", root.transform, -2, 0);
                door.transform.rotation = Quaternion.Euler(0, 70, 0);
                Build.Renderer(Build.Object("Door", door.transform, 2, 0));
                // The lock renderer starts disabled, kept in _locksprite.
                SpriteRenderer lockSprite = Build.Renderer(Build.Object("Lock", root.transform));
                lockSprite.enabled = false;
                MG_CloseDoor game = Build.Add<MG_CloseDoor>(root,
                    ("_monsterTransform", monster.transform),
                    ("_doorPivot", door.transform),
                    ("_doorShutSpeed", 20f),
                    ("_monsterScaleSpeed", 0.3f),
                    ("_locksprite", lockSprite));
                // The door combo D F J K sits 3 units under the root's centre; finishing it calls
                // Win and a mistake calls Loss, both on MG_CloseDoor.
                KeyCombo combo = KeyComboOn(Build.Object("Combo", root.transform, 0, -3), D, F, J, K);
                Build.Get<UnityEvent>(combo, "_onCompleted").AddPersistentListener(game.Win);
                Build.Get<UnityEvent>(combo, "_onMistake").AddPersistentListener(game.Loss);
            });
            return Build.MicroGame("CloseDoor", prefab, game =>
            {
                game.Action = "SHUT IT!";
                game.WinText = "LOCKED";
                game.LoseText = "IT GOT IN";
                game.Time = 5;
                game.UsesHealth = true;
            });
        }

        // Shoot the zombies by typing the combo over each; shooting the vase loses.
        public static MicroGame ZombieTyping()
        {
            GameObject prefab = Host.Prefab("ZombieTyping", root =>
            {
                // Flash starts inactive, one unit above the gun at (0, -4).
                GameObject flash = Build.Object("Flash", root.transform, 0, -3);
                flash.SetActive(false);
                // Range(-1, 3) yields -1, 0 and 1, so x = i * 4 places the spawn points at -4, 0
                // and 4. ToList makes lists for the list fields; each zombie and the vase is its
                // own prefab with its own two-key combo (D R, F T and G Y for the vase), and
                // _maxZombies is 2.
                Build.Add<MG_ZombieTyping>(root,
                    ("_spawnPoints", Enumerable.Range(-1, 3).Select(i => Build.Object("Spawn", root.transform, i * 4).transform).ToList()),
                    ("_zombiePrefabs", new[] { ZombieOrVase("Zombie 1", false, D, R), ZombieOrVase("Zombie 2", false, F, T) }.ToList()),
                    ("_vasePrefabs", new[] { ZombieOrVase("Vase", true, G, Y) }.ToList()),
                    ("_maxZombies", 2),
                    ("_gunSquish", Build.Object("Gun", root.transform, 0, -4).AddComponent<Squishy3D>()),
                    ("_flash", flash));
            });
            return Build.MicroGame("ZombieTyping", prefab, game =>
            {
                game.Action = "SHOOT ZOMBIES!";
                game.WinText = "ALL DEAD";
                game.LoseText = "NOT THE VASE";
                game.Time = 5;
                game.UsesHealth = true;
            });
        }

        /// <summary>
        /// Builds one target prefab: the correct-input event goes to HitVase for the vase and to
        /// HitZombie for a zombie, and only a zombie also gets KillZombie when its whole combo is
        /// done.
        /// </summary>
        private static GameObject ZombieOrVase(string name, bool vase, params KeyCombo.ComboKey[] keys)
        {
            return Host.Prefab(name, root =>
            {
                MG_ZombieTyping_Zombie target = Build.Add<MG_ZombieTyping_Zombie>(root,
                    ("_zombieSprite", Build.Renderer(root)),
                    ("_squish", root.AddComponent<Squishy3D>()));
                // The combo floats 1.5 units above the target, whose sprite sits on the prefab
                // root.
                KeyCombo combo = KeyComboOn(Build.Object("Combo", root.transform, 0, 1.5f), keys);
                Build.Get<UnityEvent>(combo, "_onCorrectInput").AddPersistentListener(vase ? target.HitVase : target.HitZombie);
                if (!vase)
                {
                    Build.Get<UnityEvent>(combo, "_onCompleted").AddPersistentListener(target.KillZombie);
                }
            });
        }

        // Mash the key to keep the progress bar between the two cables until the time is up.
        public static MicroGame Mainframe()
        {
            GameObject prefab = Host.Prefab("Mainframe", root =>
            {
                // The bar starts at x = -3, the same value as _progressBarMin, with
                // _progressBarMax at 3.
                GameObject bar = Build.Object("Progress Bar", root.transform, -3, 0);
                Build.Renderer(bar);
                MG_Mainframe game = Build.Add<MG_Mainframe>(root,
                    ("_progressBarTransform", bar.transform),
                    ("_progressBarMin", -3f),
                    ("_progressBarMax", 3f),
                    ("_progressBarMoveSpeed", 15f),
                    ("_hitIncreaseRange", new Vector2(0.08f, 0.12f)),
                    ("_minSafeZoneRange", new Vector2(0.35f, 0.45f)),
                    ("_maxSafeZoneRange", new Vector2(0.65f, 0.75f)),
                    ("_minCableTransform", Build.Object("Min Cable", root.transform, 0, -1).transform),
                    ("_maxCableTransform", Build.Object("Max Cable", root.transform, 0, -1).transform),
                    ("_progressBarDecreaseSpeed", 0.5f));
                // A single pressable J key at (0, -3); each press calls HitKey.
                KeyCap key = KeyCapOn(Build.Object("Key", root.transform, 0, -3), J);
                Build.Get<UnityEvent>(key, "_onPress").AddPersistentListener(game.HitKey);
            });
            // No UsesHealth flag here, unlike CloseDoor and ZombieTyping.
            return Build.MicroGame("Mainframe", prefab, game =>
            {
                game.Action = "HOLD IT STEADY!";
                game.WinText = "HACKED";
                game.LoseText = "DISCONNECTED";
                game.Time = 5;
            });
        }

        // Follow the three cables from their plugs to the keys they end on and type those keys in plug order.
        public static MicroGame Cables()
        {
            // One solution per level, three keys each; each level's caps are created in solution
            // order.
            KeyCombo.ComboKey[][] solutions = { new[] { D, F, G }, new[] { J, R, H }, new[] { U, K, T } };
            GameObject prefab = Host.Prefab("Cables", root =>
            {
                // CablesLevel is private, so the levels go into an array of that exact type, as
                // the court game does with its setups.
                Type levelType = typeof(MG_Cables).GetNestedType("CablesLevel", BindingFlags.NonPublic);
                Array levels = Array.CreateInstance(levelType, solutions.Length);
                for (int i = 0; i < solutions.Length; i++)
                {
                    GameObject level = Build.Object("Level " + i, root.transform);
                    Build.Renderer(Build.Object("Cables", level.transform));
                    // All caps stand at x = 3 and y = (i + j) % 3 - 1, so each level stacks its
                    // solution in a different order. Level 0 puts D, F, G at -1, 0, 1; level 1 J
                    // at 0, R at 1, H at -1; level 2 U at 1, K at -1, T at 0.
                    KeyCap[] keys = solutions[i].Select((key, j) => KeyCapOn(Build.Object("Key", level.transform, 3, (i + j) % 3 - 1), key)).ToArray();
                    levels.SetValue(Build.New(levelType, ("_solution", keys), ("levelObject", level)), i);
                }
                MG_Cables game = Build.Add<MG_Cables>(root, ("_levels", levels));
                // One three-slot input at (-1, -3) serves every level; its slots at local x 0, 1,
                // 2 land at -1, 0 and 1, and a full field goes to OnCompleteInput.
                KeyInputOn(Build.Object("Input", root.transform, -1, -3), 3, game.OnCompleteInput);
            });
            return Build.MicroGame("Cables", prefab, game =>
            {
                game.Action = "FOLLOW THE CABLES!";
                game.WinText = "CONNECTED";
                game.LoseText = "WRONG WIRES";
                game.Time = 5;
            });
        }

        // Type the code on the card, then press the launch key so that the bomb lands on the swinging city.
        public static MicroGame NuclearCode()
        {
            GameObject prefab = Host.Prefab("NuclearCode", root =>
            {
                // The city sits 2 units up inside Outside Pivot and Aim at the same height under
                // the root; the hidden bomb and explosion are children of Aim, so they go wherever
                // Aim is moved.
                GameObject outside = Build.Object("Outside Pivot", root.transform);
                GameObject city = Build.Object("City", outside.transform, 0, 2);
                Build.Renderer(city);
                GameObject aim = Build.Object("Aim", root.transform, 0, 2);
                GameObject bomb = Build.Object("Bomb", aim.transform);
                Build.Renderer(bomb);
                bomb.SetActive(false);
                GameObject explosion = Build.Object("Explosion", aim.transform);
                explosion.SetActive(false);
                // Hand starts at (-4, -8) and carries the code keys D, U, H at local x -1, 0, 1,
                // all built with canPress false.
                GameObject hand = Build.Object("Hand", root.transform, -4, -8);
                hand.AddComponent<Squishy3D>();
                KeyCap[] code = new[] { D, U, H }.Select((key, i) => KeyCapOn(Build.Object("Code Key", hand.transform, i - 1), key, false)).ToArray();
                GameObject display = Build.Object("Display", root.transform, 0, -2);
                // The launch key K rides on Button at (4, -8) and is also built with canPress
                // false.
                GameObject button = Build.Object("Button", root.transform, 4, -8);
                KeyCap buttonKey = KeyCapOn(Build.Object("Launch Key", button.transform), K, false);
                // Each lerper node is placed under the root: the hand goes between (-4, -8) and
                // (-4, -2), the display between (0, -2) and (-4, -4), the button between (4, -8)
                // and (4, -2).
                MG_NuclearCode game = Build.Add<MG_NuclearCode>(root,
                    ("_snd", Build.Sounds(root.transform, "bomb", "explosion")),
                    ("_blastDistance", 1.5f),
                    ("_aimSpeed", Mathf.PI),
                    ("_aimWidth", 3f),
                    ("_hand", KeyLerperOn(hand, -4, -2)),
                    ("_display", KeyLerperOn(display, -4, -4)),
                    ("_button", KeyLerperOn(button, 4, -2)),
                    ("_code", code),
                    ("_buttonKey", buttonKey),
                    ("_wrongShake", display.AddComponent<ShakeScript>()),
                    ("_bomb", bomb.transform),
                    ("_explosion", explosion),
                    ("_city", city.transform),
                    ("_aimPos", aim.transform),
                    ("_outsidePivot", outside.transform));
                // The display object itself gets the three-slot input, so its slots travel with
                // it; a full field goes to CodeCompleted and a launch key press to OnButtonPress.
                KeyInputOn(display, 3, game.CodeCompleted);
                Build.Get<UnityEvent>(buttonKey, "_onPress").AddPersistentListener(game.OnButtonPress);
            });
            return Build.MicroGame("NuclearCode", prefab, game =>
            {
                game.Action = "LAUNCH!";
                game.WinText = "BOOM";
                game.LoseText = "MISSED";
                game.Time = 7;
            });
        }

        // Crack the safe: the post-its' digits sit on a 3x3 grid; press the keypad keys at the same places, in the digits' order.
        public static MicroGame CrackCode()
        {
            GameObject prefab = Host.Prefab("CrackCode", root =>
            {
                GameObject phone = Build.Object("Phone", root.transform, -4, -1);
                GameObject safe = Build.Object("Safe", root.transform, 3, 0);
                Build.Renderer(safe);
                // Post-its and keypad places share one 3 by 3 grid: index i gives x = i % 3 - 1
                // and y = 1 - i / 3 with integer division, so 0 is (-1, 1), 4 is (0, 0) and 8 is
                // (1, -1), row by row, and place i on the phone matches place i on the safe.
                // Post-its get a SpriteRenderer without a sprite, the button prefab is a separate
                // prefab with a D key cap child, and the phone's "dest" node sits 7 units below
                // its start.
                MG_CrackCode game = Build.Add<MG_CrackCode>(root,
                    ("_postItLocations", Enumerable.Range(0, 9).Select(i => Build.Object("Post-it", phone.transform, i % 3 - 1, 1 - i / 3).AddComponent<SpriteRenderer>().transform).ToList()),
                    ("_numberSprites", Enumerable.Range(0, 3).Select(i => Build.Sprite()).ToList()),
                    ("_buttonPrefab", Host.Prefab("Safe Button", button => KeyCapOn(Build.Object("Key", button.transform), D))),
                    ("_buttonLocations", Enumerable.Range(0, 9).Select(i => Build.Object("Button Place", safe.transform, i % 3 - 1, 1 - i / 3).transform).ToList()),
                    ("_phoneShake", phone.AddComponent<ShakeScript>()),
                    ("_phoneLerper", KeyLerperOn(phone, -4, -8, "dest")),
                    ("_safeSquish", safe.AddComponent<Squishy3D>()));
                // The code field sits under the safe at local (-1, -2), so its three slots fall at
                // safe x -1, 0 and 1; a full field goes to CheckPassword.
                KeyInputOn(Build.Object("Input", safe.transform, -1, -2), 3, game.CheckPassword);
            });
            return Build.MicroGame("CrackCode", prefab, game =>
            {
                game.Action = "CRACK IT!";
                game.WinText = "CRACKED";
                game.LoseText = "LOCKED OUT";
                game.Time = 6;
            });
        }

        // A key cap: a single key (pressed on its own) or, made from the key prefab, one key of a combo.
        private static KeyCap KeyCapOn(GameObject cap, KeyCombo.ComboKey key, bool canPress = true)
        {
            // Build.Sprite() runs once, so all ten entries are the same sprite; _consoleSprites
            // gets ToArray's copy, a separate array holding that same sprite.
            Sprite[] sprites = Enumerable.Repeat(Build.Sprite(), 10).ToArray();
            // The highlight child starts inactive.
            GameObject highlight = Build.Object("Highlight", cap.transform);
            highlight.SetActive(false);
            // Key and CanPress are public fields; the renderer, shake and squish all go on the cap
            // object itself.
            return Build.Add<KeyCap>(cap,
                ("Key", key),
                ("CanPress", canPress),
                ("_pressColor", Color.grey),
                ("_sprites", sprites),
                ("_consoleSprites", sprites.ToArray()),
                ("_rend", Build.Renderer(cap)),
                ("_highlight", highlight),
                ("_shake", cap.AddComponent<ShakeScript>()),
                ("_squish", cap.AddComponent<Squishy3D>()));
        }

        /// <summary>
        /// Each call makes its own key prefab through Host.Prefab, a cap set to D, and a new
        /// material on Unity's built-in Sprites/Default shader; the container is a child of the
        /// combo object and KeyOffset is 1.2.
        /// </summary>
        private static KeyCombo KeyComboOn(GameObject combo, params KeyCombo.ComboKey[] keys)
        {
            return Build.Add<KeyCombo>(combo,
                ("_combo", keys),
                ("_keyPrefab", Host.Prefab("Key Cap", cap => KeyCapOn(cap, D))),
                ("_keyContainer", Build.Object("container", combo.transform).transform),
                ("KeyOffset", 1.2f),
                ("SpriteMaterial", new Material(Shader.Find("Sprites/Default"))),
                ("DefaultColor", Color.white),
                ("ReadyHighlightColor", Color.yellow));
        }

        // The code-entry field: one slot per key; a full field goes to onComplete.
        private static KeyCapInputDisplay KeyInputOn(GameObject display, int length, UnityAction<KeyCombo.ComboKey[]> onComplete)
        {
            // Slot i sits at local x = i, so a length of 3 gives 0, 1 and 2 running right from the
            // display's origin; Cables and CrackCode place the input one unit left so the row
            // centres on its parent.
            SpriteRenderer[] slots = Enumerable.Range(0, length).Select(i => Build.Renderer(Build.Object("Slot " + i, display.transform, i))).ToArray();
            // As in KeyCapOn, one sprite repeated ten times, but here the same array goes to both
            // sprite fields.
            Sprite[] sprites = Enumerable.Repeat(Build.Sprite(), 10).ToArray();
            KeyCapInputDisplay input = Build.Add<KeyCapInputDisplay>(display,
                ("_inputRends", slots),
                ("_keySprites", sprites),
                ("_consoleKeySprites", sprites));
            // Get returns the event instance the field holds, so the listener stays on the
            // component.
            Build.Get<ComboKeyArrayEvent>(input, "_onCompleteField").AddPersistentListener(onComplete);
            return input;
        }

        // A TransformLerper with a node (default "pos") at (x, y) beside its own start ("default").
        private static TransformLerper KeyLerperOn(GameObject mover, float x, float y, string nodeName = "pos")
        {
            // The node object is named from the mover, e.g. "Hand_pos", and placed under the
            // mover's parent rather than the mover, so it stays put while the mover travels toward
            // it; both lerp speeds are 10.
            return Build.Lerper(mover, 10, 10, (nodeName, Build.Object(mover.name + "_" + nodeName, mover.transform.parent, x, y).transform));
        }
    }
}
