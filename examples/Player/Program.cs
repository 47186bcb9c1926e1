using System;
using System.Collections.Generic;
using System.Globalization;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace GamePlayer
{
    // The start: with Steam running (as a Steam client would have it), loads a scene (by default the intro,
    // or the title once the save says the intro was played), runs one frame and plays it on typed commands, one a line:
    //   ACTION            presses a Rewired action for one frame (Start, ConfirmNoMouse, Drum Left, ...)
    //   ACTION VALUE      holds an axis (Move Vertical -1; back with Move Vertical 0)
    //   key KEY           presses a keyboard key (key Return, key T)
    //   select NAME       selects the input field of that name, as a mouse click on it does (select Message)
    //   type TEXT         types into the selected input field
    //   wait SECONDS      runs that much game time
    //   quit
    // It prints each scene load, each text the game shows, each shot the camera moves to and each microgame's result.
    public static class Program
    {
        private static readonly Dictionary<TMP_Text, string> ShownTexts = new Dictionary<TMP_Text, string>();
        private static MicrogameController.GameState _lastState = MicrogameController.GameState.Exited;
        private static int _errorsShown;
        private static CameraTarget _lastShot;

        public static int Main(string[] args)
        {
            SteamManager.HostStart(Environment.UserName);
            Scenes.Register();
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene: " + scene.name);
            SceneManager.LoadScene(args.Length > 0 ? args[0] : FirstScene());
            Run(0);
            Rewired.Player player = ReInput.players.GetPlayer(0);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "" || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    Do(line, player);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException)
                {
                    Console.WriteLine("? " + e.Message);
                }
            }
            return 0;
        }

        // The scene a launch with no SCENE opens: the title once the save holds HasPlayedIntro (the intro and New game write it), else the intro.
        public static string FirstScene()
        {
            return FileBasedPrefs.GetString("HasPlayedIntro", "") == "true" ? Scenes.TitleScreen : Scenes.Intro;
        }

        private static void Do(string line, Rewired.Player player)
        {
            int space = line.LastIndexOf(' ');
            string word = line.Split(' ')[0];
            string rest = line.Substring(word.Length).Trim();
            if (word == "wait")
            {
                Run(float.Parse(rest, CultureInfo.InvariantCulture));
            }
            else if (word == "key")
            {
                Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                Run(0);
            }
            else if (word == "select")
            {
                GameObject field = GameObject.Find(rest);
                if (!field || !field.GetComponent<TMP_InputField>() || !EventSystem.current)
                {
                    throw new ArgumentException("no input field named " + rest);
                }
                EventSystem.current.SetSelectedGameObject(field);
                Run(0);
            }
            else if (word == "type")
            {
                GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
                TMP_InputField field = selected ? selected.GetComponent<TMP_InputField>() : null;
                if (!field)
                {
                    throw new ArgumentException("no input field is selected");
                }
                field.Type(rest);
                Run(0);
            }
            else if (space > 0 && float.TryParse(line.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                player.SetAxis(line.Substring(0, space), value);
            }
            else
            {
                player.Press(line);
                Run(0);
            }
        }

        private static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            do
            {
                Host.Step();
                Report();
            }
            while (Time.unscaledTime < end - 0.001f);
        }

        private static void Report()
        {
            foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            {
                CanvasGroup group = text.GetComponentInParent<CanvasGroup>();
                if (text.GetComponent<LetterScript>() || group && group.alpha < 0.01f)
                {
                    continue;
                }
                if (!ShownTexts.TryGetValue(text, out string shown) || shown != text.text)
                {
                    ShownTexts[text] = text.text;
                    if (!string.IsNullOrEmpty(text.text))
                    {
                        Console.WriteLine("text: " + text.text);
                    }
                }
            }

            CameraTarget shot = MainCameraScript.Instance ? Build.Get<CameraTarget>(MainCameraScript.Instance, "_target") : null;
            if (shot != _lastShot && shot)
            {
                Console.WriteLine("camera: " + shot.name);
            }
            _lastShot = shot;

            MicrogameController controller = MicrogameController.Instance;
            MicrogameController.GameState state = controller ? controller.CurrentGameState : MicrogameController.GameState.Exited;
            if (state != _lastState && controller && controller.CurrentMicroGame)
            {
                Console.WriteLine(state == MicrogameController.GameState.Active
                    ? "microgame: " + controller.CurrentMicroGame.name
                    : "result: " + controller.CurrentMicroGame.name + " " + state);
            }
            _lastState = state;

            for (; _errorsShown < Host.Errors.Count; _errorsShown++)
            {
                Console.WriteLine("error: " + Host.Errors[_errorsShown].Message);
            }
        }
    }
}
