/*
 * Checks the shared rules of MicrogameController using the IntroAlarm microgame: a win, a loss at
 * time-out, health, the tester scene and the intro scene. Most tests play the game through
 * Game.Play, take the result from Game.RunUntilOver and then check the per-game counters in
 * FileBasedPrefs, whose keys join the microgame's name and the result.
 */
using GamePlayer;
using Melnero.MicroGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using GameState = MicrogameController.GameState;

public class MicrogameCoreTests
{
    private static Rewired.Player Player => Game.Player;

    [Fact]
    public void IntroAlarmIsWonWhenTheHandReachesTheClock()
    {
        Game.Start();
        Game.Play(Microgames.IntroAlarm());
        // Holding both axes at 1 from the start brings the hand to the clock within four seconds.
        Player.SetAxis("Move Horizontal", 1);
        Player.SetAxis("Move Vertical", 1);

        Assert.Equal(GameState.Won, Game.RunUntilOver(4));
        // A single win adds one to both the win count and the play count.
        Assert.Equal(1, FileBasedPrefs.GetInt("IntroAlarm_WonCount"));
        Assert.Equal(1, FileBasedPrefs.GetInt("IntroAlarm_PlayCount"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AMicrogameLeftAloneIsLostAtTimeOut()
    {
        Game.Start();
        Game.Play(Microgames.IntroAlarm());

        // After four untouched seconds the game is still busy. It ends Lost within two more,
        // recording a loss and no win.
        Host.Run(4);
        Assert.True(MicrogameController.Instance.IsGameBusy());
        Assert.Equal(GameState.Lost, Game.RunUntilOver(2));
        Assert.Equal(1, FileBasedPrefs.GetInt("IntroAlarm_LostCount"));
        Assert.Equal(0, FileBasedPrefs.GetInt("IntroAlarm_WonCount"));
    }

    [Fact]
    public void HealthRunsOutAfterThreeHits()
    {
        Game.Start();
        MicroGame alarm = Microgames.IntroAlarm();
        // UsesHealth is set before Play. Two calls to RemoveHealth leave 1, so the game starts
        // with 3 and the third call ends it.
        alarm.UsesHealth = true;
        Game.Play(alarm);
        MicrogameController controller = MicrogameController.Instance;

        controller.RemoveHealth();
        controller.RemoveHealth();
        Assert.Equal(1, controller.GetHealth());
        Assert.True(controller.IsGameBusy());
        controller.RemoveHealth();
        Assert.Equal(0, controller.GetHealth());
        Assert.Equal(GameState.Lost, controller.CurrentGameState);
        // Once the game is Lost, a later SetGameState(Won) is ignored and LastGameState stays
        // Lost.
        controller.SetGameState(GameState.Won);
        Assert.Equal(GameState.Lost, MicrogameController.LastGameState);
    }

    [Fact]
    public void TheTesterPlaysTheMicrogameWhoseNameHoldsTheTypedText()
    {
        // The tester scene is loaded on its own, so the host is reset and the scenes registered
        // directly instead of calling Game.Start.
        Host.Reset();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.MicrogameTest);
        Host.Step();
        TMPro.TMP_InputField field = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<TMPro.TMP_InputField>();

        // A name that matches nothing clears the field and starts no controller.
        field.Type("nosuchgame");
        Input.Press(KeyCode.Return);
        Host.Step();
        Assert.Equal("", field.text);
        Assert.False(MicrogameController.Instance);

        // alarm is part of IntroAlarm's name, which is enough to pick it. The field hides while
        // the game runs and returns once the game scene is unloaded, and the game left alone ends
        // Lost.
        field.Type("alarm");
        Input.Press(KeyCode.Return);
        Assert.True(Host.RunUntil(() => MicrogameController.Instance && MicrogameController.Instance.IsGameBusy(), 1));
        Assert.Equal("IntroAlarm", MicrogameController.Instance.CurrentMicroGame.name);
        Assert.False(field.gameObject.activeInHierarchy);
        Assert.True(Host.RunUntil(() => field.gameObject.activeInHierarchy, 10));
        Assert.False(SceneManager.GetSceneByName(MicrogameController.SceneName).isLoaded);
        Assert.Equal(GameState.Lost, MicrogameController.LastGameState);
    }

    [Fact]
    public void TheIntroLoadsTheTitleScreenOnceItsMicrogameIsWon()
    {
        Host.Reset();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.Intro);
        Host.Run(3.2f);
        // Move Vertical is held down until the microgame is busy, then both axes go to 1 as in
        // IntroAlarmIsWonWhenTheHandReachesTheClock.
        Player.SetAxis("Move Vertical", -1);
        Assert.True(Host.RunUntil(() => MicrogameController.Instance && MicrogameController.Instance.IsGameBusy(), 4));
        Player.SetAxis("Move Horizontal", 1);
        Player.SetAxis("Move Vertical", 1);

        // The win leads on to TitleScreen and marks the intro as played.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", 10));
        Assert.Equal(GameState.Won, MicrogameController.LastGameState);
        Assert.Equal("true", FileBasedPrefs.GetString("HasPlayedIntro"));
    }
}
