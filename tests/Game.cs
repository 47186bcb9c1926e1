using GamePlayer;
using Melnero.MicroGames;
using Rewired;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

// What every test does first, and how a test plays a microgame: through MicrogameController.PlayMicroGame.
public static class Game
{
    public static Rewired.Player Player => ReInput.players.GetPlayer(0);

    public static MicrogameController Controller => MicrogameController.Instance;

    public static void Start()
    {
        Host.Reset();
        Scenes.Register();
        Scenes.CameraRig();
    }

    // Starts the microgame as the game does and runs until it is being played.
    public static MicroGame Play(MicroGame game)
    {
        MicrogameController.PlayMicroGame(game, new GameObject("Caller").AddComponent<CameraTarget>());
        Assert.True(Host.RunUntil(() => Controller && Controller.IsGameBusy(), 1));
        return game;
    }

    // Runs until the microgame has ended (or maxSeconds passed) and gives its result.
    public static GameState RunUntilOver(float maxSeconds)
    {
        Host.RunUntil(() => !Controller.IsGameBusy(), maxSeconds);
        Assert.Empty(Host.Errors);
        return Controller.CurrentGameState;
    }
}
