/*
 * Builds talking NPCs, the dialogue line that plays a tape, and the picture overlay with the
 * posters that open it. Npc first makes an interactable. NpcLook then adds an NPCScript under a
 * pivot hierarchy. It fills that script's private category and colour setup arrays through
 * reflection on its nested types. Npc then calls Randomize and wires the talk sway and the
 * turn-to-player events. ImageOverlay returns the UIDisplayImage that Poster needs, so the overlay
 * must be built before any poster that shows it.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace GamePlayer
{
    // NPCs (their look picked per category and colour, turning to the player while talking) and image overlays.
    public static partial class Scenes
    {
        // An NPC to talk to: its look picked as the designer's Randomize button does, from the
        // body, head, eyes and hat sprites of its category, coloured by its colour category's mode.
        public static NPCScript Npc(string name, Transform parent, Vector3 position, NPCScript.Category category, string color, params (string field, object value)[] interact)
        {
            InteractableScript interactable = Interactable(name, parent, position, interact);
            // NpcLook must run before Randomize, because it is what sets the category, colour and
            // sprite fields on the NPCScript.
            NPCScript npc = NpcLook(interactable.gameObject, category, color);
            npc.Randomize();
            // The interactable is handed the same SwayScript that NpcLook put on the Talk Pivot,
            // read back from the NPC by field name.
            Build.Set(interactable, "_customTalkSway", Build.Get<SwayScript>(npc, "_talkSway"));
            // The listeners are persistent, so the NPC faces the player when talking starts and
            // turns back when it ends.
            Build.Get<UnityEvent>(interactable, "_onInteract").AddPersistentListener(npc.TurnToPlayer);
            Build.Get<UnityEvent>(interactable, "_onInteractEnd").AddPersistentListener(npc.TurnToDefault);
            return npc;
        }

        // An NPC's look: the sprites of every category and the colour modes, on pivots that flip, squish and talk.
        public static NPCScript NpcLook(GameObject gameObject, NPCScript.Category category, string color)
        {
            // Flip Pivot holds Squish, which holds Talk Pivot. The body sits under Squish, and
            // head, eyes and hat sit under Talk Pivot. So flipping moves everything, and only the
            // head parts follow the talk sway.
            Transform flipPivot = Build.Object("Flip Pivot", gameObject.transform).transform;
            Transform squish = Build.Object("Squish", flipPivot).transform;
            Transform talkPivot = Build.Object("Talk Pivot", squish).transform;
            // TotalScale starts at 0, so the head stays still until something raises it.
            SwayScript talkSway = Build.Add<SwayScript>(talkPivot.gameObject, ("TotalScale", 0f));

            Type categoryType = typeof(NPCScript).GetNestedType("CategorySetups", BindingFlags.NonPublic);
            // The setups array has one slot per Category value, and each setup is stored at the
            // index of its enum value cast to int.
            Array categories = Array.CreateInstance(categoryType, Enum.GetValues(typeof(NPCScript.Category)).Length);
            foreach (NPCScript.Category each in Enum.GetValues(typeof(NPCScript.Category)))
            {
                GameObject[] bodies = new GameObject[2];
                for (int i = 0; i < bodies.Length; i++)
                {
                    // Each category gets two body prefabs, and each sprite is named after its
                    // prefab. Body 0 has its Head Point at height 1 and body 1 at height 1.2,
                    // because of 1 + i * 0.2.
                    bodies[i] = Host.Prefab(each + " body " + i, body =>
                    {
                        Build.Renderer(body).sprite.name = body.name;
                        Build.Object("Head Point", body.transform, 0, 1 + i * 0.2f);
                    });
                }
                // Fields of the private setup type are set by name; heads, eyes and hats are two
                // named blank sprites each.
                categories.SetValue(Build.New(categoryType, ("category", each), ("bodies", bodies),
                    ("heads", NpcSprites(each + " head")), ("eyes", NpcSprites(each + " eyes")), ("hats", NpcSprites(each + " hat"))), (int)each);
            }

            Type colorType = typeof(NPCScript).GetNestedType("ColorSetups", BindingFlags.NonPublic);
            Type colorCategory = typeof(NPCScript).GetNestedType("ColorCategory", BindingFlags.NonPublic);
            Type mode = typeof(NPCScript).GetNestedType("ColorMode", BindingFlags.NonPublic);
            Type trioType = typeof(NPCScript).GetNestedType("ThreeColorSetup", BindingFlags.NonPublic);
            Array colors = Array.CreateInstance(colorType, Enum.GetValues(colorCategory).Length);
            foreach (object each in Enum.GetValues(colorCategory))
            {
                string eachName = each.ToString();
                object trios = Build.New(typeof(NPCScript).GetNestedType("ThreeColorCollection", BindingFlags.NonPublic));
                Array trioArray = Array.CreateInstance(trioType, 2);
                // Every colour category gets the same two trios: black/red/yellow and
                // blue/white/green.
                trioArray.SetValue(Build.New(trioType, ("line", Color.black), ("fill", Color.red), ("detail", Color.yellow)), 0);
                trioArray.SetValue(Build.New(trioType, ("line", Color.blue), ("fill", Color.white), ("detail", Color.green)), 1);
                Build.Set(trios, "Value", trioArray);
                // The Quest/Temple test runs first, so a name that starts with School and ends
                // with Quest gets NoColoring. Only the remaining School names get NPCHueColoring,
                // and everything else gets NPCThreeColors.
                colors.SetValue(Build.New(colorType, ("category", each),
                    ("colorMode", Enum.Parse(mode, eachName.EndsWith("Quest") || eachName == "Temple" ? "NoColoring" : eachName.StartsWith("School") ? "NPCHueColoring" : "NPCThreeColors")),
                    ("color", Color.Lerp(Color.red, Color.blue, Convert.ToInt32(each) / 7f)),
                    ("threeColorsCol", trios)), Convert.ToInt32(each));
            }

            // The colour string must name a ColorCategory value, otherwise Enum.Parse throws. The
            // three materials are created from shaders looked up by name.
            return Build.Add<NPCScript>(gameObject,
                ("_category", category),
                ("_color", Enum.Parse(colorCategory, color)),
                ("_categories", categories),
                ("_colors", colors),
                ("_flipPivot", flipPivot),
                ("_squish", squish.gameObject.AddComponent<Squishy3D>()),
                ("_talkSway", talkSway),
                ("_body", Build.Renderer(Build.Object("Body", squish))),
                ("_head", Build.Renderer(Build.Object("Head", talkPivot))),
                ("_eyes", Build.Renderer(Build.Object("Eyes", talkPivot))),
                ("_hat", Build.Renderer(Build.Object("Hat", talkPivot))),
                ("_talkPivot", talkPivot),
                ("_npcHueColorMaterial", new Material(Shader.Find("NPC Hue"))),
                ("_noColoringMaterial", new Material(Shader.Find("Sprites/Default"))),
                ("_threeColorMaterial", new Material(Shader.Find("NPC Three Colors"))));
        }

        /// <summary>
        /// Returns two blank sprites named with the given prefix plus " 0" and " 1".
        /// </summary>
        private static Sprite[] NpcSprites(string name)
        {
            Sprite[] sprites = { Build.Sprite(), Build.Sprite() };
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].name = name + " " + i;
            }
            return sprites;
        }

        // A line after which a tape plays (with its message: the case or clue it is about); the next line depends on whether it was won.
        public static DialogueChunk TapeChunk(string text, Melnero.MicroGames.MicroGame tape, string message, string onWin, string onLose)
        {
            DialogueChunk chunk = Chunk(text);
            // The tape starts once the line's text is done, and its message travels with it.
            chunk.extraOptions.doMicrogameAfterText = tape;
            chunk.extraOptions.MicroGameMessage = message;
            chunk.extraOptions.bgmVolume = 0.5f;
            // Each outcome branch holds exactly one line, built with no parent.
            chunk.extraOptions.dialogueOnWin = Build.Child<ExtraDialogue>(null, "On Win", ("Dialogue", Chunks(Chunk(onWin))));
            chunk.extraOptions.dialogueOnLose = Build.Child<ExtraDialogue>(null, "On Lose", ("Dialogue", Chunks(Chunk(onLose))));
            return chunk;
        }

        // A picture over the screen (a poster, a note): shown by an event, closed with Confirm.
        public static UIDisplayImage ImageOverlay(Transform parent)
        {
            GameObject overlay = Build.Object("Image Overlay", parent);
            GameObject image = Build.Object("Image", overlay.transform);
            image.AddComponent<UnityEngine.UI.Image>().sprite = Build.Sprite();
            CanvasGroup group = overlay.AddComponent<CanvasGroup>();
            // Alpha 0 keeps the overlay invisible until it is displayed.
            group.alpha = 0;
            UIDisplayImage display = null;
            // The component is assigned inside the callback given to Host.Build. The method
            // returns whatever the callback has stored by the time Host.Build returns, and until
            // then display is null.
            Host.Build(() => display = Build.Add<UIDisplayImage>(overlay,
                ("_image", image.transform),
                ("_group", group),
                ("_hideSound", Build.Sounds(overlay.transform, "hide image").GetComponentInChildren<AudioSource>())));
            return display;
        }

        // Something in the world that shows its picture when used.
        public static InteractableScript Poster(string name, Transform parent, Vector3 position, UIDisplayImage overlay)
        {
            InteractableScript poster = Interactable(name, parent, position,
                ("_type", InteractType(1)));
            // The lambda captures the overlay built by ImageOverlay and shows it with true.
            Build.Get<UnityEvent>(poster, "_event").AddPersistentListener(() => overlay.DisplayImage(true));
            return poster;
        }
    }
}
