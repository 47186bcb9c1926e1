/*
 * Tests of the basement library, the kill screen, the map, the credits and the Steam hooks. Each
 * test resets through Game.Start, seeds FileBasedPrefs keys or Steam stats, loads a scene and
 * drives its menus with Rewired actions through Move, Select and TalkUntil. Menu options are
 * reached by counted steps, so the tests depend on the order of each menu's options. Results are
 * checked through saved prefs, the active scene's name, UI text found by object name and private
 * fields read with Build.Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GamePlayer;
using Melnero.MicroGames;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class LibraryTests
{
    private static Rewired.Player Player => Game.Player;

    private static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    private static string Scene => SceneManager.GetActiveScene().name;

    private static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // SceneManager.LoadScene finishes on the next frame, so one step makes the new scene's
        // objects findable.
        Host.Step();
    }

    // Presses Confirm through the dialogue until the scene changes to the given one.
    private static void TalkUntil(string scene)
    {
        Assert.True(Host.RunUntil(() =>
        {
            // Confirm is pressed each frame to get through the dialogue, for at most 15 s.
            Player.Press("Confirm");
            return Scene == scene;
        }, 15));
        Assert.Empty(Host.Errors);
    }

    private static void Move(string axis, float value)
    {
        // The axis is held for one frame only, then released with a 0.2 s wait, so each call moves
        // the menu one step.
        Player.SetAxis(axis, value);
        Host.Step();
        Player.SetAxis(axis, 0);
        Host.Run(0.2f);
    }

    private static void Select()
    {
        Host.Run(0.2f);
        // Waits 0.2 s, then presses ConfirmNoMouse for a single frame.
        Player.Press("ConfirmNoMouse");
        Host.Step();
    }

    // Scrolls the library's shelf to the tape of that name.
    private static void ToTape(string name)
    {
        List<LibraryTape> tapes = Build.Get<List<LibraryTape>>(TapeCollectionScript.Instance, "_tapes");
        int to = tapes.FindIndex(x => x.Microgame.name == name);
        // Steps from the current tape's index toward the target one place at a time; the sign
        // gives the direction, so going from 5 to 2 takes three moves left.
        for (int at = tapes.IndexOf(Build.Get<LibraryTape>(TapeCollectionScript.Instance, "_currentTape")); at != to; at += Math.Sign(to - at))
        {
            Move("Move Horizontal", Math.Sign(to - at));
        }
    }

    [Fact]
    public void DeathTakesAwayTheChosenOneOfTheThreeMostLostTapes()
    {
        Game.Start();
        Random.InitState(1);
        GameInfo.MicroGameCollection basement = MainCameraScript.Instance.GameInfo._microGameCollections[0];
        // Four copies of IntroAlarm named A to D make the collection.
        basement.microGames = "ABCD".Select(x =>
        {
            MicroGame tape = Microgames.IntroAlarm();
            tape.name = x.ToString();
            return tape;
        }).ToList();
        FileBasedPrefs.SetString("LastPlayedCollection", "basement");
        // Loss counts of A 3, C 2 and D 1, with none for B, make A, C and D the three most lost.
        FileBasedPrefs.SetInt("A_LostCount", 3);
        FileBasedPrefs.SetInt("C_LostCount", 2);
        FileBasedPrefs.SetInt("D_LostCount", 1);
        Load("KillScreen");
        // No move is made before Select, so the tape in Slot 0 is the one chosen.
        string left = Build.Get<MicroGame>(GameObject.Find("Slot 0").GetComponent<KIllScreen_MicrogameSlot>(), "_microGame").name;
        // Names are sorted, so the check ignores which slot holds which tape.
        Assert.Equal("ACD", string.Concat(Object.FindObjectsOfType<KIllScreen_MicrogameSlot>().Select(x => Build.Get<MicroGame>(x, "_microGame").name).OrderBy(x => x)));

        Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<DialogueOptionScript>().Length == 4, 6));
        Select();
        TalkUntil(Scenes.Gauntlet);
        Assert.Equal(1, FileBasedPrefs.GetInt("KilledGame_" + left));
        Assert.True(Host.RunUntil(() => Game.Controller && Game.Controller.IsGameBusy(), 10));
        CH1Sequencer sequencer = Object.FindObjectOfType<CH1Sequencer>();
        // The tapes still queued plus the one being played are the tapes left; removing "C" would
        // leave "ABD".
        IEnumerable<MicroGame> queued = Build.Get<Queue<MicroGame>>(sequencer, "_microGameQueue").Append(Game.Controller.CurrentMicroGame);
        Assert.Equal("ABCD".Replace(left, ""), string.Concat(queued.Select(x => x.name).OrderBy(x => x)));
    }

    [Fact]
    public void TheLibraryShowsAWonTapesStatsAndPlaysTheTapesAddedToTheRemix()
    {
        Game.Start();
        // Five plays, two wins and three losses, which the labels must show.
        FileBasedPrefs.SetInt("IntroAlarm_PlayCount", 5);
        FileBasedPrefs.SetInt("IntroAlarm_WonCount", 2);
        FileBasedPrefs.SetInt("IntroAlarm_LostCount", 3);
        Load("Basement");
        TapeCollectionScript.Instance.OpenMenu();
        Host.Run(1);
        ToTape("IntroAlarm");
        // The labels are read in this order and joined with spaces.
        Assert.Equal("INTROALARM BASEMENT DIRECTIONAL 5 2 3", string.Join(" ", new[] { "Tape Title", "Chapter", "Input", "Plays", "Wins", "Deaths" }.Select(Text)));

        Select();
        Assert.True(Host.RunUntil(() => Text("VCR Text") == "TAPES IN REMIX:001", 1));
        // Three steps down and two selects lead from the tape's options into the remix scene.
        Move("Move Vertical", -1);
        Move("Move Vertical", -1);
        Move("Move Vertical", -1);
        Select();
        Select();
        Assert.True(Host.RunUntil(() => Scene == "RemixMicrogames", 8));
        GameInfo.MicroGameCollection remix = MainCameraScript.Instance.GameInfo._microGameCollections[1];
        Assert.Equal("IntroAlarm", remix.microGames.Single().name);
        // The remix collection gets no boss.
        Assert.Empty(remix.bossMicroGames);
    }

    [Fact]
    public void ALockedTapeOffersOnlyTheRemixOptionsAndIsNotAddedToTheRemix()
    {
        Game.Start();
        // Only these two tapes are won, so only they go into the remix; Boat stays locked.
        FileBasedPrefs.SetInt("IntroAlarm_WonCount", 1);
        FileBasedPrefs.SetInt("Rat_WonCount", 1);
        Load("Basement");
        TapeCollectionScript.Instance.OpenMenu();
        Host.Run(1);
        ToTape("Boat");

        // A locked tape shows no option to add it to the remix.
        Assert.Null(GameObject.Find("add to remix"));
        Select();
        Move("Move Vertical", -1);
        Select();
        // The count stays at the two won tapes, since the locked one was not added.
        Assert.Equal("TAPES IN REMIX:002", Text("VCR Text"));
        Move("Move Vertical", 1);
        Select();
        Assert.True(Host.RunUntil(() => Scene == "RemixMicrogames", 8));
        Assert.Equal("IntroAlarm Rat", string.Join(" ", MainCameraScript.Instance.GameInfo._microGameCollections[1].microGames.Select(x => x.name).OrderBy(x => x)));
    }

    [Fact]
    public void TheLibraryListsEveryTapeLockedUntilWonWithItsChapterAndInput()
    {
        Game.Start();
        FileBasedPrefs.SetInt("Boat_WonCount", 1);
        FileBasedPrefs.SetInt("Interrogate_WonCount", 1);
        FileBasedPrefs.SetInt("Garlic_WonCount", 1);
        Load("Basement");
        // Distinct matters because several resources can share a name, while the shelf holds one
        // tape per name.
        Assert.Equal(Resources.LoadAll<MicroGame>("Microgames").Select(x => x.name).Distinct().OrderBy(x => x),
            Object.FindObjectsOfType<LibraryTape>().Select(x => x.Microgame.name).OrderBy(x => x));
        // Only the three won tapes are unlocked.
        Assert.Equal(3, Object.FindObjectsOfType<LibraryTape>().Count(x => !x.IsLocked));

        TapeCollectionScript.Instance.OpenMenu();
        Host.Run(1);
        foreach (string tape in new[] { "Boat SCHOOL DRUMS", "Interrogate CRUISE CURSOR", "Garlic CITY DIRECTIONAL" })
        {
            // The first word is the tape name; the whole string in upper case must match the
            // title, chapter and input labels.
            ToTape(tape.Split(' ')[0]);
            Assert.Equal(tape.ToUpper(), string.Join(" ", new[] { "Tape Title", "Chapter", "Input" }.Select(Text)));
        }
    }

    [Fact]
    public void CloseLeavesTheLibraryAndThePlayerWalksAgain()
    {
        Game.Start();
        Load("Basement");
        TapeCollectionScript.Instance.OpenMenu();
        Host.Run(1);
        // With the menu open the player cannot walk.
        Assert.False(PlayerScript.CanMove);

        // One step down and Select picks Close.
        Move("Move Vertical", -1);
        Select();
        Host.Run(1);
        Assert.True(PlayerScript.CanMove);
        Assert.True(GameObject.Find("Library UI").GetComponent<CanvasGroup>().alpha < 0.01f);
        Vector3 start = PlayerScript.Instance.transform.position;
        Player.SetAxis("Move Horizontal", 1);
        Host.Run(0.5f);
        // The player must move more than 0.5 to the right within 0.5 s.
        Assert.True(PlayerScript.Instance.transform.position.x > start.x + 0.5f);
    }

    [Fact]
    public void ATapeIsTriedOverTheLibrary()
    {
        Game.Start();
        FileBasedPrefs.SetInt("IntroAlarm_WonCount", 1);
        Load("Basement");
        TapeCollectionScript.Instance.OpenMenu();
        Host.Run(1);
        Move("Move Vertical", -1);
        Select();
        Assert.True(Host.RunUntil(() => Game.Controller && Game.Controller.IsGameBusy(), 2));
        // With both axes held, IntroAlarm ends won in this test.
        Player.SetAxis("Move Horizontal", 1);
        Player.SetAxis("Move Vertical", 1);

        Assert.True(Host.RunUntil(() => !MainCameraScript.Instance.ShowingMicroGameDuringGameplay, 8));
        Assert.Equal(MicrogameController.GameState.Won, MicrogameController.LastGameState);
        // The win count goes from the seeded 1 to 2.
        Assert.Equal(2, FileBasedPrefs.GetInt("IntroAlarm_WonCount"));
        Assert.Equal("Basement", Scene);
    }

    [Fact]
    public void TheNewTapesPopupShowsOnlyAfterANewTapeWasWonElseTheMapLoads()
    {
        Game.Start();
        Load("NewTapesPopup");
        // Without the UnlockedNewTapes flag the popup scene goes straight to the map.
        Assert.Equal("MapScreen", Scene);

        FileBasedPrefs.SetBool("UnlockedNewTapes", true);
        Load("NewTapesPopup");
        Assert.NotNull(GameObject.Find("NEW TAPES IN THE BASEMENT"));
        Assert.True(Host.RunUntil(() => Scene == "MapScreen", 10));
    }

    [Fact]
    public void TheCreditsScrollTheirEntriesAndStartSkipsThemToTheNewTapesOrAfterTheEpisodeToTheTitle()
    {
        Game.Start();
        Load("ProjectorScreen");
        Assert.True(Host.RunUntil(() => GameObject.Find("PRESS START TO SKIP"), 10));
        // Passing true includes inactive objects, so entries not shown yet are found too.
        Assert.Contains(Object.FindObjectsOfType<TextMeshPro>(true), x => x.text == "JOHN ROE, ALEX POE");

        Player.Press("Start");
        Assert.True(Host.RunUntil(() => Scene == "NewTapesPopup", 10));
        // Skipping the credits sets the scene to continue from to the map.
        Assert.Equal("MapScreen", FileBasedPrefs.GetString("ContinueFromScene"));

        Load("ProjectorCredits");
        Assert.True(Host.RunUntil(() => GameObject.Find("PRESS START TO SKIP"), 10));
        Player.Press("Start");
        Assert.True(Host.RunUntil(() => Scene == "TitleScreen", 10));
    }

    [Fact]
    public void TheMapLoadsTheChosenChapterWithItsWarpAfterItsFirstTimeDialogue()
    {
        Game.Start();
        SteamManager.HostStart("Player");
        // One completed chapter must give the first chapter's achievement and not the second's.
        FileBasedPrefs.SetInt("CompletedChapters", 1);
        Load("MapScreen");
        SteamUserStats.GetAchievement("ACH_CH1_COMPLETE", out bool ch1);
        SteamUserStats.GetAchievement("ACH_CH2_COMPLETE", out bool ch2);
        Assert.True(ch1 && !ch2);

        Select();
        TalkUntil("Basement");
        // The chapter is entered with the FromMap warp message, and the first-time flag for it is
        // saved.
        Assert.Equal("FromMap", MainCameraScript.LastWarpMessage);
        Assert.Equal("true", FileBasedPrefs.GetString("HasSelectedChapter_BASEMENT"));
    }

    [Fact]
    public void TheMapShowsLockedAndDlcChaptersAndCountsHonks()
    {
        Game.Start();
        SteamManager.HostStart("Player");
        SteamUserStats.SetStat("S_HONK", 98);
        Load("MapScreen");
        // Two steps right reach CRUISE, which is locked, and the DLC label is still off.
        Move("Move Horizontal", 1);
        Move("Move Horizontal", 1);
        Assert.Equal("CRUISE", Text("Destination"));
        Assert.NotNull(GameObject.Find("Locked"));
        Assert.False(GameObject.Find("DLC").GetComponent<TMP_Text>().enabled);
        Select();
        // Selecting a locked chapter keeps the map loaded after 3 s.
        Host.Run(3);
        Assert.Equal("MapScreen", Scene);
        Move("Move Horizontal", 1);
        Move("Move Horizontal", 1);
        Assert.True(GameObject.Find("DLC").GetComponent<TMP_Text>().enabled);

        // Each Move Vertical press is one honk: from 98, the first gives 99 and no achievement,
        // the second reaches 100 and unlocks it.
        Player.Press("Move Vertical");
        Host.Step();
        SteamUserStats.GetAchievement("ACH_HONK", out bool honk);
        Assert.False(honk);
        Player.Press("Move Vertical");
        Host.Step();
        SteamUserStats.GetAchievement("ACH_HONK", out honk);
        Assert.True(honk);
        SteamUserStats.GetStat("S_HONK", out int honks);
        Assert.Equal(100, honks);
    }

    [Fact]
    public void TheMapOffersCruiseOnceTheBasementBossIsWonAndTheCityOnceTheCruiseBossIs()
    {
        Game.Start();
        // A won basement boss unlocks CRUISE, while the chapter after it stays locked.
        FileBasedPrefs.SetInt("SkeletonBoss_WonCount", 1);
        Load("MapScreen");
        Move("Move Horizontal", 1);
        Move("Move Horizontal", 1);
        Assert.Equal("CRUISE", Text("Destination"));
        Assert.Null(GameObject.Find("Locked"));
        Move("Move Horizontal", 1);
        Assert.NotNull(GameObject.Find("Locked"));

        // A won cruise boss unlocks CITY, three steps right, which loads the city scene.
        FileBasedPrefs.SetInt("NosferatuBoss_WonCount", 1);
        Load("MapScreen");
        for (int i = 0; i < 3; i++)
        {
            Move("Move Horizontal", 1);
        }
        Assert.Equal("CITY", Text("Destination"));
        Assert.Null(GameObject.Find("Locked"));
        Select();
        Assert.True(Host.RunUntil(() => Scene == "CityOutside", 10));
    }

    [Fact]
    public void TheSteamTestLogsThePlayersNameAndTheOverlay()
    {
        Game.Start();
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured in a string and restored before the assertion.
        Console.SetOut(log);
        // This component is added before the Steam start and logs nothing, so the name appears
        // once.
        new GameObject("Quiet").AddComponent<SteamTest>();
        Host.Step();
        SteamManager.HostStart("Alice");
        new GameObject("Steam").AddComponent<SteamTest>();
        Host.Step();
        SteamManager.HostOverlay(true);
        SteamManager.HostOverlay(false);
        Console.SetOut(console);

        // Carriage returns are removed so the check does not depend on the platform's line
        // endings.
        Assert.Equal("Alice\nSteam Overlay has been activated\nSteam Overlay has been closed\n", log.ToString().Replace("\r", ""));
    }
}
