/*
 * Tests of the gauntlet and remix runs. Each test resets through Game.Start, loads a run scene
 * with the movement axes held or released, then runs the host until a condition on UI text, dead
 * players or the active scene holds. PlayUntil records each microgame as it becomes busy, so tests
 * can check which tapes were played and in what order. Results are read back from FileBasedPrefs
 * keys, on-screen text and private fields read through Build.Get. Some tests shrink a collection
 * in the game info before loading so only chosen microgames can come up.
 */
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using Melnero.MicroGames;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GauntletTests
{
    private static Rewired.Player Player => Game.Player;

    private static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    private static void Load(string scene, bool play)
    {
        // A fixed seed makes the random tape choices after loading repeat from run to run.
        Random.InitState(3);
        SceneManager.LoadScene(scene);
        // The axes stay set for the whole run, so every microgame that comes up gets this input;
        // with play false it gets none, which the game-over test relies on to lose.
        Player.SetAxis("Move Horizontal", play ? 1 : 0);
        Player.SetAxis("Move Vertical", play ? 1 : 0);
    }

    // Runs until done, listing the tapes played on the way.
    private static List<MicroGame> PlayUntil(System.Func<bool> done, float maxSeconds)
    {
        List<MicroGame> played = new List<MicroGame>();
        // Tracks the last frame's busy flag so a microgame is listed once, on the frame it turns
        // busy: busy over frames F,T,T,F,T gives two entries.
        bool busy = false;
        Assert.True(Host.RunUntil(() =>
        {
            bool now = Game.Controller && Game.Controller.IsGameBusy();
            if (now && !busy)
            {
                played.Add(Game.Controller.CurrentMicroGame);
            }
            busy = now;
            return done();
        }, maxSeconds));
        // Any error logged during the run fails the test.
        Assert.Empty(Host.Errors);
        return played;
    }

    /// <summary>
    /// Compares the whole text, so "6/9" does not match "6/9 " or "16/9".
    /// </summary>
    private static List<MicroGame> PlayUntilScore(string score, float maxSeconds) => PlayUntil(() => Text("Score Text") == score, maxSeconds);

    /// <summary>
    /// The tests treat each dead couch player as a lost life; the game-over test expects three.
    /// </summary>
    private static int Dead => Object.FindObjectsOfType<CouchPlayerScript>().Count(x => x.Dead);

    [Fact]
    public void TheGauntletPlaysTheCollectionsTapesWithoutRepeatingTheLastAndALossCostsALife()
    {
        Game.Start();
        Load(Scenes.Gauntlet, true);
        List<MicroGame> played = PlayUntil(() => Dead == 2, 90);

        Assert.Equal("basement", FileBasedPrefs.GetString("LastPlayedCollection"));
        Assert.True(played.Distinct().Count() > 2);
        Assert.All(played.Zip(played.Skip(1)), x => Assert.NotEqual(x.First, x.Second));
        // Every tape played counts as a win except the two losses: seven played gives "5/9".
        Assert.Equal(played.Count - 2 + "/9", Text("Score Text"));
    }

    [Fact]
    public void TheLastLifeLostIsGameOverAndDeathTakesTheRightTapeAway()
    {
        Game.Start();
        Load(Scenes.Gauntlet, false);

        Assert.True(Host.RunUntil(() => Text("Title") == "GAME\nOVER", 90));
        Assert.Equal(3, Dead);
        // Tapes are keyed by their factory method's name; the three loss counts must add up to the
        // three deaths.
        Assert.Equal(3, Scenes.BasementTapes.Sum(x => FileBasedPrefs.GetInt(x.Method.Name + "_LostCount")));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "KillScreen", 10));
        Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<DialogueOptionScript>().Length == 4, 6));
        // Reads the tape in Slot 2 before the menu changes, to check later that it is the one
        // removed.
        MicroGame right = Build.Get<MicroGame>(GameObject.Find("Slot 2").GetComponent<KIllScreen_MicrogameSlot>(), "_microGame");
        for (int i = 0; i < 2; i++)
        {
            // Two presses down, each released for 0.1 s so the menu sees two separate steps.
            Player.SetAxis("Move Vertical", -1);
            Host.Run(0.1f);
            Player.SetAxis("Move Vertical", 0);
            Host.Run(0.1f);
        }
        Player.Press("ConfirmNoMouse");
        Assert.True(Host.RunUntil(() =>
        {
            // Confirm is pressed every frame to get through the dialogue until the gauntlet
            // reloads.
            Player.Press("Confirm");
            return SceneManager.GetActiveScene().name == Scenes.Gauntlet;
        }, 15));
        Assert.Empty(Host.Errors);
        Assert.True(right.IsKilled());
        Assert.Equal(1, Scenes.BasementTapes.Count(x => FileBasedPrefs.GetInt("KilledGame_" + x.Method.Name) == 1));
    }

    [Fact]
    public void AfterTheWinsComesTheBossAndClearingItWinsTheGauntlet()
    {
        Game.Start();
        SteamManager.HostStart("Player");
        // Leaves only these three microgames in the first collection, so the run draws only from
        // them.
        MainCameraScript.Instance.GameInfo._microGameCollections[0].microGames.RemoveAll(x => x.name != "IntroAlarm" && x.name != "Hangman" && x.name != "Signing");
        Load(Scenes.Gauntlet, true);
        PlayUntilScore("6/9", 60);
        // After the sixth win the run speeds time up to exactly 1.3.
        Assert.True(Host.RunUntil(() => Time.timeScale == 1.3f, 2));
        // The list holds the tapes played between 6/9 and 9/9; the boss must not be among them.
        Assert.DoesNotContain(PlayUntilScore("9/9", 40), x => x.IsBoss);

        Assert.True(Host.RunUntil(() => Text("Speed Up Text") == "BOSS STAGE", 2));
        // The boss stage sets the time scale back to 1.
        Assert.Equal(1, Time.timeScale);
        Player.SetAxis("Move Horizontal", 0);
        Player.SetAxis("Move Vertical", 0);
        Assert.True(Host.RunUntil(() => Game.Controller && Game.Controller.IsGameBusy(), 10));
        Assert.Equal("SkeletonBoss", Game.Controller.CurrentMicroGame.name);
        // Drags each bone onto the completed sprite of the same name.
        foreach (MG_SkeletonBoss_Piece bone in Object.FindObjectsOfType<MG_SkeletonBoss_Piece>())
        {
            Transform place = Build.Get<SpriteRenderer[]>(MG_SkeletonBoss.Instance, "_completeSprites").First(x => x.name == bone.name).transform;
            Game.Drag(bone, place.position.x, place.position.y);
        }
        Assert.True(Host.RunUntil(() => Text("Title") == "ALL TAPES\nCLEARED", 15));
        Host.Run(2);
        Assert.True(GameObject.Find("Gold") && GameObject.Find("Perfect"));
        SteamUserStats.GetAchievement("ACH_PROLOGUE_PERFECT", out bool perfect);
        Assert.True(perfect);
        Player.Press("ConfirmNoMouse");
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Basement", 10));
    }

    [Fact]
    public void TheRemixPlaysOnPastTheBossFasterAndFaster()
    {
        Game.Start();
        MainCameraScript.Instance.GameInfo._microGameCollections[1].microGames.Add(Microgames.IntroAlarm());
        Load("RemixMicrogames", true);
        // The remix score text ends at the slash, so equality with "10/" means ten wins.
        PlayUntilScore("10/", 90);

        Assert.Equal("remix", FileBasedPrefs.GetString("LastPlayedCollection"));
        // A time scale above 1.6 shows the remix kept speeding up after the boss point.
        Assert.True(Host.RunUntil(() => Time.timeScale > 1.6f, 2));
        Assert.Equal("", Text("Title"));
    }
}
