/*
 * Drives the title screen and its menus with Game.Player input, running the host between presses
 * and checking the selected button, saved prefs and the active scene. Each test calls Game.Start
 * first. MainMenu then loads the title and returns the main menu controller once Start has been
 * pressed twice. Move, Select and Loads are the input and wait steps the tests chain in a fixed
 * order, so each press lands on the menu the previous press opened. Settings go through
 * FileBasedPrefs, which tests seed before building the menu and read back after a choice.
 */
using GamePlayer;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Every helper and test here reads this one player, so the helpers only work after a test has
    /// called Game.Start.
    /// </summary>
    private static Rewired.Player Player => Game.Player;

    // Loads the title, skips its cards with Start, and opens the main menu with Start once the logo has landed.
    private static MenuControllerScript MainMenu()
    {
        SceneManager.LoadScene(Scenes.TitleScreen);
        Player.Press("Start");
        Host.Run(3);
        Player.Press("Start");
        // Half a second is the same wait after which StartSkipsTheCardsAndThenOpensTheMainMenu
        // finds the menu reporting CanControl.
        Host.Run(0.5f);
        // The menu is read by its field name through Build.Get, so renaming _mainMenu in
        // TitleScreenScript breaks every test that calls this.
        return Build.Get<MenuControllerScript>(Object.FindObjectOfType<TitleScreenScript>(), "_mainMenu");
    }

    /// <summary>
    /// The axis is held for one step and set back to zero for another, so two Move calls in a row
    /// count as two separate moves, as the double calls below need.
    /// </summary>
    private static void Move(string axis, float value)
    {
        Player.SetAxis(axis, value);
        Host.Step();
        Player.SetAxis(axis, 0);
        Host.Step();
    }

    /// <summary>
    /// ConfirmNoMouse is the default because the menus confirm with it; the resolution list takes
    /// Confirm instead. The half-second run lets the chosen page open before the next input.
    /// </summary>
    private static void Select(string action = "ConfirmNoMouse")
    {
        Player.Press(action);
        Host.Run(0.5f);
    }

    private static bool Loads(string scene)
    {
        // Gives false rather than throwing when the scene is not active within three seconds, so
        // callers wrap it in Assert.True.
        return Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, 3);
    }

    [Fact]
    public void StartSkipsTheCardsAndThenOpensTheMainMenu()
    {
        Game.Start();
        SceneManager.LoadScene(Scenes.TitleScreen);
        // With no input yet, the title still shows the publisher card.
        Host.Run(1.5f);
        TitleScreenScript title = Object.FindObjectOfType<TitleScreenScript>();
        Assert.Equal("NIGHTOWL PUBLISHING", Build.Get<TextMeshProUGUI>(title, "_titleText").text);
        // The first Start hides the skip prompt but leaves the menu without control; only the
        // second Start gives it control.
        Player.Press("Start");
        Host.Run(3);
        Assert.False(Build.Get<GameObject>(title, "_skipParent").activeSelf);
        Assert.False(Build.Get<MenuControllerScript>(title, "_mainMenu").CanControl);
        Player.Press("Start");
        Host.Run(0.5f);
        Assert.True(Build.Get<MenuControllerScript>(title, "_mainMenu").CanControl);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NewGameOnAnEmptySaveLoadsInitialMicroGamesAndKeepsTheSettings()
    {
        Game.Start();
        // This setting is saved before New Game and must still read 50 afterwards.
        FileBasedPrefs.SetInt("MouseSensitivity", 50);
        // With no save, the cursor starts on NEW GAME.
        Assert.Equal("NEW GAME", MainMenu().GetCurrentSelected().name);
        Player.Press("ConfirmNoMouse");
        Assert.True(Loads("InitialMicroGames"));
        Assert.Equal(50, FileBasedPrefs.GetInt("MouseSensitivity"));
        // New Game marks the intro as played and records one IntroAlarm win.
        Assert.Equal("true", FileBasedPrefs.GetString("HasPlayedIntro"));
        Assert.Equal(1, FileBasedPrefs.GetInt("IntroAlarm_WonCount"));
    }

    [Fact]
    public void ContinueNeedsASaveAndLoadsContinueFromScene()
    {
        Game.Start();
        MenuControllerScript menu = MainMenu();
        // With no save, moving up leaves NEW GAME selected, because CONTINUE is not selectable.
        Move("Move Vertical", 1);
        Assert.Equal("NEW GAME", menu.GetCurrentSelected().name);
        Assert.False(GameObject.Find("CONTINUE").GetComponent<MenuButtonScript>().IsButtonSelectable);

        // These three keys are enough for the menu to treat the game as saved, so a fresh MainMenu
        // starts on CONTINUE.
        FileBasedPrefs.SetString("LastPlayedCollection", "basement");
        FileBasedPrefs.SetString("ContinueFromScene", "MapScreen");
        FileBasedPrefs.SetInt("IntroAlarm_WonCount", 3);
        Assert.Equal("CONTINUE", MainMenu().GetCurrentSelected().name);
        Player.Press("ConfirmNoMouse");
        Assert.True(Loads("MapScreen"));
        // Continue leaves the saved win count at 3, whereas New Game sets it to 1.
        Assert.Equal(3, FileBasedPrefs.GetInt("IntroAlarm_WonCount"));
    }

    [Fact]
    public void NewGameWithASaveAsksFirstThenWipesIt()
    {
        Game.Start();
        FileBasedPrefs.SetString("LastPlayedCollection", "basement");
        MenuControllerScript menu = MainMenu();
        // With a save the cursor starts on CONTINUE, so one step down reaches NEW GAME.
        Move("Move Vertical", -1);
        Select();
        // Confirming opens the Erase Save prompt. It takes control from the main menu and starts
        // on NO, and nothing is wiped yet.
        Assert.False(menu.CanControl);
        Assert.Equal("basement", FileBasedPrefs.GetString("LastPlayedCollection"));
        Assert.Equal("NO", GameObject.Find("Erase Save").GetComponent<MenuControllerScript>().GetCurrentSelected().name);

        // One step down leaves NO, and only confirming that choice wipes LastPlayedCollection and
        // starts the new game.
        Move("Move Vertical", -1);
        Player.Press("ConfirmNoMouse");
        Assert.True(Loads("InitialMicroGames"));
        Assert.False(FileBasedPrefs.HasKey("LastPlayedCollection"));
    }

    [Fact]
    public void ASliderMovedWithMoveHorizontalIsSavedAndReadBack()
    {
        Game.Start();
        MainMenu();
        // Without a save, one step down from NEW GAME and a confirm open the settings, where the
        // selected row is the MouseSensitivity slider.
        Move("Move Vertical", -1);
        Select();
        // One push right saves 110, and two pushes left then read back 90. So the slider starts at
        // 100 and each push moves it by 10.
        Move("Move Horizontal", 1);
        Assert.Equal(110, FileBasedPrefs.GetInt("MouseSensitivity"));
        Move("Move Horizontal", -1);
        Move("Move Horizontal", -1);
        Assert.Equal(90f, MainCameraScript.Instance.GetSliderRawValue("MouseSensitivity"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheResolutionListShowsWhileOpenIsSavedAsResolutionAndBackReturnsToTheMainMenu()
    {
        Game.Start();
        MenuControllerScript menu = MainMenu();
        Move("Move Vertical", -1);
        Select();
        // The row below the slider opens the resolution list.
        Move("Move Vertical", -1);
        Select();
        // Every CanvasGroup above the first entry must be mostly opaque, because a faded parent
        // group would hide the list even with the entry active.
        CanvasGroup[] groups = GameObject.Find("1920 x 1080").GetComponentsInParent<CanvasGroup>();
        Assert.NotEmpty(groups);
        Assert.All(groups, group => Assert.True(group.alpha > 0.5f, group.name + " hides the list"));
        // One row below 1920 x 1080 is 1280 x 720, and it is saved as that exact string.
        Move("Move Vertical", -1);
        Select("Confirm");
        Assert.Equal("1280 x 720", FileBasedPrefs.GetString("Resolution"));
        // Back in the settings, two more rows down pass CONTROLS to the row that hands control
        // back to the main menu.
        Move("Move Vertical", -1);
        Move("Move Vertical", -1);
        Select();
        Assert.True(menu.CanControl);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheDebugKeysWorkOnlyInADebugBuild()
    {
        Game.Start();
        FileBasedPrefs.SetString("LastPlayedCollection", "basement");
        // In a build that is not a debug build, R and M do nothing: the save key stays and the
        // title stays active.
        SceneManager.LoadScene(Scenes.TitleScreen);
        Input.Press(KeyCode.R);
        Input.Press(KeyCode.M);
        Host.Run(0.1f);
        Assert.True(FileBasedPrefs.HasKey("LastPlayedCollection"));
        Assert.Equal(Scenes.TitleScreen, SceneManager.GetActiveScene().name);

        // Once Debug.isDebugBuild is set, R removes the save key within one step and M loads
        // MapScreen.
        Debug.isDebugBuild = true;
        Input.Press(KeyCode.R);
        Host.Step();
        Assert.False(FileBasedPrefs.HasKey("LastPlayedCollection"));
        Input.Press(KeyCode.M);
        Assert.True(Loads("MapScreen"));
    }

    [Fact]
    public void ThePromptsFollowTheLastControllerUsed()
    {
        Game.Start();
        SceneManager.LoadScene(Scenes.TitleScreen);
        Host.Step();
        GamePadSelector prompts = Object.FindObjectOfType<GamePadSelector>();
        GameObject gamepad = Build.Get<GameObject>(prompts, "_gamepadConnected");
        GameObject keyboard = Build.Get<GameObject>(prompts, "_noGamepadConnected");
        // The gamepad prompts start hidden when no controller has been used.
        Assert.False(gamepad.activeSelf);
        // Making a joystick the last controller swaps the two prompt objects within a step.
        ReInput.controllers.SetLastController(ControllerType.Joystick);
        Host.Step();
        Assert.True(gamepad.activeSelf);
        Assert.False(keyboard.activeSelf);
    }

    // From the main menu: SETTINGS, then its CONTROLS.
    private static void OpenTheControlsPage()
    {
        Game.Start();
        MainMenu();
        Move("Move Vertical", -1);
        Select();
        // Two rows below the slider is CONTROLS.
        Move("Move Vertical", -1);
        Move("Move Vertical", -1);
        Select();
    }

    [Fact]
    public void TheControlsPageLightsTheChildOfEachPressedActionAndBackReturnsToTheSettings()
    {
        OpenTheControlsPage();
        Transform buttons = Game.Find("Buttons");
        GameObject start = buttons.Find("Start").gameObject;
        GameObject left = buttons.Find("-Move Horizontal").gameObject;

        // A pressed button lights its child only on the step of the press, and the next step
        // clears it.
        Player.Press("Start");
        Host.Step();
        Assert.True(start.activeSelf);
        Host.Step();
        Assert.False(start.activeSelf);

        // An axis lights a child named after its sign: a negative Move Horizontal lights -Move
        // Horizontal while held and clears it at 0.
        Player.SetAxis("Move Horizontal", -1);
        Host.Step();
        Assert.True(left.activeSelf);
        Assert.False(start.activeSelf);
        Player.SetAxis("Move Horizontal", 0);
        Host.Step();
        Assert.False(left.activeSelf);

        // Leaving the page hides Buttons and returns to the settings with CONTROLS still selected.
        Select();
        Assert.False(buttons.gameObject.activeInHierarchy);
        Assert.Equal("CONTROLS", GameObject.Find("Settings").GetComponent<MenuControllerScript>().GetCurrentSelected().name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AKeyOnTheControlsPageTiltsItForAboutASecond()
    {
        OpenTheControlsPage();
        Transform display = Game.Find("Controls Display");

        // Half a second after the press the tilt still changes from one step to the next, and one
        // second later it has settled.
        Player.Press("Drum Left");
        Host.Run(0.5f);
        float tilt = display.localEulerAngles.z;
        Host.Step();
        Assert.NotEqual(tilt, display.localEulerAngles.z);
        Host.Run(1);
        tilt = display.localEulerAngles.z;
        Host.Step();
        Assert.Equal(tilt, display.localEulerAngles.z);
    }
}
