/*
 * Drives the restaurant scenes with simulated input: Rewired axes and presses, with frames
 * advanced through Host. It then checks the scene names, dialogue text and FileBasedPrefs keys
 * that result. Open limits the restaurant mode to one tape. Seat, TakeOrder and Click steer the
 * world cursor with the mouse axes to serve a table. Save keys written by one stage (lvl1, lvl2,
 * the recipe keys, lvl1_sequence) are what later scenes read, so some tests set them by hand to
 * reach later states of the hall. Each test ends by asserting Host.Errors stayed empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class RestaurantTests
{
    private static Rewired.Player Player => Game.Player;

    /// <summary>
    /// Name of the active scene, polled to see when a transition has finished.
    /// </summary>
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Text in the dialogue box, read from the TextMeshPro component held in DialogueScript's _text
    /// field.
    /// </summary>
    private static string Shown => Build.Get<TMPro.TextMeshProUGUI>(DialogueScript.Instance, "_text").text;

    // The restaurant mode with only the Rat among its tapes (won by turning the spit).
    private static RestaurantTable[] Open()
    {
        Game.Start();
        foreach (var tape in Scenes.CameraRig().GameInfo._microGameCollections.First(x => x.collectionName == Scenes.RestaurantCollection).microGames)
        {
            // The IncludedGame_ keys are written for every tape in the restaurant collection
            // before the scene is loaded.
            FileBasedPrefs.SetInt("IncludedGame_" + tape.name, tape.name == "Rat" ? 1 : 0);
        }
        SceneManager.LoadScene(Scenes.Restaurant);
        // SceneManager.LoadScene completes on the next frame, so one step is needed before the
        // tables can be found.
        Host.Step();
        // Sorted by x, so tables[0] is the leftmost table and tables[1] the next one to its right.
        return Object.FindObjectsOfType<RestaurantTable>().OrderBy(x => x.transform.position.x).ToArray();
    }

    // Moves the world cursor with the mouse axes onto the point (it sits where it points).
    private static void Point(Func<Vector3> target)
    {
        Transform cursor = Object.FindObjectOfType<CursorScript>().transform;
        Assert.True(Host.RunUntil(() =>
        {
            // Each frame the axes get the remaining offset clamped to length 0.25. With the target
            // 1 unit to the right, the horizontal axis starts at 0.25 and shrinks as the cursor
            // closes in, until less than 0.05 remains.
            Vector2 delta = Vector2.ClampMagnitude(target() - cursor.position, 0.25f);
            Player.SetAxis("Mouse Horizontal", delta.x);
            Player.SetAxis("Mouse Vertical", delta.y);
            return delta.magnitude < 0.05f;
        }, 3));
        // Axes keep their value until set again, so both are zeroed to stop the cursor.
        Player.SetAxis("Mouse Horizontal", 0);
        Player.SetAxis("Mouse Vertical", 0);
    }

    private static void Click(Component target)
    {
        Point(() => target.transform.position);
        Player.Press("Mouse Click");
        Host.Run(0.1f);
    }

    // Drags the first customer in line onto the table.
    private static void Seat(RestaurantTable table)
    {
        var line = Build.Get<Queue<RestaurantCustomer>>(RestaurantMicrogameSequencer.Instance, "_customerQueue");
        // Waits up to 10 seconds for a queued customer who has walked past x = -4.1 and for the
        // table to be free. The queue is only peeked here.
        Assert.True(Host.RunUntil(() => line.Count > 0 && line.Peek().transform.position.x > -4.1f && !Build.Get<bool>(table, "_tableTaken"), 10));
        RestaurantCustomer customer = line.Peek();
        Point(() => customer.transform.position + Vector3.up);
        // Holding the click through the move and releasing over the table makes a drag; the Step
        // lets the press register while the cursor is still on the customer.
        Player.SetAxis("Mouse Click", 1);
        Host.Step();
        Point(() => table.transform.position + Vector3.up);
        Player.SetAxis("Mouse Click", 0);
        Host.Run(0.1f);
        Assert.True(Build.Get<bool>(table, "_tableTaken"));
    }

    private static void TakeOrder(RestaurantTable table)
    {
        CursorObject tape = Build.Get<CursorObject>(table, "_vhsTape");
        // The order counts as taken once the microgame controller reports a game in progress.
        Assert.True(Host.RunUntil(() => tape.IsClickable, 5));
        Click(tape);
        Assert.True(Host.RunUntil(() => Game.Controller && Game.Controller.IsGameBusy(), 5));
    }

    [Fact]
    public void ServingEveryCustomerWinsTheMedalAndThePerfectRunThenTheMoneyCutscene()
    {
        RestaurantTable[] tables = Open();
        // Steam is started before the rounds so the achievement can be read at the end.
        SteamManager.HostStart("Player");
        // Three rounds at the leftmost table: seat a customer, take the order, hold Move Vertical
        // until the tape's view closes, then click the dishes button once it is clickable.
        for (int i = 0; i < 3; i++)
        {
            Seat(tables[0]);
            TakeOrder(tables[0]);
            Player.SetAxis("Move Vertical", 1);
            Assert.True(Host.RunUntil(() => !MainCameraScript.Instance.ShowingMicroGameDuringGameplay, 10));
            Player.SetAxis("Move Vertical", 0);
            CursorObject dishes = Build.Get<CursorObject>(tables[0], "_dishesButton");
            Assert.True(Host.RunUntil(() => dishes.IsClickable, 5));
            Click(dishes);
        }
        // After the third round the Perfect and Medal objects must exist and
        // ACH_RESTAURANT_PERFECT must read as achieved.
        Assert.True(Host.RunUntil(() => GameObject.Find("Perfect"), 8));
        Assert.True(GameObject.Find("Medal"));
        Assert.True(SteamUserStats.GetAchievement("ACH_RESTAURANT_PERFECT", out bool achieved) && achieved);

        // Confirming the results must lead to RestaurantCutscene with lvl1 saved as done.
        Player.Press("ConfirmNoMouse");
        Assert.True(Host.RunUntil(() => Scene == "RestaurantCutscene", 5));
        Assert.Equal("done", FileBasedPrefs.GetString("lvl1"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnOrderNotTakenALostTapeAndACustomerKeptWaitingAreThreeStrikesAndGameOver()
    {
        RestaurantTable[] tables = Open();
        // No Move Vertical is held here, and tables[0] is seated but never has its order taken;
        // the game must end with three strike objects.
        Seat(tables[0]);
        Seat(tables[1]);
        TakeOrder(tables[1]);
        Assert.True(Host.RunUntil(() => !MainCameraScript.Instance.ShowingMicroGameDuringGameplay, 10));
        Assert.Equal(MicrogameController.GameState.Lost, MicrogameController.LastGameState);
        Assert.True(Host.RunUntil(() => GameObject.Find("GameOverScreen"), 40));
        // UnityEngine.Object converts to bool, so Count tallies which of Strike 0, Strike 1 and
        // Strike 2 exist.
        Assert.Equal(3, Enumerable.Range(0, 3).Count(i => GameObject.Find("Strike " + i)));
        Assert.True(Host.RunUntil(() => Scene == "KillScreen", 10));
        Assert.Empty(Host.Errors);
    }

    private static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Run(1);
    }

    // Goes on through the dialogues (Confirm now and then) until it is done.
    private static void ConfirmUntil(Func<bool> done, float maxSeconds)
    {
        int frame = 0;
        Assert.True(Host.RunUntil(() =>
        {
            // Confirm goes on frames 0, 25, 50 and so on, while done is checked on every frame.
            if (frame++ % 25 == 0)
            {
                Player.Press("Confirm");
            }
            return done();
        }, maxSeconds));
    }

    [Fact]
    public void TheHallGreetsOnArrivalThenSpeaksOfEachWonNightAndTheSecondLeadsToTheEnding()
    {
        Game.Start();
        // The greeting follows the save: nothing done gives WELCOME!, lvl1 done gives WHAT A
        // NIGHT! and a second kitchen door, and lvl2 done as well gives A FULL HOUSE!, whose
        // dialogue leads to RestaurantEnding.
        Load(Scenes.RestaurantHall);
        Assert.StartsWith("WELCOME!", Shown);
        FileBasedPrefs.SetString("lvl1", "done");
        Load(Scenes.RestaurantHall);
        Assert.StartsWith("WHAT A NIGHT!", Shown);
        Assert.True(GameObject.Find("Kitchen Door 2"));
        FileBasedPrefs.SetString("lvl2", "done");
        Load(Scenes.RestaurantHall);
        Assert.StartsWith("A FULL HOUSE!", Shown);
        ConfirmUntil(() => Scene == "RestaurantEnding", 10);
        Assert.Empty(Host.Errors);
    }

    // Walks along the cooks until the prompt is over this one, talks, plays its tape (the input given) and wins it.
    private static void Learn(string cook, float direction, Action play)
    {
        Player.SetAxis("Move Horizontal", direction);
        // Stops only once the prompt targets the cook with that name, so the Confirm presses talk
        // to that cook.
        Assert.True(Host.RunUntil(() => InteractBoxUIScript.Instance.Target && InteractBoxUIScript.Instance.Target.name == cook, 5), "no prompt over " + cook);
        Player.SetAxis("Move Horizontal", 0);
        ConfirmUntil(() => Game.Controller && Game.Controller.IsGameBusy(), 5);
        Host.Run(0.2f);
        play();
        Assert.True(Host.RunUntil(() => !MainCameraScript.Instance.ShowingMicroGameDuringGameplay, 10));
        // The tape must end with its view closed and a Won state.
        Assert.Equal(MicrogameController.GameState.Won, MicrogameController.LastGameState);
        Host.Run(1);
    }

    private static void Hold(string axis, float value, float seconds)
    {
        Player.SetAxis(axis, value);
        Host.Run(seconds);
        Player.SetAxis(axis, 0);
    }

    // Turns the rat on the spit until the tape is over.
    private static void Roast()
    {
        Player.SetAxis("Move Vertical", 1);
        Host.RunUntil(() => !Game.Controller.IsGameBusy(), 6);
        Player.SetAxis("Move Vertical", 0);
    }

    // Grates down and up again, three times.
    private static void Grate()
    {
        for (int i = 0; i < 3; i++)
        {
            Hold("Move Vertical", -1, 0.9f);
            Hold("Move Vertical", 1, 0.2f);
        }
    }

    // Cranks the handle up, right, down and left, three turns.
    private static void Grind()
    {
        for (int i = 0; i < 12; i++)
        {
            // For i from 0 to 11, even i uses the vertical axis and odd i the horizontal; i % 4 <
            // 2 gives +1, else -1. So i = 0..3 is up, right, down, left, and twelve steps of 0.02
            // seconds make three turns.
            Hold(i % 2 == 0 ? "Move Vertical" : "Move Horizontal", i % 4 < 2 ? 1 : -1, 0.02f);
        }
    }

    [Fact]
    public void ThreeRecipesLearnedByWinningTheirTapesOpenTheKitchenWithTheQuestDialogueOnce()
    {
        Game.Start();
        // Marks the arrival dialogue as seen, so the first Confirm talks to a cook.
        FileBasedPrefs.SetString("DidArriveDialogueIn_" + Scenes.RestaurantHall, "true");
        Load(Scenes.RestaurantHall);
        Learn("Grater Cook", 1, Grate);
        Learn("MeatGrinder Cook", 1, Grind);
        // After two cooks, one recipe is saved as learned, but the kitchen door is absent and
        // lvl1_sequence is not ready.
        Assert.Equal("learned", FileBasedPrefs.GetString("recipe_meatgrinder"));
        Assert.False(GameObject.Find("Kitchen Door"));
        Assert.NotEqual("ready", FileBasedPrefs.GetString("lvl1_sequence"));

        // The Rat Cook is won twice. The first win shows the kitchen-open line and sets
        // lvl1_sequence to ready; the second shows only the cook's own line, so the quest line
        // comes once.
        foreach (string said in new[] { "THREE RECIPES! THE KITCHEN IS OPEN.", "WANT MY RAT RECIPE? ROAST IT EVENLY!" })
        {
            Learn("Rat Cook", -1, Roast);
            Assert.Equal(said, Shown);
            Assert.Equal("ready", FileBasedPrefs.GetString("lvl1_sequence"));
            // Confirms until the prompt is back, closing the dialogue before the next walk.
            ConfirmUntil(() => InteractBoxUIScript.Instance.Target, 5);
        }
        Assert.True(GameObject.Find("Kitchen Door"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheMoneySackFillsThenTheCutsceneGoesOnToItsNextScene()
    {
        Game.Start();
        Load("RestaurantCutscene");
        Assert.True(Host.RunUntil(() => GameObject.Find("Money Stacks"), 10));
        ConfirmUntil(() => Scene == Scenes.RestaurantHall, 10);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheEndingDropsThePartyToTheEndCardAndTheEndCardToTheCredits()
    {
        Game.Start();
        Load("RestaurantEnding");
        // Up to 40 seconds of presses reach the end card; the credits then follow without input,
        // with ProjectorSceneChapter saved as 3.
        ConfirmUntil(() => Scene == "Episode1EndCard", 40);
        Assert.True(Host.RunUntil(() => Scene == "ProjectorCredits", 30));
        Assert.Equal(3, FileBasedPrefs.GetInt("ProjectorSceneChapter"));
        Assert.Empty(Host.Errors);
    }
}
