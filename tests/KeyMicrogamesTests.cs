using GamePlayer;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

public class KeyMicrogamesTests
{
    private static void Press(params string[] keys)
    {
        foreach (string key in keys)
        {
            Game.Player.Press("Key_" + key);
            Host.Run(0.1f);
        }
    }

    [Fact]
    public void CloseDoorIsWonByTypingItsKeyCombo()
    {
        Game.Start();
        Game.Play(Microgames.CloseDoor());
        Press("D", "F", "J", "K");
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void CloseDoorIsLostWhenWrongKeysCostAllHealth()
    {
        Game.Start();
        Game.Play(Microgames.CloseDoor());
        Press("D", "R", "R");
        Assert.Equal(1, Game.Controller.GetHealth());
        Press("T");
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0));
    }

    [Fact]
    public void ZombieTypingIsWonWhenEveryZombieIsShot()
    {
        Game.Start();
        Game.Play(Microgames.ZombieTyping());
        Press("D", "R");
        Host.Run(0.3f);
        Assert.Equal(GameState.Active, Game.Controller.CurrentGameState);
        Press("F", "T");
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void ZombieTypingIsLostWhenTheVaseIsShot()
    {
        Game.Start();
        Game.Play(Microgames.ZombieTyping());
        Press("G");
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0));
    }
}
