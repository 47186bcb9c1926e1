/*
 * Runs a restaurant session. Customers are spawned into a waiting queue at a pace set by curves
 * keyed on the fraction of customers served. When a table takes an order, a shuffled cooking
 * microgame is played and its result is passed back to the table. Tables report served customers
 * and mistakes. Mistakes activate health markers, briefly slow time and move the camera, and
 * activating the last marker ends the game. FixedUpdate eases the time scale and music pitch
 * toward a target and starts the win sequence once enough customers are served and every table is
 * free. Instance is assigned in Awake, and the tables and customers reach the sequencer through
 * it.
 */
using MyBox;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestaurantMicrogameSequencer : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private string _collectionName;
    /// <summary>
    /// Both curves are evaluated with served divided by customers to serve, a value from 0 at the
    /// start to 1 at the end.
    /// </summary>
    [SerializeField] private AnimationCurve _customerSpawnDelay, _maxCustomersAtATime;
    [SerializeField] private int _customersToServe;
    [SerializeField] private float _bpm, _bopAmount;
    [SerializeField] private RestaurantTable[] _tables;
    [SerializeField] AudioClip _winSound;

    [Header("References")]
    [SerializeField] private Animation _addTapeAnimation;
    [SerializeField] private SwayScript[] _doorSways;
    [SerializeField] private Transform[] _linePositions;
    [SerializeField] private Transform _customerSpawnPos, _bopPivot;
    [SerializeField] private GameObject _customerPrefab, _medal, _perfectScore;
    [SerializeField] private GameObject[] _moneyAnims, _health;
    [SerializeField] private RectTransform _progressBar;
    [SerializeField] private ShakeScript _uiShake;
    [SerializeField] private CameraTarget _defaultCamPos;
    [Space]
    [SerializeField] private Transform _winScreen;
    [SerializeField] private MenuControllerScript _winMenu;

    [Space]
    [SerializeField] private string _achievementID;

    /// <summary>
    /// Refilled with the whole collection in shuffled order whenever it is empty, so each microgame
    /// plays once before any repeats.
    /// </summary>
    private Queue<MicroGame> _cookingMicrogamesQueue = new Queue<MicroGame>();
    private Queue<RestaurantCustomer> _customerQueue = new Queue<RestaurantCustomer>();
    private GameInfo.MicroGameCollection _microGameCollection;
    private Vector2 _startSizeBar;
    private Coroutine _moneyCor;
    /// <summary>
    /// Current eased time scale. FixedUpdate moves it toward _timeScaleTarget and applies it while
    /// _slowTime is true.
    /// </summary>
    private float _slowDownTimeScale = 1f;
    private bool _slowTime = true;
    private float _timeScaleTarget = 1f;

    public static RestaurantMicrogameSequencer Instance;
    public SoundManagerScript Snd;
    public int CustomersSuccesfullyServed { get; set; }
    public bool DoingMicrogame { get; set; }


    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        DoingMicrogame = false;

        _microGameCollection = MainCameraScript.Instance.GameInfo.GetMicrogameCollection(_collectionName);
        FileBasedPrefs.SetString("LastPlayedCollection", _microGameCollection.collectionName);

        _startSizeBar = _progressBar.sizeDelta;
        // The bar starts 10 units wide and CustomerServed widens it toward the original width.
        _progressBar.sizeDelta = new Vector2(10, _startSizeBar.y);

        StartCoroutine(RestaurantCor());
        StartCoroutine(BopCor());
    }

    IEnumerator BopCor()
    {
        while (true)
        {
            _bopPivot.localPosition = Vector3.forward * _bopAmount;
            // Interval in real seconds, so slow motion does not change it, e.g. 120 bpm gives
            // 1/(120/60) = 0.5 seconds between bops.
            yield return new WaitForSecondsRealtime(1/(_bpm/60));
        }
    }

    private void FixedUpdate()
    {
        // Once won, bopping, time easing and the win check all stop, leaving the time scale to
        // ResetTimeAndKilledMicrogames.
        if (_won == false)
        {
            //BOP
            _bopPivot.localPosition = Vector3.Lerp(_bopPivot.localPosition, Vector3.zero, 3 * Time.deltaTime);

            //CHECK IF WON OR LOST
            if (_slowTime)
            {
                // Moves at most 1 unit per second of step time, so going from 1 to 0.2 takes about
                // 0.8 seconds of steps.
                _slowDownTimeScale = Mathf.MoveTowards(_slowDownTimeScale, _timeScaleTarget, 1f * Time.deltaTime);
                MainCameraScript.Instance.SetTimeScale(_slowDownTimeScale);
                BGMCrossFadeScript.Instance.SetPitch(_slowDownTimeScale);
            }

            // Requiring every table to be free waits for the last diners' dishes to be cleaned.
            // WinScreenCor sets _won before its first yield, so this cannot start it twice.
            if (_gameOver == false && CustomersSuccesfullyServed >= _customersToServe && _tables.All(x => !x.Taken()))
            {
                StartCoroutine(WinScreenCor());
            }
        }
    }

    private IEnumerator RestaurantCor()
    {
        while (CustomersSuccesfullyServed < _customersToServe)
        {
            // Spawns only while the queue is shorter than the customers still needed minus the
            // seated ones, e.g. 10 needed, 4 served and 2 tables taken allows a queue of up to 3.
            yield return new WaitUntil(() => _customerQueue.Count < _customersToServe - CustomersSuccesfullyServed - _tables.Where(x => x.Taken() == true).Count());
            RestaurantCustomer newCustomer = Instantiate(_customerPrefab, _customerSpawnPos.position, Quaternion.identity, transform).GetComponent<RestaurantCustomer>();
            _customerQueue.Enqueue(newCustomer);
            // New customers start at the last line position.
            newCustomer.LineIndexLerp = _linePositions.Length - 1;

            // Holds further spawns while a microgame is on screen or the queue is at the
            // progress-based limit, polling once per scaled second.
            while (MainCameraScript.Instance.ShowingMicroGameDuringGameplay || _customerQueue.Count >= _maxCustomersAtATime.Evaluate((float)CustomersSuccesfullyServed / _customersToServe))
            {
                yield return new WaitForSeconds(1f);
            }

            // The delay counts down in scaled frame time and is frozen while a microgame is on
            // screen.
            float timer = _customerSpawnDelay.Evaluate((float)CustomersSuccesfullyServed / _customersToServe);
            while (timer > 0)
            {
                timer -= Time.deltaTime;
                while (MainCameraScript.Instance.ShowingMicroGameDuringGameplay)
                    yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public void DoOrderMicrogame(RestaurantTable table)
    {
        DoingMicrogame = true;
        StartCoroutine(DoMicroGameCor(table));
    }

    IEnumerator DoMicroGameCor(RestaurantTable table)
    {
        _addTapeAnimation.Play();
        yield return new WaitForSeconds(1.2f);
        if (_cookingMicrogamesQueue.Count == 0)
        {
            _microGameCollection.GetMicrogames().Shuffle().ForEach(x => _cookingMicrogamesQueue.Enqueue(x));
        }
        // OnScreenHide is passed as the callback, so the tape's "end microgame prepare" clip plays
        // when the microgame screen hides.
        yield return MainCameraScript.Instance.ShowMicroGameDuringGameplay(_cookingMicrogamesQueue.Dequeue(), 0.75f, false, false, 0.2f, 0.1f, OnScreenHide);
        _addTapeAnimation.Play("end microgame");

        // Cleared before the closing animation finishes. The table only gets the result
        // afterwards, read from the controller's last game state.
        DoingMicrogame = false;
        yield return new WaitUntil(() => _addTapeAnimation.isPlaying == false);
        table.MicroGameEnded(MicrogameController.LastGameState == MicrogameController.GameState.Won);
    }

    public void RemoveCustomerFromQueue(RestaurantCustomer restaurantCustomer)
    {
        _customerQueue.Dequeue();
    }

    public Vector3 GetLinePos(float indexLerped)
    {
        // The integer part picks a pair of line points and the fraction blends them, e.g. 1.5 lies
        // halfway between points 1 and 2. The final point has no successor, so it is used for both
        // ends.
        int roundedIndex = (int)Mathf.Abs(indexLerped);

        return Vector3.Lerp(_linePositions[roundedIndex].position, (roundedIndex + 1) < _linePositions.Length ? _linePositions[roundedIndex + 1].position : _linePositions[roundedIndex].position, (indexLerped % 1));
    }

    internal float GetLineIndex(RestaurantCustomer customer)
    {
        // The front customer keeps index 0 and everyone else is shifted by one, e.g. positions 0,
        // 1, 2 map to 0, 2, 3, leaving a gap after the first in line.
        int index = _customerQueue.IndexOfItem(customer);
        if (index > 0)
            return index + 1;
        return index;
    }

    private void OnScreenHide()
    {
        _addTapeAnimation.Play("end microgame prepare");
    }

    internal void RemoveHealth(CameraTarget camTarget)
    {
        if (_gameOver)
            return;

        // Health objects mark lost lives. Activating the first inactive one records this mistake.
        _health.First(x => x.activeSelf == false).SetActive(true);

        _uiShake.Shake();
        MainCameraScript.Instance.ScreenShake.Shake();
        MainCameraScript.Instance.MoveToTarget(camTarget);



        // When every marker is active the game ends. Otherwise a running camera reset is restarted
        // so the slow motion and return timing begin again.
        if (_health.All(x => x.activeSelf == true))
        {
            if (_camRepositionCor != null)
                StopCoroutine(_camRepositionCor);
            StartCoroutine(DelayGameOver());
        }
        else
        {
            if (_camRepositionCor != null)
                StopCoroutine(_camRepositionCor);
            _camRepositionCor = StartCoroutine(CamRepositionCor());
        }
    }

    Coroutine _camRepositionCor;
    private IEnumerator CamRepositionCor()
    {
        // Slows toward 0.2 for 0.4 real seconds, then eases back to normal speed and returns the
        // camera to its default target.
        _timeScaleTarget = 0.2f;
        yield return new WaitForSecondsRealtime(0.4f);
        _timeScaleTarget = 1;
        MainCameraScript.Instance.MoveToTarget(_defaultCamPos);
        _camRepositionCor = null;
    }

    IEnumerator DelayGameOver()
    {
        _gameOver = true;
        // The target of zero freezes the game gradually while the tables' buttons and coroutines
        // are shut down.
        _timeScaleTarget = 0f;
        _tables.ForEach(x => x.DisableButtons());

        MainCameraScript.Instance.CanPauseWithButton = false;
        yield return new WaitForSecondsRealtime(2);
        // Turning off easing before resetting keeps FixedUpdate from overwriting the time scale
        // and pitch restored here.
        _slowTime = false;
        MainCameraScript.Instance.SetTimeScale(1);
        BGMCrossFadeScript.Instance.SetPitch(1);
        BGMCrossFadeScript.Instance.FadeTo(null);
        MainCameraScript.Instance.ShowGameOverScreen();
    }

    bool _won, _gameOver;
    public void CustomerServed()
    {
        CustomersSuccesfullyServed++;
        // Width grows linearly from 10 to the original width, e.g. original 210 with 5 of 10
        // served gives 10 + 200 * 0.5 = 110.
        _progressBar.sizeDelta = new Vector2(10 + (_startSizeBar.x - 10) * ((float)CustomersSuccesfullyServed / _customersToServe), _startSizeBar.y);

        // A new payment restarts the money animation from the beginning.
        if (_moneyCor != null)
            StopCoroutine(_moneyCor);
        _moneyCor = StartCoroutine(MoneyCor());
    }

    IEnumerator MoneyCor()
    {
        foreach (var item in _moneyAnims)
        {
            item.SetActive(false);
        }

        // The array is reshuffled on each call, so the money pieces appear in a new order every
        // time.
        _moneyAnims = _moneyAnims.Shuffle().ToArray();

        foreach (var item in _moneyAnims)
        {
            item.SetActive(true);
            yield return new WaitForSeconds(0.1f);
        }

        _moneyCor = null;
    }

    IEnumerator WinScreenCor()
    {
        Snd.PlaySound("sequencedone");
        BGMCrossFadeScript.Instance.FadeTo(_winSound);
        _won = true;
        ResetTimeAndKilledMicrogames();
        yield return new WaitForSeconds(2);

        MainCameraScript.Instance.CanPauseWithButton = false;
        _winMenu.gameObject.SetActive(true);
        _winMenu.ActivateMenu();
        _medal.gameObject.SetActive(true);

        yield return new WaitForSeconds(1.5f);
        // No active health marker means no mistakes were made, which earns the perfect score. The
        // achievement is only set when an ID is configured and Steam is initialized.
        if (_health.All(x => x.activeSelf == false))
        {
            _perfectScore.gameObject.SetActive(true);
            
            if (_achievementID != "" && SteamManager.Initialized) {
                SteamUserStats.SetAchievement(_achievementID);
                SteamUserStats.StoreStats();
            }
        }

            yield return new WaitForSeconds(1);
        BGMCrossFadeScript.Instance.FadeTo(null);
    }

    public void ResetTimeAndKilledMicrogames()
    {
        // Restores normal time and clears the camera's kill screen and the collection's killed
        // microgames.
        MainCameraScript.Instance.SetTimeScale(1);
        MainCameraScript.Instance.ResetKillScreen();
        _microGameCollection.ResetKilledMicrogames();
    }
}
