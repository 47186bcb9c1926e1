/*
 * Runs one microgame at a time in an additively loaded scene, with the static Instance holding the
 * controller last woken. The static helpers run on a caller's coroutines: loading replaces any
 * loaded copy of the scene and then starts the game, the caller waits for the finished flag that
 * SetGameState raises after a delay, and unloading hides the screen and resets the speed. The
 * static time and deltaTime give microgame code a clock that runs only while a game is active and
 * scales with its speed.
 */
using System.Collections;
using System.Linq;
using Melnero.MicroGames;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MicrogameController : MonoBehaviour
{
    public enum GameState
    {
        Active,
        Won,
        Lost,
        Exited,
        Found,
    }

    public const string SceneName = "MicroGame";

    public static MicrogameController Instance;
    public static float time;
    public static float timeScale = 1;
    public static string MicroGameMessage = "";
    public static GameState LastGameState;

    public static float deltaTime
    {
        // Zero outside an active game, so timers built on it stop once a result is set. At speed
        // 1.5, a 0.02 s step counts as 0.03.
        get { return Instance && Instance.IsGameBusy() ? Time.deltaTime * timeScale : 0; }
    }

    [SerializeField] private TimerScript _timer;
    [SerializeField] private GameScreenScript _gameScreen;
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private float _endDelay = 1.5f;

    public CursorScript Cursor;
    public ShakeScript ScreenShake;
    public Camera GameCamera;
    public AudioSource CurrentMusicSource;
    public ReturnButtonScript ReturnButton;

    public GameState CurrentGameState { get; private set; } = GameState.Exited;
    public MicroGame CurrentMicroGame { get; private set; }
    public GameObject CurrentMicroGameObject { get; private set; }

    private bool _finished;
    private float _timeLength;
    private Player _player;

    private void Awake()
    {
        Instance = this;
        _player = ReInput.players.GetPlayer(0);
    }

    private void FixedUpdate()
    {
        time += deltaTime;
    }

    public static Coroutine PlayMicroGame(MicroGame microGame, MonoBehaviour caller, bool unloadWhenFinished = false)
    {
        return caller.StartCoroutine(PlayMicroGameCor(microGame, caller, unloadWhenFinished));
    }

    private static IEnumerator PlayMicroGameCor(MicroGame microGame, MonoBehaviour caller, bool unloadWhenFinished)
    {
        yield return LoadMicroGameAndScene(microGame, caller);
        // With unloadWhenFinished false, the scene stays loaded, showing its result text, until
        // the caller unloads it.
        yield return Instance.WaitUntilMicroGameFinished();
        if (unloadWhenFinished)
        {
            yield return UnLoadScene(caller);
        }
    }

    public static Coroutine LoadMicroGameAndScene(MicroGame microGame, MonoBehaviour caller, float speed = 1)
    {
        return caller.StartCoroutine(LoadMicroGameAndSceneCor(microGame, speed));
    }

    private static IEnumerator LoadMicroGameAndSceneCor(MicroGame microGame, float speed)
    {
        // A leftover copy is unloaded first, so this path never stacks two microgame scenes.
        if (SceneManager.GetSceneByName(SceneName).isLoaded)
        {
            yield return SceneManager.UnloadSceneAsync(SceneName);
        }
        yield return SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Additive);
        Instance.StartMicroGame(microGame, speed);
    }

    public static Coroutine UnLoadScene(MonoBehaviour caller)
    {
        return caller.StartCoroutine(UnLoadSceneCor());
    }

    private static IEnumerator UnLoadSceneCor()
    {
        if (Instance)
        {
            Instance._gameScreen.OnHideScreen();
        }
        // Resetting the speed here keeps a fast game's timeScale from affecting later reads of
        // deltaTime.
        timeScale = 1;
        if (SceneManager.GetSceneByName(SceneName).isLoaded)
        {
            yield return SceneManager.UnloadSceneAsync(SceneName);
        }
    }

    private void StartMicroGame(MicroGame microGame, float speed)
    {
        CurrentMicroGame = microGame;
        timeScale = speed;
        time = 0;
        _finished = false;
        CurrentGameState = GameState.Active;

        Cursor.gameObject.SetActive(microGame.UsesCursor);
        ReturnButton.gameObject.SetActive(microGame.CanExit);
        GameCamera.gameObject.SetActive(!microGame.DisableGameCamera);
        // The prefab is spawned under the screen's scale pivot. IsGameBusy also requires this
        // object to exist, so destroying it stops the clock.
        CurrentMicroGameObject = Instantiate(microGame.Prefab, _gameScreen.ScalePivot);

        _text.text = microGame.Action;
        if (!microGame.NoTimer)
        {
            _timeLength = microGame.Time;
            _timer.StartTimer(microGame.Time);
        }
        if (microGame.UsesHealth)
        {
            _timer.UseHealth();
        }
        if (CurrentMusicSource)
        {
            CurrentMusicSource.pitch = speed;
            CurrentMusicSource.Play();
        }
    }

    public bool IsGameBusy()
    {
        return CurrentGameState == GameState.Active && CurrentMicroGameObject;
    }

    public void SetGameState(GameState state, bool timeOut = false, float increasesVictorySpeed = 0, float velChange = 0, string text = null)
    {
        // Only the first result of a round counts. Later calls after a win, loss or exit are
        // ignored until StartMicroGame sets the state back to Active.
        if (CurrentGameState != GameState.Active)
        {
            return;
        }

        CurrentGameState = state;
        LastGameState = state;
        _timer.Interrupt();

        // Each result raises that state's count and the total play count by one. A win in a game
        // with health also records the health left.
        CurrentMicroGame.SetStateCount(state, CurrentMicroGame.GetStateCount(state) + 1);
        CurrentMicroGame.SetPlayCount(CurrentMicroGame.GetPlayCount() + 1);
        if (state == GameState.Won && CurrentMicroGame.UsesHealth)
        {
            CurrentMicroGame.SetLifeRecord(GetHealth());
        }

        // A null text picks the game's own message for the state, with a timed-out loss using the
        // time-out text. Found and Active leave it null, which shows as empty.
        if (text == null)
        {
            switch (state)
            {
                case GameState.Won:
                    text = CurrentMicroGame.WinText;
                    break;
                case GameState.Lost:
                    text = timeOut ? CurrentMicroGame.TimeOutText : CurrentMicroGame.LoseText;
                    break;
                case GameState.Exited:
                    text = CurrentMicroGame.ExitText;
                    break;
            }
        }
        _text.text = text ?? "";

        // The end delay keeps the result text visible before waiting callers are released.
        StartCoroutine(EndCor());
    }

    private IEnumerator EndCor()
    {
        yield return new WaitForSeconds(_endDelay);
        _finished = true;
    }

    public Coroutine WaitUntilMicroGameFinished()
    {
        return StartCoroutine(WaitUntilFinishedCor());
    }

    private IEnumerator WaitUntilFinishedCor()
    {
        yield return new WaitUntil(() => _finished);
    }

    public float GetRemainingTime()
    {
        // The timer reports a 0 to 1 fraction, so with 0.25 left in a 4 s game this returns 1 s.
        return _timer.GetRemainingTimeNormalised() * _timeLength;
    }

    public void ChangeTime(float time)
    {
        _timeLength = time;
        _timer.ChangeTime(time);
    }

    public void RemoveHealth()
    {
        _timer.RemoveHealth();
    }

    public int GetHealth()
    {
        return _timer.GetHealth();
    }

    public bool AnyDirectionDown()
    {
        return _player.GetButtonDown("Move Horizontal") || _player.GetNegativeButtonDown("Move Horizontal")
            || _player.GetButtonDown("Move Vertical") || _player.GetNegativeButtonDown("Move Vertical");
    }

    public CursorTarget GetTargetAtMousePos()
    {
        // Colliders without a CursorObject map to null and are skipped. The first active, enabled
        // and clickable one under the cursor point is returned.
        return GetFirstValidTarget(Physics2D.OverlapPointAll(Cursor.transform.position)
            .Select(x => x.GetComponent<CursorObject>()).ToArray());
    }

    public static CursorTarget GetFirstValidTarget(CursorObject[] cursorObjects)
    {
        return cursorObjects.FirstOrDefault(x => x && x.isActiveAndEnabled && x.IsClickable);
    }
}
