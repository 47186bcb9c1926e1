/*
 * Drives the main camera and a set of game-wide services reached through the static Instance. Each
 * physics step the camera eases toward a target transform, pulled further toward any active zones.
 * Scene loads run a mask transition first, and microgames can be played over gameplay, repeating
 * while a win is required. Settings held in FileBasedPrefs can be snapshotted and written back.
 * Steam achievements and stats are set only when Steam is initialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melnero.MicroGames;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainCameraScript : MonoBehaviour
{
    public static MainCameraScript Instance;
    /// <summary>
    /// Static, so the value outlives the LoadScene calls made here, which replace this instance.
    /// </summary>
    public static string LastWarpMessage = "-1";

    public Camera Camera;
    public ShakeScript ScreenShake;
    public SwayScript Sway;
    public GameInfo GameInfo;

    [SerializeField] private CameraTarget _startTarget;
    [SerializeField] private GameObject _gameOverScreen;
    [SerializeField] private string _killScreenScene = "KillScreen";
    [SerializeField] private float _gameOverDelay = 2f;
    [SerializeField] private int _defaultSliderValue = 100;
    [SerializeField] private float _followSpeed = 10;

    public bool BlockUserInput { get; set; }
    public bool Paused { get; set; }
    public bool CanPauseWithButton { get; set; }
    public bool ShowingMicroGameDuringGameplay { get; private set; }

    private CameraTarget _target;
    private float _positionSpeed;
    private float _rotationSpeed;
    private readonly List<CameraZone> _zones = new List<CameraZone>();
    private readonly Dictionary<string, int> _savedIntSettings = new Dictionary<string, int>();
    private readonly Dictionary<string, string> _savedStringSettings = new Dictionary<string, string>();

    private void Awake()
    {
        Instance = this;
    }

    // The scene's opening shot, unless an arrival on load (a warp's script) has already chosen one.
    private void Start()
    {
        if (_startTarget && !_target)
        {
            SetToTarget(_startTarget);
        }
    }

    private void FixedUpdate()
    {
        if (!_target)
        {
            return;
        }

        Vector3 position = _target.transform.position;
        Quaternion rotation = _target.transform.rotation;
        // Zones apply in the order they were added, each pulling the already blended pose toward
        // its own target by its strength, so a later zone acts on the result of the earlier ones.
        foreach (CameraZone zone in _zones)
        {
            position = Vector3.Lerp(position, zone.Target.transform.position, zone.PositionStrength);
            rotation = Quaternion.Lerp(rotation, zone.Target.transform.rotation, zone.RotationStrength);
        }
        // Lerping by speed times delta gives an exponential ease. With speed 10 and a 0.02 s step,
        // the camera covers a fifth of the remaining gap per step; a factor of 1 or more snaps it
        // there.
        transform.position = Vector3.Lerp(transform.position, position, _positionSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, _rotationSpeed * Time.deltaTime);
    }

    public void MoveToTarget(CameraTarget target, float positionSpeed = 1, float rotationSpeed = 1)
    {
        _target = target;
        _positionSpeed = positionSpeed;
        _rotationSpeed = rotationSpeed;
    }

    /// <summary>
    /// Jumps straight to the target, then keeps following it at the follow speed. Start calls this
    /// only when no target was set before it ran.
    /// </summary>
    public void SetToTarget(CameraTarget target)
    {
        MoveToTarget(target, _followSpeed, _followSpeed);
        transform.position = target.transform.position;
        transform.rotation = target.transform.rotation;
    }

    public void AddZone(CameraZone zone)
    {
        if (!_zones.Contains(zone))
        {
            _zones.Add(zone);
        }
    }

    public void RemoveZone(CameraZone zone)
    {
        _zones.Remove(zone);
    }

    public void SetWarpMessage(string message)
    {
        LastWarpMessage = message;
    }

    public void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// Requires a ScreenTransitionImageEffect on Camera. A null mask keeps whatever texture is
    /// already assigned.
    /// </summary>
    public Coroutine DoTransition(float speed, float from = 0, float to = 1, float threshold = 0.01f, bool transitionBack = true, Texture2D mask = null)
    {
        ScreenTransitionImageEffect transition = Camera.GetComponent<ScreenTransitionImageEffect>();
        if (mask)
        {
            transition.maskTexture = mask;
        }
        return StartCoroutine(TransitionCor(transition, speed, from, to, threshold, transitionBack));
    }

    private IEnumerator TransitionCor(ScreenTransitionImageEffect transition, float speed, float from, float to, float threshold, bool transitionBack)
    {
        transition.maskValue = from;
        // The value approaches its end exponentially and never quite reaches it, so the threshold
        // ends the loop. At speed 1 it covers about 1.7% of the gap per 60 Hz frame, and unscaled
        // time keeps it moving at a time scale of zero.
        while (Mathf.Abs(transition.maskValue - to) > threshold)
        {
            transition.maskValue = Mathf.Lerp(transition.maskValue, to, speed * Time.unscaledDeltaTime);
            yield return null;
        }
        // With transitionBack the value snaps back to its start once the end is reached. Scene
        // loads pass false, so the screen stays covered until the new scene replaces this one.
        transition.maskValue = transitionBack ? from : to;
    }

    public void LoadLevelWithDefaultExitTransition(string sceneName, object unused = null, float delay = 0, Texture2D mask = null, float speed = 1)
    {
        StartCoroutine(LoadLevelCor(sceneName, delay, mask, speed));
    }

    public void SimpleLoadLevelWithDefaultExitTransition(string sceneName)
    {
        LoadLevelWithDefaultExitTransition(sceneName);
    }

    private IEnumerator LoadLevelCor(string sceneName, float delay, Texture2D mask, float speed)
    {
        // The delay runs in real time, and the time scale is reset to 1 only right before loading.
        // A paused game therefore still loads, and the next scene starts at normal speed.
        yield return new WaitForSecondsRealtime(delay);
        yield return DoTransition(speed, 0, 1, 0.01f, false, mask);
        Time.timeScale = 1;
        SceneManager.LoadScene(sceneName);
    }

    public Coroutine ShowMicroGameDuringGameplay(MicroGame microGame, float bgmVolume, bool needToWin, bool waitBeforeShowing, float showDelay, float hideDelay, Action onScreenHide)
    {
        return StartCoroutine(ShowMicroGameCor(microGame, bgmVolume, needToWin, waitBeforeShowing, showDelay, hideDelay, onScreenHide));
    }

    private IEnumerator ShowMicroGameCor(MicroGame microGame, float bgmVolume, bool needToWin, bool waitBeforeShowing, float showDelay, float hideDelay, Action onScreenHide)
    {
        ShowingMicroGameDuringGameplay = true;
        if (BGMCrossFadeScript.Instance)
        {
            BGMCrossFadeScript.Instance.SetVolumeScale(bgmVolume);
        }
        if (waitBeforeShowing)
        {
            yield return new WaitForSeconds(showDelay);
        }

        // Each round loads the microgame scene, waits until it finishes, waits hideDelay in scaled
        // time, then unloads it. With needToWin, a loss plays the game again, so the loop ends
        // only on a result other than Lost.
        do
        {
            yield return MicrogameController.PlayMicroGame(microGame, this);
            yield return new WaitForSeconds(hideDelay);
            yield return MicrogameController.UnLoadScene(this);
        }
        while (needToWin && MicrogameController.LastGameState == MicrogameController.GameState.Lost);

        onScreenHide?.Invoke();
        if (BGMCrossFadeScript.Instance)
        {
            BGMCrossFadeScript.Instance.SetVolumeScale(1);
        }
        ShowingMicroGameDuringGameplay = false;
    }

    public void ShowGameOverScreen()
    {
        _gameOverScreen.SetActive(true);
        LoadLevelWithDefaultExitTransition(_killScreenScene, null, _gameOverDelay);
    }

    public void ResetKillScreen()
    {
        _gameOverScreen.SetActive(false);
    }

    public float GetSliderRawValue(string playerPrefValue)
    {
        return FileBasedPrefs.GetInt(playerPrefValue, _defaultSliderValue);
    }

    public void SaveSettingsPrefs()
    {
        // Snapshots the stored values of every menu control under this object, inactive ones
        // included. Plain buttons and keys not yet stored are skipped, so SetSettingsPrefs writes
        // back only the keys that existed at snapshot time and leaves other keys as they are.
        _savedIntSettings.Clear();
        _savedStringSettings.Clear();
        foreach (MenuButtonScript button in GetComponentsInChildren<MenuButtonScript>(true))
        {
            if (button.GetValueType() != MenuButtonScript.ValueType.Button && FileBasedPrefs.HasKey(button.PlayerPrefValue))
            {
                _savedIntSettings[button.PlayerPrefValue] = FileBasedPrefs.GetInt(button.PlayerPrefValue);
            }
        }
        foreach (MenuDropdownScript dropdown in GetComponentsInChildren<MenuDropdownScript>(true))
        {
            if (FileBasedPrefs.HasKey(dropdown.PlayerPrefValue))
            {
                _savedStringSettings[dropdown.PlayerPrefValue] = FileBasedPrefs.GetString(dropdown.PlayerPrefValue);
            }
        }
    }

    public void SetSettingsPrefs()
    {
        foreach (KeyValuePair<string, int> setting in _savedIntSettings)
        {
            FileBasedPrefs.SetInt(setting.Key, setting.Value);
        }
        foreach (KeyValuePair<string, string> setting in _savedStringSettings)
        {
            FileBasedPrefs.SetString(setting.Key, setting.Value);
        }
    }

    public void SetAchievement(string achievementID)
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(achievementID);
            SteamUserStats.StoreStats();
        }
    }

    public void ShowAchievementProgress(string progress)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // Expects "stat:value:max", where the stat name doubles as the achievement id. A negative
        // value means one more than the stored stat: with a stored 4, "Stat:-1:5" sets the stat to
        // 5 and, reaching the maximum, unlocks the achievement. A string with fewer parts or
        // non-numbers throws.
        string[] parts = progress.Split(':');
        int value = int.Parse(parts[1]);
        int max = int.Parse(parts[2]);
        if (value < 0)
        {
            SteamUserStats.GetStat(parts[0], out int current);
            value = current + 1;
        }
        SteamUserStats.SetStat(parts[0], value);
        if (value >= max)
        {
            SteamUserStats.SetAchievement(parts[0]);
        }
        SteamUserStats.StoreStats();
    }
}
