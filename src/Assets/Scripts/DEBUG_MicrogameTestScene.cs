/*
 * Launches a single microgame by typing part of its name. All MicroGame assets under Resources
 * "Microgames" are sorted by name length, so a substring search picks the shortest matching name.
 * OnValueChanged previews the match while typing, and LoadMicroGame runs it on Return, hiding the
 * UI until the MicrogameController coroutine finishes. The search, microgame message and
 * infinite-time setting persist through FileBasedPrefs. DEBUG_TestingMicrogames is set "true" on
 * Start and "false" on OnDestroy.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class DEBUG_MicrogameTestScene : MonoBehaviour
{
    private MicroGame[] _microgames;
    [SerializeField] private TMP_InputField _inputField = default;
    [SerializeField] private TextMeshProUGUI _preview = default;
    [SerializeField] private EventSystem _eventSystem = default;
    [SerializeField] private Toggle _infiniteTimeToggle = default;
    [SerializeField] private GameObject _UI = default;

    [SerializeField] private TMP_InputField _messageField = default;

    private bool _useLastSearched = true;

    private void Start()
    {
        // Because of this ordering, typing "cat" matches "Cat" before "Catapult".
        _microgames = Resources.LoadAll<MicroGame>("Microgames").OrderBy(x => x.name.Length).ToArray();
        _eventSystem.SetSelectedGameObject(_inputField.gameObject);

        _infiniteTimeToggle.isOn = FileBasedPrefs.GetString("DEBUG_InfiniteTime", "false") == "true";

        FileBasedPrefs.SetString("DEBUG_TestingMicrogames", "true");
        Debug.Log("TESTING MICROGAMES");

        _messageField.SetTextWithoutNotify(FileBasedPrefs.GetString("DEBUG_MicrogameMessage", ""));
        MicrogameController.MicroGameMessage = FileBasedPrefs.GetString("DEBUG_MicrogameMessage", "");
        // OnValueChanged clears _useLastSearched, so it is set back to true afterwards; pressing
        // Return without typing reruns the saved search.
        OnValueChanged(FileBasedPrefs.GetString("DEBUG_LastSearch", ""));
        _useLastSearched = true;
    }

    public void LoadMicroGame(string game)
    {
        // Ignored unless Return went down this frame, so edits to the field do nothing until
        // Return is pressed.
        if (!Input.GetKeyDown(KeyCode.Return))
        {
            return;
        }

        // If nothing was typed since the UI last opened, the saved search replaces the passed
        // text.
        if (_useLastSearched)
        {
            game = FileBasedPrefs.GetString("DEBUG_LastSearch", "");
        }

        if (game != "")
        {
            MicroGame gameToLoad = _microgames.FirstOrDefault(x => x.name.ToLower().Contains(game.ToLower()));

            // With no match, the field is cleared and refocused, and the saved search stays
            // unchanged.
            if (gameToLoad == null)
            {
                _inputField.text = "";
                _eventSystem.SetSelectedGameObject(_inputField.gameObject);
                return;
            }
            FileBasedPrefs.SetString("DEBUG_LastSearch", game);

            Debug.Log("load " + gameToLoad.name);
            StartCoroutine(LoadGameCor(gameToLoad));
        }
    }

    private IEnumerator LoadGameCor(MicroGame microGameToLoad)
    {
        DisableUI();

        // Waits for the whole microgame run before the UI comes back.
        yield return MicrogameController.PlayMicroGame(microGameToLoad, this, true);

        EnableUI();
    }

    private void EnableUI()
    {
        // Pausing by button is disabled while the search UI is active and enabled while a game
        // runs; DisableUI reverses each setting.
        MainCameraScript.Instance.CanPauseWithButton = false;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;
        _inputField.gameObject.SetActive(true);
        _inputField.ActivateInputField();
        _eventSystem.SetSelectedGameObject(_inputField.gameObject);
        _UI.SetActive(true);
        _useLastSearched = true;
    }

    private void DisableUI()
    {
        _inputField.text = "";
        _inputField.DeactivateInputField();
        _inputField.gameObject.SetActive(false);
        _UI.SetActive(false);
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Confined;
        MainCameraScript.Instance.CanPauseWithButton = true;
    }

    public void OnValueChanged(string text)
    {
        // Any typed change makes the next Return use the typed text instead of the saved search.
        _useLastSearched = false;

        _preview.text = "";
        if (text == "")
        {
            return;
        }

        MicroGame gameToLoad = _microgames.FirstOrDefault(x => x.name.ToLower().Contains(text.ToLower()));

        if (gameToLoad)
        {
            _preview.text = gameToLoad.name.ToLower();
        }
    }

    public void SetInfiniteTime(bool infiniteTime)
    {
        FileBasedPrefs.SetString("DEBUG_InfiniteTime", infiniteTime ? "true" : "false");
    }

    private void OnDestroy()
    {
        FileBasedPrefs.SetString("DEBUG_TestingMicrogames", "false");

        Debug.Log("NO LONGER TESTING MICROGAMES");
    }

    public void OnValueChangedMessageBox(string message)
    {
        MicrogameController.MicroGameMessage = message;
        FileBasedPrefs.SetString("DEBUG_MicrogameMessage", message);
    }

    [ButtonMethod(ButtonMethodDrawOrder.AfterInspector)]
    private void CreateAllScreenshots()
    {
        // Only runs in play mode inside the editor, since the coroutine needs a running scene.
        if (Application.isPlaying && Application.isEditor)
        {
            StartCoroutine(CreateAllScreenshotsCor());
        }
    }

    private IEnumerator CreateAllScreenshotsCor()
    {
        DisableUI();

        foreach(MicroGame microGame in _microgames)
        {
            // Loads and unloads each microgame in turn, waiting for each step before the next.
            yield return MicrogameController.LoadMicroGameAndScene(microGame, this);
            yield return MicrogameController.UnLoadScene(this);
        }

        EnableUI();
    }
}
