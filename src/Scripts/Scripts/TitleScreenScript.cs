/*
 * Runs the title screen. Start launches TitleCor, a timed sequence of credit cards, fades and a
 * camera move. TitleCor then hands over to LogoCor, which drops in the logo, starts the idle
 * animations and waits for Start before activating the main menu. The coroutines only flip flags,
 * and FixedUpdate eases the fades, filter, letterbox and skip prompt toward those flags every
 * step. Pressing Start while skipping is allowed cuts TitleCor short and jumps straight to
 * LogoCor. Menu callbacks leave through ContinueCor, which plays a transition and loads the saved
 * scene.
 */
using MyBox;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleScreenScript : MonoBehaviour
{
    /// <summary>
    /// Rate used by FixedUpdate to fade the credit-card group in and out.
    /// </summary>
    [SerializeField] float _fadeSpeed;
    /// <summary>
    /// Seconds each credit card is requested visible before it starts fading out.
    /// </summary>
    [SerializeField] float _showTime;
    [Space]
    [SerializeField] CanvasGroup _group;
    [SerializeField] TextMeshProUGUI _topText;
    [SerializeField] TextMeshProUGUI _titleText;
    [SerializeField] TextMeshProUGUI _subText;
    [SerializeField] Image _black;
    [SerializeField] SpriteRenderer _filter;
    [SerializeField] SpriteRenderer _spook;

    [SerializeField] RectTransform _fakeLetterboxd;

    [SerializeField] CameraTarget _camTarget;
    [SerializeField] PostProcessVolume _pp;

    /// <summary>
    /// Target flags read by FixedUpdate: the coroutines flip them, and the visuals ease toward
    /// them.
    /// </summary>
    private bool _showBlack = true;
    private bool _showGroup;
    private bool _skipButton;
    private bool _showFilter = true;
    private bool _showSpook = true;
    private bool _openLetterboxd;

    /// <summary>
    /// Kept so that Update can stop the intro when it is skipped.
    /// </summary>
    Coroutine _titleCor;

    [SerializeField] GameObject[] _letters;
    [SerializeField] SpriteRenderer _logoFlash;
    [SerializeField] ShakeScript _logoShake;
    [SerializeField] GameObject _skipParent;
    [SerializeField] CameraTarget _exitCamTarget;

    [SerializeField] GameObject _start;
    [SerializeField] SoundManagerScript _snd;
    [SerializeField] BouncerScript[] _bouncers;
    [SerializeField] Squishy3D[] _squishes;
    [SerializeField] CanvasGroup _skipCanvas;

    [SerializeField] GameObject _wishlistText;

    /// <summary>
    /// True only while the intro sequence can be skipped; once it is false, the skip prompt fades
    /// out.
    /// </summary>
    bool _canSkip;
    /// <summary>
    /// Once set, FixedUpdate stops easing the intro visuals and holds post-processing at full
    /// weight.
    /// </summary>
    bool _skipped;

    [SerializeField] TransformLerper _lerpLogo;
    [SerializeField] MenuControllerScript _mainMenu;
    [SerializeField] MenuButtonScript _continueButton;

    [SerializeField] UnityEvent _onNewGameSelectWithExistingSaveFile;
    [SerializeField] UnityEvent _onContinueMenuAfterPause;

    [SerializeField] MicroGame _alarmGame;

    private Rewired.Player _player;

    private bool _doSway;

    private bool _openedSettings;

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
    }
    private void Start()
    {
        _black.gameObject.SetActive(true);
        _titleCor = StartCoroutine(TitleCor());
        _snd.PlaySound("intro music");
        MainCameraScript.Instance.ResetKillScreen();
        // Clears the killed-microgame record of every collection each time the title screen
        // starts.
        MainCameraScript.Instance.GameInfo._microGameCollections.ToList().ForEach(x =>
        {
            x.ResetKilledMicrogames();
        });
    }
    private IEnumerator TitleCor()
    {
        _canSkip = true;
        yield return new WaitForSeconds(1);
        // Each card blocks until it has faded out, so cards never overlap.
        yield return StartCoroutine(ShowTitleCor("", "NIGHTOWL PUBLISHING", "PRESENTS"));
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(ShowTitleCor("A", "MOTHLIGHT STUDIO", "PRODUCTION"));
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(ShowTitleCor("CREATED BY", "JANE DOE\nJOHN ROE\nALEX POE", ""));
        yield return new WaitForSeconds(1);
        _showBlack = false;
        yield return new WaitForSeconds(1);
        _openLetterboxd = true;
        yield return new WaitForSeconds(5);
        _showFilter = false;
        _showSpook = false;
        yield return new WaitForSeconds(2);
        MainCameraScript.Instance.MoveToTarget(_camTarget, 1, 1);
        yield return new WaitForSeconds(2);
        // Cleared before LogoCor starts, so Update cannot start a second LogoCor.
        _canSkip = false;
        StartCoroutine(LogoCor());

    }

    private IEnumerator LogoCor()
    {
        // Letters appear 0.15 s apart, so n letters take 0.15·n seconds.
        foreach (var item in _letters)
        {
            item.SetActive(true);
            yield return new WaitForSeconds(0.15f);

        }
        yield return new WaitForSeconds(1);
        _snd.PlaySound("tumble land");
        yield return new WaitForSeconds(0.1f);
        _logoFlash.transform.parent.gameObject.SetActive(true);
        // Hides the parent of the individual letters once the flash version is shown.
        _letters[0].transform.parent.gameObject.SetActive(false);
        _logoShake.Shake();
        _snd.PlaySound("locked");
        MainCameraScript.Instance.ScreenShake.Shake();
        _bouncers.ToList().ForEach(x => x.Bounce());
        yield return new WaitForSeconds(0.6f);
        _doSway = true;
        _snd.PlaySound("theme");
        StartCoroutine(RandomBounces());
        StartCoroutine(RandomSquishes());
        // Kept so that the blinking can be stopped when Start is pressed.
        var startCor = StartCoroutine(FlashStartCor());

        // Either Start binding counts, but not while the camera is blocking user input.
        yield return new WaitUntil(() => (_player.GetButtonDown("Start") || _player.GetButtonDown("KeyboardStart")) && !MainCameraScript.Instance.BlockUserInput);
        StopCoroutine(startCor);
        // The blink can stop in either state, so the prompt is forced off.
        _start.gameObject.SetActive(false);


        _lerpLogo.MoveToNode("pos", 0.01f);
        // Continue is selectable only when a last-played collection has been saved.
        _continueButton.SetIsSelectable(FileBasedPrefs.GetString("LastPlayedCollection", "") != "");


        
        _mainMenu.Activate();



    }

    public void Continue()
    {
        _alarmGame.SetStateCount(MicrogameController.GameState.Won);
        StartCoroutine(ContinueCor());
    }

    /// <summary>
    /// When a save exists, nothing here starts the game; whatever listens to the event decides.
    /// </summary>
    public void PressNewGameButton()
    {
        if (FileBasedPrefs.GetString("LastPlayedCollection", "") != "")
        {
            _onNewGameSelectWithExistingSaveFile.Invoke();
            return;
        }

        NewGame();
    }

    /// <summary>
    /// Settings are saved before DeleteAll and restored after it, so wiping progress keeps them;
    /// the intro is then marked as played.
    /// </summary>
    public void NewGame()
    {
        _mainMenu.Deactivate();
        MainCameraScript.Instance.SaveSettingsPrefs();
        FileBasedPrefs.DeleteAll();
        MainCameraScript.Instance.SetSettingsPrefs();
        FileBasedPrefs.SetString("HasPlayedIntro", "true");
        _alarmGame.SetStateCount(MicrogameController.GameState.Won);
        StartCoroutine(ContinueCor());
    }

    public void OnOpenSettingsScreen()
    {
        _openedSettings = true;
    }

    /// <summary>
    /// Invokes the event only if settings were opened since the last call, so each visit to
    /// settings produces at most one invocation.
    /// </summary>
    public void ContinueMenuAfterPause()
    {
        if (_openedSettings)
        {
            _openedSettings = false;
            _onContinueMenuAfterPause.Invoke();
        }
           
    }

    public void OpenDiscord()
    {
        Application.OpenURL("https://community.example/invite/placeholder");
    }

    /// <summary>
    /// Loads the stored continue scene, or "InitialMicroGames" when none is stored, as after
    /// NewGame's DeleteAll.
    /// </summary>
    private IEnumerator ContinueCor()
    {
        MainCameraScript.Instance.MoveToTarget(_exitCamTarget, 3, 1);
        yield return MainCameraScript.Instance.DoTransition(3, 0, 1.2f, 0.05f);
        SceneManager.LoadScene(FileBasedPrefs.GetString("ContinueFromScene", "InitialMicroGames"));
        yield break;
    }

    private IEnumerator RandomBounces()
    {
        while (true)
        {
            // The integer overload of Random.Range excludes its maximum, so the wait is 1 or 2
            // whole seconds.
            yield return new WaitForSeconds(UnityEngine.Random.Range(1, 3));
            // Shuffling and taking the first entry picks a random bouncer; the array must not be
            // empty.
            _bouncers.Shuffle().First().Bounce();
        }
    }

    private IEnumerator RandomSquishes()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1, 3));
            _squishes.Shuffle().First().Squish();
        }
    }

    private IEnumerator FlashStartCor()
    {
        while (true)
        {
            _start.gameObject.SetActive(!_start.gameObject.activeSelf);
            yield return new WaitForSeconds(0.5f);
        }
    }

    private IEnumerator ShowTitleCor(string top, string title, string sub)
    {
        _topText.text = top;
        _titleText.text = title;
        _subText.text = sub;
        _showGroup = true;
        yield return new WaitForSeconds(_showTime);
        _showGroup = false;
        // Waits until the fade is nearly complete (alpha at most 0.02) before the next card.
        yield return new WaitUntil(() => _group.alpha <= 0.02f);
    }
    private void FixedUpdate()
    {
        if (!_skipped)
        {
            // Each step closes _fadeSpeed·dt of the remaining gap, so fades slow as they approach
            // their target.
            _group.alpha = Mathf.Lerp(_group.alpha, _showGroup ? 1 : 0, _fadeSpeed * Time.deltaTime);

            _black.color = Color.Lerp(_black.color, _showBlack ? Color.black : Color.clear, 3 * Time.deltaTime);

            _filter.color = Color.Lerp(_filter.color, _showFilter ? Color.white : new Color(1, 1, 1, 0), 1 * Time.deltaTime);
            // Post-processing strengthens as the filter fades; for example, filter alpha 0.25
            // gives weight 0.75.
            _pp.weight = 1 - _filter.color.a;

            _spook.color = Color.Lerp(_spook.color, _showSpook ? Color.white : new Color(1, 1, 1, 0), 3 * Time.deltaTime);

            // Moves at a constant 0.3 per second, so the x scale takes about 3.3 seconds to go
            // from 1 to 2.
            _fakeLetterboxd.localScale = Vector3.MoveTowards(_fakeLetterboxd.localScale, new Vector3(_openLetterboxd ? 2 : 1, 1, 1), 0.3f * Time.deltaTime);
        }
        else
        {
            _pp.weight = 1;
        }

        if (_logoFlash.gameObject.activeInHierarchy)
        {
            _logoFlash.color = Color.Lerp(_logoFlash.color, new Color(1, 1, 1, 0), 8 * Time.deltaTime);
        }

        if (_doSway)
        {
            MainCameraScript.Instance.Sway.TotalScale = Mathf.Lerp(MainCameraScript.Instance.Sway.TotalScale, 1, 2 * Time.deltaTime);
        }

        if (!_canSkip)
        {
            _skipCanvas.alpha = Mathf.Lerp(_skipCanvas.alpha, 0, 2 * Time.deltaTime);
        }
        // Debug-build shortcuts; R also wipes all saved prefs before quitting.
        if (Debug.isDebugBuild)
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                SceneManager.LoadScene("QuickTest");
            }
            if (Input.GetKeyDown(KeyCode.M))
            {
                SceneManager.LoadScene("MapScreen");
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                FileBasedPrefs.DeleteAll();
                Application.Quit();
            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                SceneManager.LoadScene("QATest");
            }
        }

    }

    private void Update()
    {
        // Input is polled here because GetButtonDown holds only for a single frame.
        if (_canSkip)
        {
            if (_player.GetButtonDown("Start") || _player.GetButtonDown("KeyboardStart"))
            {
                if (!MainCameraScript.Instance.BlockUserInput)
                {
                    StopCoroutine(_titleCor);
                    _canSkip = false;
                    _snd.StopSound("intro music");

                    _skipParent.gameObject.SetActive(false);
                    _skipped = true;

                    // Snaps the camera straight to the logo view instead of moving it there.
                    MainCameraScript.Instance.SetToTarget(_camTarget);

                    StartCoroutine(LogoCor());
                }
            }
        }
    }


    /// <summary>
    /// Starts at 5 and drops by one on each TumbleSound call.
    /// </summary>
    private int _tumbleSemiTone = 5;
    public void TumbleSound()
    {
        _tumbleSemiTone--;
        // 1.05946 is the equal-tempered semitone ratio. The first call passes 1 − 1.05946⁴ ≈
        // −0.26, the next ≈ −0.19, then −0.12, so the value rises with each call.
        _snd.PlaySound("tumble", false, 1, 0, (1 - Mathf.Pow(1.05946f, _tumbleSemiTone)));
    }

    


}
