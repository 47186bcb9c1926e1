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
        Random.InitState(3);
        SceneManager.LoadScene(scene);
        Player.SetAxis("Move Horizontal", play ? 1 : 0);
        Player.SetAxis("Move Vertical", play ? 1 : 0);
    }

    // Runs until the score shows the text, listing the tapes played on the way.
    private static List<MicroGame> PlayUntilScore(string score, float maxSeconds)
    {
        List<MicroGame> played = new List<MicroGame>();
        bool busy = false;
        Assert.True(Host.RunUntil(() =>
        {
            bool now = Game.Controller && Game.Controller.IsGameBusy();
            if (now && !busy)
            {
                played.Add(Game.Controller.CurrentMicroGame);
            }
            busy = now;
            return Text("Score Text") == score;
        }, maxSeconds));
        Assert.Empty(Host.Errors);
        return played;
    }

    [Fact]
    public void TheGauntletPlaysTheCollectionsTapesWithoutRepeatingTheLastAndALossCostsALife()
    {
        Game.Start();
        Load(Scenes.Gauntlet, true);
        List<MicroGame> played = PlayUntilScore("3/9", 30);

        Assert.Equal("basement", FileBasedPrefs.GetString("LastPlayedCollection"));
        Assert.Equal(3, played.Count);
        Assert.NotEqual(played[0], played[1]);
        Assert.NotEqual(played[1], played[2]);
        Player.SetAxis("Move Vertical", 0);
        Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<CouchPlayerScript>().Count(x => x.Dead) == 1, 15));
        Assert.Equal("3/9", Text("Score Text"));
    }

    [Fact]
    public void TheLastLifeLostIsGameOverAndTheKillScreen()
    {
        Game.Start();
        Load(Scenes.Gauntlet, false);

        Assert.True(Host.RunUntil(() => Text("Title") == "GAME\nOVER", 40));
        Assert.All(Object.FindObjectsOfType<CouchPlayerScript>(), x => Assert.True(x.Dead));
        Assert.Equal(3, FileBasedPrefs.GetInt("IntroAlarm_LostCount") + FileBasedPrefs.GetInt("Rat_LostCount"));
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "KillScreen", 10));
    }

    [Fact]
    public void AfterTheWinsComesTheBossAndClearingItWinsTheGauntlet()
    {
        Game.Start();
        SteamManager.HostStart("Player");
        Load(Scenes.Gauntlet, true);
        PlayUntilScore("6/9", 40);
        Assert.True(Host.RunUntil(() => Time.timeScale == 1.3f, 2));
        Assert.DoesNotContain(PlayUntilScore("9/9", 30), x => x.IsBoss);

        Assert.True(Host.RunUntil(() => Text("Speed Up Text") == "BOSS STAGE", 2));
        Assert.Equal(1, Time.timeScale);
        Assert.True(Host.RunUntil(() => Text("Title") == "ALL TAPES\nCLEARED", 15));
        Assert.True(Game.Controller.CurrentMicroGame.IsBoss);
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
        PlayUntilScore("10/", 90);

        Assert.Equal("remix", FileBasedPrefs.GetString("LastPlayedCollection"));
        Assert.True(Host.RunUntil(() => Time.timeScale > 1.6f, 2));
        Assert.Equal("", Text("Title"));
    }
}
