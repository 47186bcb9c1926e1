/*
 * Checks overworld movement, cameras, dialogue and scene transitions by loading scenes and holding
 * the Rewired player's axes, with Host advancing frames. Each test that checks errors expects
 * Host.Errors to end empty. Basement is the usual start: it begins the game, loads the basement
 * and returns the player once it exists. Use and TalkToSkeleton walk until InteractBoxUIScript
 * reports a target, then press Confirm; Shown reads the dialogue text those presses bring up. One
 * test builds its own screen through Host.Build instead of loading a scene. Others read or set
 * FileBasedPrefs flags that outlast a scene reload.
 */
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
        // Half a second lets the scene load and the party appear before PlayerScript.Instance is
        // read.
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
        // One second of walking forward must cover more than 1 unit of z, with the follower past z
        // = 0.3 but behind the player.
        float walked = player.position.z;
        Assert.True(walked > 1, "walked " + walked);
        Assert.True(follower.position.z > 0.3f && follower.position.z < walked, "follower " + follower.position);
        Assert.True(MainCameraScript.Instance.transform.position.z > -7.5f);
        // The camera must have moved past z = -7.5 and look down at a pitch of 10 to 60 degrees.
        Assert.InRange(MainCameraScript.Instance.transform.eulerAngles.x, 10, 60);

        Game.Player.SetAxis("Run", 1);
        Host.Run(1);
        // With Run held, the second second must cover more than the first. If walking reached z =
        // 1.2, the player must pass 2.4.
        Assert.True(player.position.z - walked > walked, "ran " + (player.position.z - walked));
        Game.Player.SetAxis("Run", 0);

        // Move Vertical is still held. Once the dialogue shows, less than 0.1 of movement is
        // allowed over a full second.
        DialogueScript.Instance.DoDialogue("Stop.");
        Host.Run(0.5f);
        float stopped = player.position.z;
        Host.Run(1);
        Assert.True(player.position.z - stopped < 0.1f);
        Assert.Empty(Host.Errors);
    }

    // Grounded holds on the floor away from where the party starts, and not once the player has run off its edge.
    [Fact]
    public void ThePlayerIsGroundedOnTheFloorAndNotOffItsEdge()
    {
        PlayerScript player = Basement();
        Game.Player.SetAxis("Move Horizontal", -1);
        Game.Player.SetAxis("Run", 1);
        Host.Run(0.5f);
        // Half a second of running left must carry the player past x = -2 while still grounded.
        // Keeping on, the player must drop below y = -1 within 8 seconds and then not be grounded.
        Assert.True(player.transform.position.x < -2, "at " + player.transform.position);
        Assert.True(player.Grounded);
        Assert.True(Host.RunUntil(() => player.transform.position.y < -1, 8), "at " + player.transform.position);
        Assert.False(player.Grounded);
        Assert.Empty(Host.Errors);
    }

    // On a screen set away from the origin, the camera that follows the party stays inside the zone it is kept in.
    [Fact]
    public void TheFollowCameraOnANestedScreenStaysInItsZone()
    {
        Game.Start();
        Transform followCam = null;
        Host.Build(() =>
        {
            // The screen sits at x = 10, so the camera zone at its local origin, 4 wide, spans
            // world x 8 to 12.
            Transform screen = GamePlayer.Build.Object("Screen", null, 10, 0, 0).transform;
            GamePlayer.Build.Object("Floor", screen, 0, -0.5f, 0).AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            Scenes.WorldUI(null);
            Scenes.PlayerGroup(screen, Vector3.zero);
            followCam = GamePlayer.Build.Object("Follow Cam", screen, 0, 5, 0).transform;
            // Unity reports trigger contacts only when one of the colliders has a rigidbody, so
            // the follow cam carries a kinematic one beside its trigger sphere.
            followCam.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            followCam.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            // Sets the named fields: tracking on x and z, speed 5, and an Offset child as the
            // offset.
            GamePlayer.Build.Add<FollowPlayerCamScript>(followCam.gameObject, ("_trackAxis", new Vector3(1, 0, 1)), ("_speed", 5f),
                ("_offset", GamePlayer.Build.Object("Offset", followCam).transform));
            BoxCollider zone = GamePlayer.Build.Object("Camera Zone", screen, 0, 5, 0).AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(4, 2, 4);
        });
        Host.Run(0.5f);
        Game.Player.SetAxis("Move Horizontal", 1);
        // The player runs past x = 15, beyond the zone's edge at 12. After two seconds to settle,
        // the camera must rest at x = 12, to one decimal place.
        Assert.True(Host.RunUntil(() => PlayerScript.Instance.transform.position.x > 15, 3));
        Game.Player.SetAxis("Move Horizontal", 0);
        Host.Run(2);
        Assert.Equal(12, followCam.position.x, 1);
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
        // Walks forward until a prompt appears. The first Confirm shows Hello. and the second
        // shows the question.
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
        // After a short step back, ConfirmNoMouse answers the question; talking again must show
        // Hello again.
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
        // ConfirmNoMouse picks the tape option. Holding both axes during the tape must lead to the
        // win line, with the microgame view closed.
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
        // No input is given, so the lose line must show within ten seconds with the last state
        // Lost.
        Assert.True(Host.RunUntil(() => Shown == "Still asleep.", 10));
        Assert.Equal(MicrogameController.GameState.Lost, MicrogameController.LastGameState);
    }

    // A dialogue left open (not hidden by the button) goes on to the dialogue its chosen option chains.
    [Fact]
    public void ADialogueLeftOpenGoesOnToItsChosenOptionsDialogue()
    {
        Basement();
        DialogueChunk ask = Scenes.Chunk("Another tape?");
        // Build.New creates instances with fields set by name: here a collection holding one
        // Dialogue option named Yes, chained to a single chunk.
        ask.dialogueOptions = (DialogueOptionCollection)GamePlayer.Build.New(typeof(DialogueOptionCollection));
        ask.dialogueOptions.Value = new[]
        {
            (DialogueOption)GamePlayer.Build.New(typeof(DialogueOption), ("name", "Yes"), ("type", DialogueOptionType.Dialogue), ("dialogue", Scenes.Chunks(Scenes.Chunk("Here it is.")))),
        };
        // false leaves the dialogue open, so ConfirmNoMouse picks Yes and its chained line must
        // show.
        DialogueScript.Instance.DoDialogue(ask, false);
        Host.Run(1);
        Press("ConfirmNoMouse", 1);
        Assert.Equal("Here it is.", Shown);
        Assert.Empty(Host.Errors);
    }

    // Walks (on the axis) until the prompt is over the thing, stops and presses Confirm.
    private static void Use(string name, string axis, float value, float seconds = 0.3f)
    {
        Game.Player.SetAxis(axis, value);
        Assert.True(Host.RunUntil(() => InteractBoxUIScript.Instance.Target && InteractBoxUIScript.Instance.Target.name == name, 3), "no prompt over " + name);
        Game.Player.SetAxis(axis, 0);
        Press("Confirm", seconds);
    }

    /// <summary>
    /// True when the player is within half a unit of the position.
    /// </summary>
    private static bool Near(Vector3 position) => Vector3.Distance(position, PlayerScript.Instance.transform.position) < 0.5f;

    [Fact]
    public void TheStairsWarpToTheGraveyardWhereThePartyClimbsOutOfTheTomb()
    {
        Basement();
        int loads = 0;
        // Counts scene loads, so the stairs must cause exactly one.
        SceneManager.sceneLoaded += (scene, mode) => loads++;
        Use("Stairs", "Move Vertical", -1, 3);

        Assert.Equal(1, loads);
        Assert.Equal(Scenes.Graveyard, SceneManager.GetActiveScene().name);
        // The party must be absent until the camera moves past z = -2. It then appears near (0, 0,
        // 1), and the Lid must turn back to identity rotation.
        Assert.Equal("-1", MainCameraScript.LastWarpMessage);
        Assert.False(GameObject.Find("PlayerGroup"));
        Assert.True(Host.RunUntil(() => MainCameraScript.Instance.transform.position.z > -2, 4));
        Assert.True(Host.RunUntil(() => GameObject.Find("PlayerGroup") && Near(new Vector3(0, 0, 1)), 8));
        Transform lid = GameObject.Find("Lid").transform;
        Assert.True(Host.RunUntil(() => lid.rotation == Quaternion.identity, 5));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ThePosterShowsInTheBasementUntilConfirmWhileThePartyWaits()
    {
        Transform player = Basement().transform;
        Use("Poster", "Move Horizontal", -1, 1);
        CanvasGroup overlay = GameObject.Find("Image Overlay").GetComponent<CanvasGroup>();
        // While the poster shows, Move Horizontal is held, yet the player's x must not change to
        // two decimal places.
        Assert.True(overlay.alpha > 0.9f);
        Game.Player.SetAxis("Move Horizontal", 1);
        float x = player.position.x;
        Host.Run(0.5f);
        Assert.Equal(x, player.position.x, 2);

        Press("Confirm", 1);
        Assert.True(overlay.alpha < 0.1f);
        // Confirm hides the overlay; with the axis still held, the party must then move on by more
        // than 1 unit.
        Assert.True(player.position.x - x > 1);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheClassroomDoorLeadsOutToTheSchoolyard()
    {
        Game.Start();
        SceneManager.LoadScene(Scenes.Classroom);
        Host.Run(0.5f);
        Use("Classroom Door", "Move Vertical", -1, 3);
        Assert.Equal(Scenes.SchoolOutside, SceneManager.GetActiveScene().name);
        Assert.True(Host.RunUntil(() => Near(new Vector3(0, 0, 4)), 3));
        Assert.Empty(Host.Errors);
    }

    // Outside the temple the camera follows the party along the path from the bus stop to the temple's door.
    [Fact]
    public void TheTemplesCameraFollowsThePartyAlongThePathToTheDoor()
    {
        Game.Start();
        SceneManager.LoadScene(Scenes.TempleOutside);
        Game.Player.SetAxis("Move Horizontal", -1);
        // Past x = -4 the camera must settle at (-6, 5, -7), turned 15 degrees. Walking on until x
        // + z passes 6.5, it must settle at (0, 4, -2), facing straight ahead.
        Assert.True(Host.RunUntil(() => PlayerScript.Instance.transform.position.x < -4, 3));
        Game.Player.SetAxis("Move Horizontal", 0);
        Host.Run(1);
        Transform camera = MainCameraScript.Instance.transform;
        Assert.True(Vector3.Distance(camera.position, new Vector3(-6, 5, -7)) < 0.2f, "camera at " + camera.position);
        Assert.Equal(15, camera.eulerAngles.y, 0);

        Game.Player.SetAxis("Move Horizontal", 1);
        Game.Player.SetAxis("Move Vertical", 1);
        Assert.True(Host.RunUntil(() => PlayerScript.Instance.transform.position.x + PlayerScript.Instance.transform.position.z > 6.5f, 3));
        Game.Player.SetAxis("Move Horizontal", 0);
        Game.Player.SetAxis("Move Vertical", 0);
        Host.Run(1);
        Assert.True(Vector3.Distance(camera.position, new Vector3(0, 4, -2)) < 0.2f, "camera at " + camera.position);
        Assert.Equal(0, camera.eulerAngles.y, 0);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ATriggerVolumeSetsAFlagThatTurnsItsObjectOnAndTheCameraZonePullsTheCamera()
    {
        Basement();
        // The Lamp starts off. Walking right must set basement_light to on, turn the Lamp on, and
        // draw the camera to about (4, 3, -3).
        Assert.False(GameObject.Find("Lamp"));
        Game.Player.SetAxis("Move Horizontal", 1);
        Assert.True(Host.RunUntil(() => GameObject.Find("Lamp"), 2));
        Assert.Equal("on", FileBasedPrefs.GetString("basement_light"));
        Game.Player.SetAxis("Move Horizontal", 0);
        Host.Run(2);
        Assert.True(Vector3.Distance(MainCameraScript.Instance.transform.position, new Vector3(4, 3, -3)) < 0.5f);

        // After a reload of the basement, the Lamp must exist after one frame, since the flag
        // stays in the save.
        SceneManager.LoadScene(Scenes.Basement);
        Host.Step();
        Assert.True(GameObject.Find("Lamp"));
    }
}
