using GamePlayer;
using Melnero.MicroGames;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

public class InterrogateTests
{
    private static string Shown => Build.Get<TMPro.TextMeshProUGUI>(DialogueScript.MicroGameInstance, "_text").text;

    // Plays the chef's case (set up to take the right clue on any line if anyLine) up to his second line.
    private static void Start(string collectedClue, bool anyLine = false)
    {
        Game.Start();
        // The clue is collected before the case starts, so it is in the suitcase.
        MainCameraScript.Instance.GameInfo.SetClue(collectedClue, true);
        MicrogameController.MicroGameMessage = "chef";
        MicroGame interrogate = Microgames.Interrogate();
        // The flag is set on the prefab's first interrogation before Play, so the case that plays
        // has it.
        Build.Set(Build.Get<System.Array>(interrogate.Prefab.GetComponent<MG_Interrogate>(), "_interrogations").GetValue(0), "canPressOnAnyLine", anyLine);
        Game.Play(interrogate);
        Next("Click the gavel on a lie, then show the clue that proves it");
        Next("I was cooking in the galley all evening");
    }

    // Waits for the text, lets it type out and goes on with Confirm.
    private static void Next(string text)
    {
        // The failure message is the text shown, to tell what came instead.
        Assert.True(Host.RunUntil(() => Shown == text, 5), Shown);
        Host.Run(1.5f);
        Game.Player.Press("Confirm");
        Host.Step();
    }

    private static void Click(string name)
    {
        CursorObject target = null;
        // Waits until the object exists and can be clicked. The lambda leaves target holding the
        // last one found.
        Assert.True(Host.RunUntil(() => (target = GameObject.Find(name)?.GetComponent<CursorObject>()) && target.IsClickable, 5), name);
        // The cursor moves by the whole offset in one step. The axes are then zeroed so it stays
        // over the target.
        Vector3 move = target.transform.position - Game.Controller.Cursor.transform.position;
        Game.Player.SetAxis("Mouse Horizontal", move.x);
        Game.Player.SetAxis("Mouse Vertical", move.y);
        Game.Player.Press("Mouse Click");
        Host.Step();
        Game.Player.SetAxis("Mouse Horizontal", 0);
        Game.Player.SetAxis("Mouse Vertical", 0);
        Host.Step();
    }

    // Objects to the line shown and presents the suitcase's first clue.
    private static void ObjectAndPresentFirstClue()
    {
        Click("Gavel");
        Next("Are you sure about that");
        Click("Suitcase Button");
        Click("Clue 1");
    }

    [Fact]
    public void TestimonyEndingWithNoObjectionLosesIt()
    {
        Start("ticket");
        Next("I never set foot on the deck after dinner");
        Next("Ask anyone in the kitchen");
        Next("Something in the suitcase could have caught that lie");
        // Confirming past the last line with no objection loses.
        Assert.Equal(GameState.Lost, Game.RunUntilOver(2));
    }

    [Fact]
    public void ACaseTakingTheRightClueOnAnyLineIsWonOnALineNotMarkedCorrect()
    {
        Start("ticket", true);
        Next("I never set foot on the deck after dinner");
        // The objection is made on the second line, which is not the one marked correct.
        ObjectAndPresentFirstClue();
        Assert.Equal(GameState.Won, Game.RunUntilOver(5));
    }

    // On the cruise deck, the clue picked up there is in the suitcase when the chef's talk plays his case after its line;
    // the talk goes on by the result: lost with the apron, won with the ticket.
    [Fact]
    public void TheChefsTalkOnTheDeckIsLostWithTheApronFoundThereAndWonWithTheTicket()
    {
        PlacesTests.Load(GamePlayer.Scenes.CruiseDeck);
        PlacesTests.Use("BURNT APRON", "Move Horizontal", -1);
        PlacesTests.Read("FOUND: BURNT APRON");
        PlacesTests.Use("Chef", "Move Horizontal", 1);
        PlacesTests.Read("I NEVER LEFT THE GALLEY, PROVE ME WRONG IN COURT!");
        Next("Click the gavel on a lie, then show the clue that proves it");
        Next("I was cooking in the galley all evening");
        ObjectAndPresentFirstClue();
        Next("What does that have to do with anything");
        PlacesTests.Read("THE CHEF WALKS FREE.");
        Assert.Equal(GameState.Lost, MicrogameController.LastGameState);

        PlacesTests.Use("DECK PARTY TICKET", "Move Horizontal", -1);
        PlacesTests.Read("FOUND: DECK PARTY TICKET");
        PlacesTests.Use("Chef", "Move Horizontal", 1);
        PlacesTests.Read("I NEVER LEFT THE GALLEY, PROVE ME WRONG IN COURT!");
        // On the second try the instructions line is not shown again, so the talk goes straight to
        // his testimony.
        Next("I was cooking in the galley all evening");
        ObjectAndPresentFirstClue();
        Next("Your ticket to the deck party says otherwise");
        PlacesTests.Read("ALL RIGHT, I WAS ON THE DECK.");
        Assert.Equal(GameState.Won, MicrogameController.LastGameState);
        Assert.Empty(Host.Errors);
    }
}
