using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

public class DirectionMicrogames2Tests
{
    private static Rewired.Player Player => Game.Player;

    private static void Tap(string axis, float value)
    {
        Player.SetAxis(axis, value);
        Host.Step();
        Player.SetAxis(axis, 0);
    }

    private static T Find<T>(string name) where T : Component
    {
        return Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<T>(true).First(x => x.name == name);
    }

    private static int Seconds(string text)
    {
        string[] time = Find<TMPro.TMP_Text>(text).text.Split(':');
        return int.Parse(time[0]) * 60 + int.Parse(time[1]);
    }

    [Fact]
    public void LogsplitIsWonByChoppingUntilTheLogSplits()
    {
        Game.Start();
        Game.Play(Microgames.Logsplit());
        for (int i = 0; i < 5 && Game.Controller.IsGameBusy(); i++)
        {
            Player.SetAxis("Move Vertical", -1);
            Host.Run(0.4f);
            Player.SetAxis("Move Vertical", 1);
            Host.Run(0.4f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void MeatGrinderIsWonByCrankingUpRightDownLeft()
    {
        Game.Start();
        Game.Play(Microgames.MeatGrinder());
        for (int turn = 0; turn < 3; turn++)
        {
            Tap("Move Vertical", 1);
            Tap("Move Horizontal", 1);
            Tap("Move Vertical", -1);
            Tap("Move Horizontal", -1);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.1f));
    }

    [Fact]
    public void MicrowaveIsWonBySettingTheRecipesTime()
    {
        Game.Start();
        Game.Play(Microgames.Microwave());
        int target = Seconds("Recipe Text");
        Player.SetAxis("Move Horizontal", 1);
        Host.RunUntil(() => Seconds("Timer Text") >= target, 3);
        Player.SetAxis("Move Horizontal", 0);
        while (Seconds("Timer Text") > target)
        {
            Tap("Move Horizontal", -1);
            Host.Run(0.1f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }
}
