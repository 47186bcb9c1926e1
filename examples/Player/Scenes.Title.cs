/*
 * Builds the title screen scene and its settings menu from code by creating objects and filling
 * private fields by name through the Build helpers. Button actions are lambdas that capture locals
 * such as title, mainMenu and confirm before those are assigned, and read them only when a button
 * fires, which lets menus and the TitleScreenScript refer to each other. TitleScreenScene looks up
 * the rig child named "Settings" and its "BACK" button, the names that Settings gives the objects
 * it puts on the rig. Menu and Text are small helpers used by both builders.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace GamePlayer
{
    public static partial class Scenes
    {
        public const string TitleScreen = "TitleScreen";

        // The title: publisher, studio and credits cards (Start skips them), the logo, "press Start",
        // the main menu (Continue, New game, Settings) and the question New game asks when there is a save.
        [Scene(TitleScreen)]
        public static void TitleScreenScene()
        {
            // The rig is needed before the main menu, because the SETTINGS button and the BACK
            // listener use its "Settings" child.
            MainCameraScript rig = CameraRig();
            GameObject root = Build.Object("Title");
            Transform canvas = Build.Object("Canvas", root.transform).transform;
            // The cards group is handed to the title as _group, and its three empty texts are
            // added below as _topText, _titleText and _subText.
            CanvasGroup cards = Build.Child<CanvasGroup>(canvas, "Cards");
            GameObject skip = Build.Object("Skip Prompt", canvas);
            // The skip prompt gets two children, one for when a gamepad is connected and one for
            // when none is.
            Build.Add<GamePadSelector>(skip,
                ("_gamepadConnected", Build.Object("Gamepad", skip.transform)),
                ("_noGamepadConnected", Build.Object("Keyboard", skip.transform)));
            TextMeshProUGUI start = Text(canvas, "PRESS START");
            // Hidden at build time; the title receives this object as _start.
            start.gameObject.SetActive(false);

            // The letters share one parent at height 2, the same height as the logo and the logo
            // camera target.
            Transform letters = Build.Object("Letters", root.transform, 0, 2).transform;
            GameObject[] letterObjects = new GameObject[4];
            for (int i = 0; i < letterObjects.Length; i++)
            {
                // x = i - 1.5 centres the four letters on their parent: i = 0..3 gives -1.5, -0.5,
                // 0.5 and 1.5.
                letterObjects[i] = Build.Object("Letter", letters, i - 1.5f);
                letterObjects[i].SetActive(false);
            }
            GameObject logo = Build.Object("Logo", root.transform, 0, 2);
            logo.SetActive(false);
            GameObject logoArt = Build.Object("Logo Art", logo.transform);
            // The lerper moves the logo toward a "Logo Top" target one unit above it (y 3 against
            // y 2), and is passed to the title as _lerpLogo.
            TransformLerper lerper = Build.Lerper(logo, 5, 5, ("pos", Build.Object("Logo Top", root.transform, 0, 3).transform));

            // These three stay null until assigned below, so no button built in between may be
            // pressed before this method returns.
            TitleScreenScript title = null;
            MenuControllerScript mainMenu = null;
            MenuControllerScript confirm = null;
            // The rig must have a child named "Settings": if Find returns null, the SETTINGS
            // lambda fails when pressed and the BACK lookup at the end fails at once.
            Transform settings = rig.transform.Find("Settings");
            Transform menuRoot = Build.Object("Main Menu", logo.transform, 0, -3).transform;
            // Kept in its own variable because the title also needs it as _continueButton.
            MenuButtonScript continueButton = MenuButton(menuRoot, "CONTINUE", () => title.Continue());
            // Option order is Continue, New game, Settings, so Menu makes Continue the default
            // selection; SETTINGS runs its four actions in order, handing control from the main
            // menu to the rig's settings controller.
            mainMenu = Menu(menuRoot.gameObject, continueButton,
                MenuButton(menuRoot, "NEW GAME", () => title.PressNewGameButton()),
                MenuButton(menuRoot, "SETTINGS", () => title.OnOpenSettingsScreen(), () => mainMenu.Deactivate(), () => settings.gameObject.SetActive(true), () => settings.GetComponent<MenuControllerScript>().Activate()));
            GameObject cursor = Build.Object("Cursor", menuRoot);
            // The cursor and the menu are linked both ways: the cursor gets the menu as _menu, and
            // the menu gets the cursor as _cursor.
            Build.Set(mainMenu, "_cursor", Build.Add<UICursorScript>(cursor, ("_speed", 10f), ("_menu", mainMenu), ("_squish", cursor.AddComponent<Squishy3D>())));

            GameObject question = Build.Object("Erase Save", canvas);
            // Hidden until the title raises _onNewGameSelectWithExistingSaveFile below.
            question.SetActive(false);
            Text(question.transform, "A NEW GAME ERASES YOUR SAVE. START OVER?");
            // NO comes first, so it is the default selection; NO closes the question and
            // reactivates the main menu, while YES closes it and starts a new game through the
            // title.
            confirm = Menu(question,
                MenuButton(question.transform, "NO", () => confirm.Deactivate(), () => question.SetActive(false), () => mainMenu.Activate()),
                MenuButton(question.transform, "YES", () => confirm.Deactivate(), () => title.NewGame()));

            // The title is built last because it takes objects made above, such as letterObjects,
            // mainMenu and continueButton; each pair names one of its fields.
            title = Build.Add<TitleScreenScript>(root,
                ("_fadeSpeed", 4f),
                ("_showTime", 2f),
                ("_group", cards),
                ("_topText", Text(cards.transform, "")),
                ("_titleText", Text(cards.transform, "")),
                ("_subText", Text(cards.transform, "")),
                ("_black", Build.Child<Image>(canvas, "Black")),
                ("_filter", Build.Renderer(Build.Object("Filter", root.transform))),
                ("_spook", Build.Renderer(Build.Object("Spook", root.transform))),
                ("_fakeLetterboxd", Build.Object("Letterbox", canvas).AddComponent<RectTransform>()),
                ("_camTarget", Build.Target("Logo Cam Target", root.transform, 0, 2, -10)),
                ("_pp", Build.Child<PostProcessVolume>(root.transform, "Post Processing")),
                ("_letters", letterObjects),
                ("_logoFlash", Build.Renderer(Build.Object("Logo Flash", logo.transform))),
                ("_logoShake", logo.AddComponent<ShakeScript>()),
                ("_skipParent", skip),
                ("_exitCamTarget", Build.Target("Exit Cam Target", root.transform, 0, 0, -2)),
                ("_start", start.gameObject),
                ("_snd", Build.Sounds(root.transform, "intro music", "tumble land", "locked", "theme")),
                ("_bouncers", new[] { Build.Add<BouncerScript>(logoArt, ("_force", 5f), ("_gravity", 40f), ("_bounceScale", 0.4f), ("_bounceVelocityCutoff", 1f)) }),
                ("_squishes", new[] { logoArt.AddComponent<Squishy3D>() }),
                ("_skipCanvas", skip.AddComponent<CanvasGroup>()),
                ("_lerpLogo", lerper),
                ("_mainMenu", mainMenu),
                ("_continueButton", continueButton),
                ("_alarmGame", Microgames.IntroAlarm()));
            // When New game is chosen while a save exists, the main menu is swapped for the erase
            // question, which then has control.
            Build.Get<UnityEvent>(title, "_onNewGameSelectWithExistingSaveFile").AddPersistentListener(() =>
            {
                mainMenu.Deactivate();
                question.SetActive(true);
                confirm.Activate();
            });
            // Returning from the pause puts control back in the main menu.
            Build.Get<UnityEvent>(title, "_onContinueMenuAfterPause").AddPersistentListener(() => mainMenu.Activate());
            Build.Object("Steam Test", root.transform).AddComponent<SteamTest>();
            // Closing the settings of this scene's rig returns to the title's main menu (the scene holds this listener on the rig's BACK).
            Build.Get<UnityEvent>(settings.Find("BACK").GetComponent<MenuButtonScript>(), "_onSelected").AddPersistentListener(title.ContinueMenuAfterPause);
        }

        // The settings menu, on the camera rig, where MainCameraScript keeps its values through a New game.
        private static void Settings(Transform rig)
        {
            // The settings tree is built inside the callback given to Host.Build.
            Host.Build(() =>
            {
                GameObject root = Build.Object("Settings", rig);
                // Hidden until the title's SETTINGS button shows it.
                root.SetActive(false);
                // Null placeholders again: the lambdas below read them only when pressed, after
                // the assignments further down.
                MenuControllerScript menu = null;
                MenuDropdownScript dropdown = null;
                MenuButtonScript resolution = null;
                MenuButtonScript sensitivity = null;
                sensitivity = MenuButton(root.transform, "MOUSE SENSITIVITY", () => sensitivity.ChangeValue());
                // A slider from 10 to 200 in steps of 10 has 20 positions, and its default of 100
                // sits nine steps above the minimum.
                Build.Set(sensitivity, "_valueType", MenuButtonScript.ValueType.Slider);
                // The value is kept under the name "MouseSensitivity".
                sensitivity.PlayerPrefValue = "MouseSensitivity";
                Build.Set(sensitivity, "_defaultValue", 100);
                Build.Set(sensitivity, "_minValue", 10);
                Build.Set(sensitivity, "_maxValue", 200);
                Build.Set(sensitivity, "_incrementValue", 10);
                // The lower direction of the slider runs LowerSliderValue on the same button.
                Build.Get<UnityEvent>(sensitivity, "_onLowerValue").AddPersistentListener(sensitivity.LowerSliderValue);

                // The resolution list has a place of its own beside the settings, whose group fades out while the list is open.
                GameObject list = Build.Object("Resolution Dropdown", rig);
                TMP_Dropdown options = list.AddComponent<TMP_Dropdown>();
                options.AddOptions(new List<string> { "1920 x 1080", "1280 x 720" });
                Transform viewport = Build.Child<ScrollRect>(list.transform, "Viewport").transform;
                // One button per dropdown option: it stores the choice, closes the list and
                // reactivates the settings menu with RESOLUTION selected.
                foreach (TMP_Dropdown.OptionData option in options.options)
                {
                    MenuButton(viewport, option.text, () => dropdown.SetPlayerPref(null), () => dropdown.Deactivate(), () => menu.Activate(resolution));
                }
                CanvasGroup shown = list.AddComponent<CanvasGroup>();
                // With alpha 0 the list starts invisible, and the dropdown controller fades it in
                // through _group.
                shown.alpha = 0;
                // The chosen resolution is kept under the name "Resolution".
                dropdown = Build.Add<MenuDropdownScript>(list, ("_axisDir", -1), ("_group", shown), ("_showMenuFadeSpeed", 10f), ("PlayerPrefValue", "Resolution"));
                // RESOLUTION gives control from the settings menu to the dropdown, which it
                // captures before the assignment on the line above runs.
                resolution = MenuButton(root.transform, "RESOLUTION", () => menu.Deactivate(), () => dropdown.Activate());

                // The controls page, beside the settings too: one child per action, lit while it is pressed.
                GameObject page = Build.Object("Controls", rig);
                page.SetActive(false);
                GameObject display = Build.Object("Controls Display", page.transform);
                display.AddComponent<Squishy3D>();
                Transform buttons = Build.Object("Buttons", display.transform).transform;
                // Each child is named after an input action, with a leading minus for the negative
                // direction of an axis, so LEFT is "-Move Horizontal" and RIGHT is "Move
                // Horizontal".
                foreach ((string action, string label) in new[] { ("-Move Horizontal", "LEFT"), ("Move Horizontal", "RIGHT"), ("Move Vertical", "UP"), ("-Move Vertical", "DOWN"),
                    ("Confirm", "CONFIRM"), ("ConfirmNoMouse", "MENU CONFIRM"), ("Run", "RUN"), ("Start", "START"), ("Drum Left", "DRUM LEFT"), ("Drum Right", "DRUM RIGHT"), ("Mouse Click", "CLICK") })
                {
                    GameObject lit = Text(buttons, label).gameObject;
                    lit.name = action;
                    // The labels start hidden and are found through _buttonParent.
                    lit.SetActive(false);
                }
                // The curve runs linearly from 1 at time 0 down to 0 at time 1.
                Build.Add<ControlsScript>(display, ("_buttonParent", buttons), ("animation", AnimationCurve.Linear(0, 1, 1, 0)));
                MenuControllerScript controls = null;
                MenuButtonScript openControls = MenuButton(root.transform, "CONTROLS", () => menu.Deactivate(), () => page.SetActive(true), () => controls.Activate());
                // The controls BACK passes openControls to Activate, so the settings menu reopens
                // with CONTROLS selected.
                controls = Menu(page, MenuButton(page.transform, "BACK", () => controls.Deactivate(), () => page.SetActive(false), () => menu.Activate(openControls)));

                // The options run sensitivity, resolution, controls and BACK, so sensitivity is
                // the default selection; this BACK only hides the settings root.
                menu = Menu(root, sensitivity, resolution, openControls, MenuButton(root.transform, "BACK", () => menu.Deactivate(), () => root.SetActive(false)));
            });
        }

        // A menu: Move Vertical down goes to the next option; options wait a moment after it opens.
        private static MenuControllerScript Menu(GameObject gameObject, params MenuSelectable[] options)
        {
            // options[0] becomes _defaultSelected, so calling Menu with no options throws; the
            // CanvasGroup is added to the menu's own object and used as _group.
            return Build.Add<MenuControllerScript>(gameObject,
                ("_axisDir", -1),
                ("_controlDelay", 0.1f),
                ("_group", gameObject.AddComponent<CanvasGroup>()),
                ("_selectables", options),
                ("_defaultSelected", options[0]),
                ("_showMenuFadeSpeed", 10f));
        }

        /// <summary>
        /// Creates a TextMeshProUGUI child named "Text" under the parent and sets its string; the
        /// title cards pass "" for texts that the title fills later.
        /// </summary>
        private static TextMeshProUGUI Text(Transform parent, string text)
        {
            TextMeshProUGUI shown = Build.Child<TextMeshProUGUI>(parent, "Text");
            shown.text = text;
            return shown;
        }
    }
}
