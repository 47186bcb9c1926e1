/*
 * Builds the courtroom microgame in code: one prefab root holds MG_Interrogate, a hidden suspect,
 * clickable gavel and suitcase buttons, a hidden suitcase with three clue slots and two page
 * buttons, and a single interrogation setup, and the finished prefab is wrapped in a MicroGame
 * asset. The cursor buttons' click and hover events are bound to MG_Interrogate, the clue slots
 * and the suitcase script, while every object those scripts need is written into their private
 * fields by name. The setup and its testimony lines are nested types, so they are created through
 * reflection and Build.New. CruiseClues supplies clue data apart from the prefab; its "ticket"
 * clue is the one the chef's setup names as proof.
 */
using System;
using System.Reflection;
using Melnero.MicroGames;
using TMPro;
using UnityEngine;
using static GamePlayer.Scenes;

namespace GamePlayer
{
    public static partial class Microgames
    {
        // The cruise clues the GameInfo asset lists (collected: FileBasedPrefs hasclue_<name> "true").
        public static GameInfo.Clue[] CruiseClues()
        {
            // Each clue gets its own blank sprite; clueName "ticket" is the same string as the
            // clueName of the chef's setup below.
            return new[]
            {
                new GameInfo.Clue { clueName = "ticket", displayName = "DECK PARTY TICKET", sprite = Build.Sprite() },
                new GameInfo.Clue { clueName = "apron", displayName = "BURNT APRON", sprite = Build.Sprite() },
            };
        }

