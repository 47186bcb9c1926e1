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
}
