using GamePlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests
{
    private static PlayerScript Basement()
    {
        Game.Start();
        SceneManager.LoadScene(Scenes.Basement);
        Host.Run(0.5f);
        return PlayerScript.Instance;
    }

    [Fact]
    public void WalkingMovesThePartyRunningFasterAndNotWhileDialogueShows()
    {
        Transform player = Basement().transform;
        Transform follower = Object.FindObjectOfType<FollowerScript>().transform;
        Game.Player.SetAxis("Move Vertical", 1);
        Host.Run(1);
        float walked = player.position.z;
        Assert.True(walked > 1, "walked " + walked);
        Assert.True(follower.position.z > 0.3f && follower.position.z < walked, "follower " + follower.position);
        Assert.True(MainCameraScript.Instance.transform.position.z > -7.5f);
        Assert.InRange(MainCameraScript.Instance.transform.eulerAngles.x, 10, 60);

        Game.Player.SetAxis("Run", 1);
        Host.Run(1);
        Assert.True(player.position.z - walked > walked, "ran " + (player.position.z - walked));
        Game.Player.SetAxis("Run", 0);

        DialogueScript.Instance.DoDialogue("Stop.");
        Host.Run(0.5f);
        float stopped = player.position.z;
        Host.Run(1);
        Assert.True(player.position.z - stopped < 0.1f);
        Assert.Empty(Host.Errors);
    }

    private static string Shown => GamePlayer.Build.Get<TMPro.TextMeshProUGUI>(DialogueScript.Instance, "_text").text;

    private static void Press(string action, float seconds = 0.3f)
    {
        Game.Player.Press(action);
        Host.Run(seconds);
    }

    // Walks up to the skeleton and talks: its first line shows.
    private static void TalkToSkeleton()
    {
        Basement();
        Game.Player.SetAxis("Move Vertical", 1);
        Assert.True(Host.RunUntil(() => InteractBoxUIScript.Instance.Target, 2));
        Game.Player.SetAxis("Move Vertical", 0);
        Press("Confirm", 1);
        Assert.Equal("Hello.", Shown);
        Press("Confirm", 1);
        Assert.Equal("Want to play a tape?", Shown);
    }

    [Fact]
    public void ConfirmNearAnNpcRunsItsDialogueAndTheSecondOneNextTime()
    {
        TalkToSkeleton();
        Game.Player.SetAxis("Move Vertical", -1);
        Host.Run(0.2f);
        Game.Player.SetAxis("Move Vertical", 0);
        Press("ConfirmNoMouse", 1);
        Assert.True(Host.RunUntil(() => InteractBoxUIScript.Instance.Target, 2));
        Press("Confirm", 1);
        Assert.Equal("Hello again.", Shown);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AChosenOptionsMicrogameGoesOnByItsResult()
    {
        TalkToSkeleton();
        Press("ConfirmNoMouse", 1);
        Assert.Equal("Try this tape.", Shown);
        Press("Confirm");
        Assert.True(Host.RunUntil(() => MicrogameController.Instance && MicrogameController.Instance.IsGameBusy(), 2));
        Game.Player.SetAxis("Move Horizontal", 1);
        Game.Player.SetAxis("Move Vertical", 1);
        Assert.True(Host.RunUntil(() => Shown == "You woke up!", 6));
        Assert.True(MainCameraScript.Instance.ShowingMicroGameDuringGameplay == false);
    }

    [Fact]
    public void AChunksMicrogameLostGoesOnToItsLoseDialogue()
    {
        TalkToSkeleton();
        Press("ConfirmNoMouse", 1);
        Press("Confirm");
        Assert.True(Host.RunUntil(() => Shown == "Still asleep.", 10));
        Assert.Equal(MicrogameController.GameState.Lost, MicrogameController.LastGameState);
    }

    [Fact]
    public void AWarpLoadsItsSceneAndThePartyArrivesAtTheMatchingPoint()
    {
        Basement();
        int loads = 0;
        SceneManager.sceneLoaded += (scene, mode) => loads++;
        Game.Player.SetAxis("Move Vertical", -1);
        Assert.True(Host.RunUntil(() => InteractBoxUIScript.Instance.Target, 2));
        Game.Player.SetAxis("Move Vertical", 0);
        Press("Confirm", 3);

        Assert.Equal(1, loads);
        Assert.Equal("-1", MainCameraScript.LastWarpMessage);
        Assert.True(Host.RunUntil(() => !PlayerScript.Instance.IsMovingToTarget(), 3));
        Assert.True(Vector3.Distance(new Vector3(6, 0, 2), PlayerScript.Instance.transform.position) < 0.5f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ATriggerVolumeSetsAFlagThatTurnsItsObjectOnAndTheCameraZonePullsTheCamera()
    {
        Basement();
        Assert.False(GameObject.Find("Lamp"));
        Game.Player.SetAxis("Move Horizontal", 1);
        Assert.True(Host.RunUntil(() => GameObject.Find("Lamp"), 2));
        Assert.Equal("on", FileBasedPrefs.GetString("basement_light"));
        Game.Player.SetAxis("Move Horizontal", 0);
        Host.Run(2);
        Assert.True(Vector3.Distance(MainCameraScript.Instance.transform.position, new Vector3(4, 3, -3)) < 0.5f);

        SceneManager.LoadScene(Scenes.Basement);
        Host.Step();
        Assert.True(GameObject.Find("Lamp"));
    }
}
