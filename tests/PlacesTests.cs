/*
 * Walks through the game's places one scene at a time, checking arrivals, cutscenes, doors and the
 * state they save. Load starts the game, applies any save seeding and sets
 * MainCameraScript.LastWarpMessage before loading the scene, so that message and those saves are
 * in place when the scene starts. Use and Read are the player's two moves: walking until the
 * prompt is over a thing, and confirming a dialogue line. Near, ShotFrom, Party, Shown and Music
 * are the checks. Use and Read are internal, so other test classes in the assembly can call them.
 */
using System;
using System.Linq;
using GamePlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlacesTests
{
    // Enters a place as a warp with this message would (after the saves are set).
    internal static void Load(string scene, string message = "-1", Action saves = null)
    {
        Game.Start();
        saves?.Invoke();
        MainCameraScript.LastWarpMessage = message;
        SceneManager.LoadScene(scene);
        // One step lets the loaded scene's objects start before the test looks at them.
        Host.Step();
    }

    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// The dialogue's text field is read by its field name, so this is the text as it stands on
    /// screen.
    /// </summary>
    private static string Shown => Build.Get<TMPro.TextMeshProUGUI>(DialogueScript.Instance, "_text").text;

    private static Vector3 PlayerAt => PlayerScript.Instance.transform.position;

    /// <summary>
    /// GameObject.Find only finds active objects, and the implicit bool turns a miss into false, so
    /// this is false whenever no active PlayerGroup exists.
    /// </summary>
    private static bool Party => GameObject.Find("PlayerGroup");

    // Walks (on the axis) until the prompt shows over the thing, stops and presses Confirm.
    internal static void Use(string name, string axis = "Move Horizontal", float value = 0)
    {
        // With the default value of 0 the player stands still, so the thing must already be in
        // reach.
        Game.Player.SetAxis(axis, value);
        // The walk is capped at eight seconds, and the failure message names the thing when no
        // prompt appears over it.
        Assert.True(Host.RunUntil(() => InteractBoxUIScript.Instance.Target && InteractBoxUIScript.Instance.Target.name == name, 8), "no prompt over " + name);
        Game.Player.SetAxis(axis, 0);
        Game.Player.Press("Confirm");
        Host.Run(0.5f);
    }

    // Waits for the line, reads it a moment and closes it.
    internal static void Read(string text)
    {
        // A failure reports the text actually shown after up to five seconds.
        Assert.True(Host.RunUntil(() => Shown == text, 5), "shown: " + Shown);
        Host.Run(1);
        Game.Player.Press("Confirm");
        Host.Run(0.5f);
    }

    private static void Near(float x, float z, float maxSeconds)
    {
        // Only x and z are compared, within half a unit, so height is ignored.
        Assert.True(Host.RunUntil(() => new Vector2(PlayerAt.x - x, PlayerAt.z - z).magnitude < 0.5f, maxSeconds), "the player is at " + PlayerAt);
    }

    // Whether the camera is at the shot of this camera target (the one an arrival chose, not the scene's opening shot).
    private static bool ShotFrom(string target) => Vector3.Distance(MainCameraScript.Instance.transform.position, GameObject.Find(target).transform.position) < 0.01f;

    /// <summary>
    /// All the AudioSources on the crossfader, checked for which of them are playing.
    /// </summary>
    private static AudioSource[] Music => BGMCrossFadeScript.Instance.GetComponents<AudioSource>();

    [Fact]
    public void TheSchoolIsReachedByCarFromTheMapAndOnFootFromTheSchool()
    {
        // Arriving from the map, the boys come by car: there is no party and no music until the
        // car is gone, then the party appears and walks to near (2, 1).
        Load(Scenes.SchoolOutside, "FromMap");
        Assert.False(Party);
        Assert.True(GameObject.Find("Boys In Car"));
        Assert.DoesNotContain(Music, x => x.isPlaying);
        Assert.True(Host.RunUntil(() => Party, 5));
        Assert.False(GameObject.Find("Boys In Car"));
        Assert.Contains(Music, x => x.isPlaying);
        Near(2, 1, 3);

        // Arriving from the school, the party is on foot near (0, 4), the car is parked at (4, 0,
        // -2) and the music is already playing.
        Load(Scenes.SchoolOutside, "FromSchool");
        Near(0, 4, 2);
        Assert.False(GameObject.Find("Boys In Car"));
        Assert.Equal(new Vector3(4, 0, -2), GameObject.Find("Car").transform.position);
        Assert.Contains(Music, x => x.isPlaying);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SeatedInClassTheBrosFallAsleepIntoTheDreamAndWakeUpForTheGym()
    {
        Load(Scenes.Classroom, "FromOutside");
        Read("TAKE YOUR SEATS, CLASS.");
        Use("Seat");
        Read("TODAY: THE HISTORY OF DUST...");
        // The line after sitting leads into ClassroomDream, which sets schoolprogress to gotogym.
        Assert.True(Host.RunUntil(() => Scene == "ClassroomDream", 8));
        Assert.Equal("gotogym", FileBasedPrefs.GetString("schoolprogress"));

        // Back in the classroom the boys stay seated until the wake-up line is read, then the
        // party takes their place.
        Assert.True(Host.RunUntil(() => Scene == Scenes.Classroom, 10));
        Assert.True(GameObject.Find("Sitting Boys"));
        Read("WAKE UP, OFF TO THE GYM.");
        Assert.True(Host.RunUntil(() => Party, 2));
        Assert.False(GameObject.Find("Sitting Boys"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheDeskIsAsHighAsTheRaiseDeskWinsInARow()
    {
        Load(Scenes.Classroom, saves: () => FileBasedPrefs.SetInt("ConsecRaiseDeskWins", 2));
        Transform desk = UnityEngine.Object.FindObjectOfType<DeskRaise>().transform;
        // With a streak of 2 wins, the desk is at the base height of y 0.6 and no remark shows.
        Assert.Equal(0.6f, desk.position.y, 3);
        Assert.Equal("base", FileBasedPrefs.GetString("deskheight"));
        Assert.False(GameObject.Find("Tall Desk Remark"));

        Use("Classmate");
        Read("BET YOU CAN'T RAISE YOUR DESK.");
        Assert.True(Host.RunUntil(() => Game.Controller && Game.Controller.IsGameBusy(), 2));
        // Each loop waits until the hand is below y -2 and then flicks Move Horizontal left for
        // one step.
        Transform hand = Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<Transform>().First(x => x.name == "Hand Pivot");
        for (int i = 0; i < 3; i++)
        {
            Host.RunUntil(() => hand.position.y < -2, 2);
            Game.Player.SetAxis("Move Horizontal", -1);
            Host.Step();
            Game.Player.SetAxis("Move Horizontal", 0);
            Host.Run(0.2f);
        }
        // Winning raises the streak from 2 to 3, sets deskheight to high, shows the remark and
        // raises the desk to y 0.9.
        Assert.True(Host.RunUntil(() => !MainCameraScript.Instance.ShowingMicroGameDuringGameplay, 5));
        Assert.Equal(3, FileBasedPrefs.GetInt("ConsecRaiseDeskWins"));
        Assert.Equal("high", FileBasedPrefs.GetString("deskheight"));
        Assert.True(GameObject.Find("Tall Desk Remark"));
        Assert.True(Host.RunUntil(() => Mathf.Abs(desk.position.y - 0.9f) < 0.01f, 2));
    }

    [Fact]
    public void TheCabinLeadsToTheCabinDreamWhileAManShowsUpAtTheDock()
    {
        Load(Scenes.CruiseDeck);
        Use("Cabin Door");
        // Secret Man is absent right after the door and appears within five seconds, and
        // CabinDream then loads.
        Assert.False(GameObject.Find("Secret Man"));
        Assert.True(Host.RunUntil(() => GameObject.Find("Secret Man"), 5));
        Assert.True(Host.RunUntil(() => Scene == "CabinDream", 5));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheTempleElevatorTakesTheBrosUpToTheNextFloorAndItsMusic()
    {
        Load(Scenes.TempleInside);
        Use("Elevator Button");
        // The elevator takes movement away until it arrives, within twelve seconds. The Lobby is
        // then gone and the Salt floor sits at its local origin.
        Assert.False(PlayerScript.CanMove);
        Assert.True(Host.RunUntil(() => PlayerScript.CanMove, 12));
        Assert.False(GameObject.Find("Lobby"));
        Assert.Equal(Vector3.zero, GameObject.Find("Salt").transform.localPosition);
        Near(0, 0, 1);
        Host.Run(2);
        // Single throws unless exactly one source is playing, so this also checks that the old
        // music stopped.
        Assert.Equal("salt", Music.Single(x => x.isPlaying).clip.name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheSewerDrainsAfterItsPipesAreLinkedWhileTheValveWaitsAndStaysDrained()
    {
        Load(Scenes.Sewer);
        Transform water = WaterScript.Instance.transform;
        InteractableScript valve = GameObject.Find("Valve").GetComponent<InteractableScript>();
        Use("Valve");
        Read("THE PIPES ARE ALL MIXED UP.");
        Assert.True(Host.RunUntil(() => Game.Controller && Game.Controller.IsGameBusy(), 2));
        // Game.LinkPipes solves the puzzle from the current pipes, but the water is still at 0 a
        // second later and only drains after the return button closes the game.
        Game.LinkPipes(MG_SewerPipes.Instance.CurrentPipes);
        Host.Run(1);
        Assert.Equal(0, water.position.y);
        Game.Click(Game.Controller.ReturnButton);
        Assert.True(Host.RunUntil(() => !MainCameraScript.Instance.ShowingMicroGameDuringGameplay, 3));
        Host.Run(0.2f);
        // Draining saves SewerWaterLevel as 1 and blocks the valve until the water is below -1.99.
        // One step later the valve takes input again and the Ladder shows.
        Assert.Equal(1, FileBasedPrefs.GetInt("SewerWaterLevel"));
        Assert.False(Build.Get<bool>(valve, "_canInteract"));
        Assert.True(Host.RunUntil(() => water.position.y < -1.99f, 3));
        Host.Step();
        Assert.True(Build.Get<bool>(valve, "_canInteract"));
        Assert.True(GameObject.Find("Ladder"));

        // Reloading the scene places the water straight at -2 from the saved level.
        SceneManager.LoadScene(Scenes.Sewer);
        Host.Step();
        Assert.Equal(-2, WaterScript.Instance.transform.position.y, 3);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheTombLeadsDownToTheBasement()
    {
        Load(Scenes.Graveyard);
        Use("Tomb Stone");
        // The tomb stone warps to the Basement, leaves the warp message at -1 and puts the party
        // near (-6, 0, 2).
        Assert.True(Host.RunUntil(() => Scene == Scenes.Basement, 8));
        Assert.Equal("-1", MainCameraScript.LastWarpMessage);
        Assert.True(Host.RunUntil(() => Vector3.Distance(PlayerScript.Instance.transform.position, new Vector3(-6, 0, 2)) < 0.5f, 3));
        Assert.Empty(Host.Errors);
    }

    // Coming out of the mansion the tomb stays shut: its lid is still, not swung ever faster towards no rotation at all.
    [Fact]
    public void TheTombsLidStaysShutWhenThePartyComesOutOfTheMansion()
    {
        Load(Scenes.Graveyard, "FromEntranceHall");
        Transform lid = GameObject.Find("Lid").transform;
        // Waits for the party to come near (6, 2), then one more second, before checking the lid.
        Near(6, 2, 3);
        Host.Run(1);
        Assert.True(lid.rotation == Quaternion.identity, "lid at " + lid.rotation);
        Assert.Equal(0, Build.Get<float>(UnityEngine.Object.FindObjectOfType<GraveYardScript>(), "_tombCloseVel"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheBusLeavesForItsDestinationWhereItDropsThePartyOff()
    {
        Load(Scenes.TempleOutside);
        // At the bus stop the player walks left. The door then takes the party away until
        // CityOutside loads, and the party is placed near (-4, 2).
        Use("Bus Stop", "Move Horizontal", -1);
        Use("Bus Door");
        Assert.False(Party);
        Assert.True(Host.RunUntil(() => Scene == Scenes.CityOutside, 10));
        Assert.False(Party);
        Assert.True(Host.RunUntil(() => Party, 6));
        Near(-4, 2, 4);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheTempleIsReachedByBusFromTheCityAndItsMusicStartsOnceThePartyIsOut()
    {
        // Arriving from the city, the camera starts at the Bus Camera and the music waits until
        // the party is out.
        Load(Scenes.TempleOutside, "FromCity");
        Assert.False(Party);
        Assert.True(ShotFrom("Bus Camera"));
        Assert.DoesNotContain(Music, x => x.isPlaying);
        Assert.True(Host.RunUntil(() => Party, 6));
        Assert.True(Host.RunUntil(() => Music.Any(x => x.isPlaying), 4));
        Near(-4, 2, 0);
    }

    [Fact]
    public void TheBathroomLeadsBackToWhereTheBrosCameFrom()
    {
        Load(Scenes.SchoolOutside, "FromBathroom");
        // The bathroom door saves SchoolOutside as lastBathroomScene, and Exit returns there near
        // (-4, 4.2) with the Boys Camera shot.
        Use("Bathroom Door");
        Assert.True(Host.RunUntil(() => Scene == Scenes.Bathroom, 4));
        Assert.Equal(Scenes.SchoolOutside, FileBasedPrefs.GetString("lastBathroomScene"));
        // One step lets the bathroom's objects, Right Toilet among them, start.
        Host.Step();
        Assert.True(GameObject.Find("Right Toilet"));
        Use("Exit");
        Assert.True(Host.RunUntil(() => Scene == Scenes.SchoolOutside, 4));
        Near(-4, 4.2f, 3);
        Assert.True(ShotFrom("Boys Camera"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ThePartyWalksIntoTheEntranceHallFromTheDoorItCameBy()
    {
        Load(Scenes.EntranceHall, "FromOutside");
        // Arriving from outside, the party walks in to near (0, -3).
        Near(0, -3, 3);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ReadingTheCitysNewspaperOpensTheManholeDownToTheSewer()
    {
        Load(Scenes.CityOutside);
        Use("Newspaper");
        // The newspaper line stops the player, and the manhole stays shut until the line is read.
        Assert.True(Host.RunUntil(() => Shown.StartsWith("SKELETONS"), 4));
        Assert.False(PlayerScript.CanMove);
        Assert.False(GameObject.Find("Manhole Ladder"));
        // Read is given the shown text itself, because only its start is known here.
        Read(Shown);
        Assert.True(Host.RunUntil(() => PlayerScript.CanMove, 2));
        Assert.True(GameObject.Find("Manhole Ladder"));
        // After reading, the player can move again, the ladder shows and the cover slides past x
        // 5.4.
        Assert.True(Host.RunUntil(() => GameObject.Find("Cover").transform.position.x > 5.4f, 2));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheTeaserShotRunsOnFAndTheDirectorStepsOnSpace()
    {
        Load(Scenes.Teaser);
        // F starts the shot: after three seconds the first follower is left of x -1.9 and the TV
        // is at full scale. Space then puts THIS HALLOWEEN... on screen.
        Input.Press(KeyCode.F);
        Host.Run(3);
        Assert.True(PlayerGroupScript.Instance.Followers[0].transform.position.x < -1.9f);
        Assert.True(GameObject.Find("TV").transform.localScale.x > 0.99f);
        Input.Press(KeyCode.Space);
        Host.Run(1);
        Assert.Equal("THIS HALLOWEEN...", Shown);
        Assert.Empty(Host.Errors);
    }
}