        // The cruise's court: click the gavel on the lie in the testimony, then present the clue that proves it.
        // The case is the one named by MicrogameController.MicroGameMessage: the chef's with "chef".
        public static MicroGame Interrogate()
        {
            GameObject prefab = Host.Prefab("Interrogate", root =>
            {
                // MG_Interrogate is added first because its methods are the listener targets of
                // the buttons built below.
                MG_Interrogate game = Build.Add<MG_Interrogate>(root);
                // Game Pivot holds both the suspect and the background assigned as _bg further
                // down, and is handed to the game as _gamePivot.
                Transform gamePivot = Build.Object("Game Pivot", root.transform).transform;
                GameObject suspect = Build.Object("Chef", gamePivot, 0, 1);
                // The sprite goes on the Sway child, the object that carries SwayScript, not on
                // Chef itself; Chef starts inactive and is reached only through the setup's
                // suspect field.
                Build.Renderer(Build.Child<SwayScript>(suspect.transform, "Sway").gameObject);
                suspect.SetActive(false);
                GameObject speedLines = Build.Object("Speed Lines", root.transform);
                speedLines.SetActive(false);

                // Gavel at (-5, -2) and suitcase button at (5, -2): the gavel reports press,
                // release and hover exit, the suitcase button only its press.
                CursorObject gavel = Button("Gavel", root.transform, -5, -2);
                gavel._onClickDown.AddPersistentListener(game.OnGavelDown);
                gavel._onClickUp.AddPersistentListener(game.OnGavelUp);
                gavel._onHoverExit.AddPersistentListener(game.OnGavelHoverExit);
                CursorObject suitcaseButton = Button("Suitcase Button", root.transform, 5, -2);
                suitcaseButton._onClickDown.AddPersistentListener(game.OnClickBriefcase);

                GameObject suitcase = Build.Object("Suitcase", root.transform, 0, -1);
                GameObject clues = Build.Object("Clues", suitcase.transform);
                // Three slots side by side under Clues: x = i * 2 - 2 gives -2, 0 and 2.
                MG_Interrogate_Clue[] slots = new MG_Interrogate_Clue[3];
                for (int i = 0; i < slots.Length; i++)
                {
                    CursorObject slot = Button("Clue " + (i + 1), clues.transform, i * 2 - 2, 0);
                    // The clue script reuses the SpriteRenderer, Squishy3D and CursorObject that
                    // Button already put on the slot, so all of them stay on one object.
                    slots[i] = Build.Add<MG_Interrogate_Clue>(slot.gameObject,
                        ("_rend", slot.GetComponent<SpriteRenderer>()),
                        ("_emptySprite", Build.Sprite()),
                        ("_squish", slot.GetComponent<Squishy3D>()),
                        ("_cursorObj", slot));
                    // slots[i].OnClickClue becomes a delegate at once, so each slot's events are
                    // bound to that slot's own script and not to a shared index.
                    slot._onClickDown.AddPersistentListener(slots[i].OnClickClue);
                    slot._onHoverEnter.AddPersistentListener(slots[i].OnHoverEnter);
                    slot._onHoverExit.AddPersistentListener(slots[i].OnHoverExit);
                }
                // Clues are hidden here, and the suitcase that holds them is hidden again after
                // its script is set up.
                clues.SetActive(false);
                // Page buttons sit 4 units either side of the suitcase's centre.
                CursorObject right = Button("Page Right", suitcase.transform, 4, 0);
                CursorObject left = Button("Page Left", suitcase.transform, -4, 0);
                MG_Interrogate_Suitcase suitcaseScript = Build.Add<MG_Interrogate_Suitcase>(suitcase,
                    ("_top", Build.Renderer(Build.Object("Top", suitcase.transform, 0, 2))),
                    ("_topTarget", Build.Renderer(Build.Object("Top Target", suitcase.transform, 0, 3))),
                    ("_clueSlots", slots),
                    ("_clueParent", clues),
                    ("_buttonRight", right.gameObject),
                    ("_buttonLeft", left.gameObject));
                // Lambdas wrap ChangePage because it takes the step: +1 for the right button, -1
                // for the left.
                right._onClickDown.AddPersistentListener(() => suitcaseScript.ChangePage(1));
                left._onClickDown.AddPersistentListener(() => suitcaseScript.ChangePage(-1));
                suitcase.SetActive(false);
                GameObject displayName = Build.Object("Clue Name", root.transform, 0, -3.5f);
                TextMeshPro displayText = displayName.AddComponent<TextMeshPro>();
                displayName.SetActive(false);

                // All three lines are spoken by Chef; the second is the lie, marked below by
                // comparing each line with lines[1].
                DialogueChunk[] lines =
                {
                    Chunk("I was cooking in the galley all evening", "Chef"),
                    Chunk("I never set foot on the deck after dinner", "Chef"),
                    Chunk("Ask anyone in the kitchen", "Chef"),
                };
                // InterrogationSetup is private, so it is fetched by name, and the array is made
                // with that exact element type because Set can only store an array the
                // _interrogations field accepts; an object[] would be rejected.
                Type setupType = typeof(MG_Interrogate).GetNestedType("InterrogationSetup", BindingFlags.NonPublic);
                Array setups = Array.CreateInstance(setupType, 1);
                // One setup at index 0. Array.ConvertAll turns each dialogue line into a
                // TestimonyLine: lines[1] alone gets isCorrectLine true and a selectRightClue
                // reply, the other two an empty chunk list, while the press, wrong-clue and
                // end-of-testimony replies serve the whole case.
                setups.SetValue(Build.New(setupType,
                    ("message", "chef"),
                    ("bg", Build.Sprite()),
                    ("suspect", suspect),
                    ("clueName", "ticket"),
                    ("statements", Array.ConvertAll(lines, line => (MG_Interrogate.TestimonyLine)Build.New(typeof(MG_Interrogate.TestimonyLine),
                        ("line", line),
                        ("isCorrectLine", line == lines[1]),
                        ("selectRightClue", line == lines[1] ? Chunks(Chunk("Your ticket to the deck party says otherwise")) : Chunks())))),
                    ("pressDefault", Chunks(Chunk("Are you sure about that"))),
                    ("selectWrongClueDefault", Chunks(Chunk("What does that have to do with anything", "Chef"))),
                    ("endTestimonyWithClue", Chunks(Chunk("Something in the suitcase could have caught that lie"))),
                    ("endTestimonyWithoutClue", Chunks(Chunk("No proof, no case")))), 0);

                Build.Set(game, "_dialogueFirstTimeIntro", Chunks(Chunk("Click the gavel on a lie, then show the clue that proves it")));
                Build.Set(game, "_interrogations", setups);
                Build.Set(game, "_dialogueNoClues", Chunks(Chunk("The suitcase is empty")));
                Build.Set(game, "_gavelButton", gavel);
                Build.Set(game, "_suitcaseButton", suitcaseButton);
                // The BoxCollider2D that Button put on the gavel, wrapped in a one-element array.
                Build.Set(game, "_gavelCollider", new Collider2D[] { gavel.GetComponent<BoxCollider2D>() });
                // The background is a child of Game Pivot at its origin, so it moves with the
                // suspect.
                Build.Set(game, "_bg", Build.Renderer(Build.Object("Background", gamePivot)));
                Build.Set(game, "_gamePivot", gamePivot);
                Build.Set(game, "_speedLines", speedLines);
                Build.Set(game, "_suitcase", suitcaseScript);
                Build.Set(game, "_gavelSquish", gavel.GetComponent<Squishy3D>());
                Build.Set(game, "_suitcaseSquish", suitcaseButton.GetComponent<Squishy3D>());
                Build.Set(game, "_gavelHoverExitSprite", Build.Sprite());
                Build.Set(game, "_gavelDefaultSprite", Build.Sprite());
                Build.Set(game, "_gavelClickedSprite", Build.Sprite());
                Build.Set(game, "_displayName", displayText);
                // A sound manager under the root with one half-second blank clip per name.
                Build.Sounds(root.transform, "gavel sound", "tense music", "open suitcase", "pick correct item", "pick wrong item", "page turn");
            });
            // Settings run before the asset is registered: screen index 3, NoTimer, UsesCursor and
            // CanExit all set, and the win and lose texts replace the empty defaults.
            return Build.MicroGame("Interrogate", prefab, game =>
            {
                game.gameScreenIndex = 3;
                game.Action = "OBJECTION!";
                game.WinText = "CASE CLOSED";
                game.LoseText = "NOT GUILTY";
                game.NoTimer = true;
                game.UsesCursor = true;
                game.CanExit = true;
            });

            // Something the cursor clicks: a sprite, a box to hit and a squish.
            static CursorObject Button(string name, Transform parent, float x, float y)
            {
                // Being a static local function it captures nothing, and C# lets it follow the
                // return; each button is built from its arguments alone.
                GameObject button = Build.Object(name, parent, x, y);
                // The 1.5 by 1.5 box is the click area; the blank sprite itself is only 0.04 units
                // wide.
                button.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
                Build.Renderer(button);
                button.AddComponent<Squishy3D>();
                // CursorObject is added last, after the collider, renderer and Squishy3D it sits
                // beside.
                return Build.Add<CursorObject>(button);
            }
        }
    }
}
