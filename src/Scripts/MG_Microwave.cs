/*
 * Runs a microwave timer game: the recipe shows a random target time, and the player steps the
 * displayed time up or down with the horizontal axis. Holding a direction repeats the step every
 * _timerUpdateWaitTime, and the step grows with the run of consecutive presses in that direction.
 * Winning needs the shown time to equal the target without a break for longer than _holdTime.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class MG_Microwave : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;

    [Space]
    [SerializeField] private TextMeshProUGUI _microwaveText;
    [SerializeField] private TextMeshProUGUI _recipeText;

    [Space]
    [SerializeField] private Squishy3D _microwaveTextSquish;
    [SerializeField] private Squishy3D _microwaveSquish;

    [Space]
    [SerializeField] private Vector2 _randMinute;
    [SerializeField] private Vector2 _randSecond;

    [Space]
    [SerializeField] private float _timerUpdateWaitTime;
    [SerializeField] private float _holdTime;

    [Space]
    [SerializeField] private int _timerSpeedUp;

    [Space]
    [SerializeField] private List<Sprite> _foodSprites = new List<Sprite>();
    [SerializeField] private List<SpriteRenderer> _foodLocations = new List<SpriteRenderer>();

    private Rewired.Player _player;

    private int _seconds;
    private int _minutes;

    private int _secondIncreaseAmount;

    private int _randomSeconds;
    private int _randomMinutes;

    private float _totalLeftHits;
    private float _totalRightHits;

    private float _winTimer;

    private bool _won;

    private int _lastSeconds;

    private bool _soundPlayedLeft;
    private bool _soundPlayedRight;

    void Start()
    {
        _player = Rewired.ReInput.players.GetPlayer(0);
        ChooseRandomFood();
        GenerateRandomCookTime();
        _secondIncreaseAmount = 1;
        StartCoroutine(IncreaseTime());
    }

    void Update()
    {

        // The step is one plus the current run divided by _timerSpeedUp: with _timerSpeedUp 5, a
        // run of 12 gives 12 / 5 = 2, so each further step moves 3 seconds.
        _secondIncreaseAmount = _totalLeftHits > _totalRightHits ?
            (int)(_totalLeftHits / _timerSpeedUp) + 1 : 
            (int)(_totalRightHits / _timerSpeedUp) + 1;

        if (!_won)
            CheckTimer();

        // Releasing the axis resets both runs and the sound flags, so the next press starts again
        // at a one-second step.
        if (_player.GetAxisRaw("Move Horizontal") == 0)
        {
            _totalLeftHits = 0;
            _totalRightHits = 0;
            _soundPlayedLeft = false;
            _soundPlayedRight = false;
        }
    }

    void ChooseRandomFood()
    {
        // Every food location shows the same randomly chosen sprite.
        Sprite foodSprite = _foodSprites.Shuffle().First();
        foreach (SpriteRenderer spriteRenderer in _foodLocations)
        {
            spriteRenderer.sprite = foodSprite;
        }
    }

    void CheckTimer()
    {
        // Any frame off the target resets the hold timer, so the time must stay on target without
        // a break.
        if (_minutes == _randomMinutes && _seconds == _randomSeconds)
        {
            _winTimer += MicrogameController.deltaTime;
            if (_winTimer > _holdTime)
            {
                // _won is set as soon as the coroutine starts, so Update stops calling CheckTimer
                // and FinishGame starts only once.
                StartCoroutine(FinishGame());
            }
        }
        else
        {
            _winTimer = 0;
        }
    }

    IEnumerator FinishGame()
    {
        _won = true;
        _microwaveSquish.Squish();
        _snd.PlaySound("done");
        _snd.PlaySound("donepress");
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        yield return new WaitForMicroGameSeconds(1f);
    }
    IEnumerator IncreaseTime()
    {
        while (MicrogameController.Instance.IsGameBusy())
        {
            // Waits for a non-zero axis, applies one step, then waits _timerUpdateWaitTime, so
            // holding the axis repeats steps at that rate.
            yield return new WaitUntil(() => _player.GetAxisRaw("Move Horizontal") != 0);
            int axies = (int)_player.GetAxisRaw("Move Horizontal");
            if (axies > 0)
            {
                // Changing direction clears the other direction's run, so the step size starts
                // again from one.
                if (_totalLeftHits != 0)
                    _totalLeftHits = 0;
                _seconds += _secondIncreaseAmount;
                _totalRightHits++;
                _microwaveTextSquish.Squish();
                // The press sound plays on the first step of a run and then on every even count.
                if (!_soundPlayedRight || _totalRightHits % 2 == 0)
                {
                    _snd.PlaySound("press", false, 1f, 0f, Random.Range(-0.05f, 0.05f));
                }
                _soundPlayedRight = true;
                _soundPlayedLeft = false;
            }

            else if (axies < 0)
            {
                if (_totalRightHits != 0)
                    _totalRightHits = 0;
                _seconds -= _secondIncreaseAmount;
                _totalLeftHits++;
                _microwaveTextSquish.Squish();
                if (!_soundPlayedLeft || _totalLeftHits % 2 == 0)
                {
                    _snd.PlaySound("press", false, 1f, 0f, Random.Range(-0.05f, 0.05f));
                }
                _soundPlayedLeft = true;
                _soundPlayedRight = false;
            }

            // Rolls over one minute: 58 + 3 = 61 becomes 1 second with one more minute.
            if (_seconds >= 60)
            {
                _seconds %= 60;
                _minutes++;
            }
            else if (_seconds < 0)
            {
                // Borrows a minute: at 2:01 a step of 3 gives -2, which becomes 1:58; at zero
                // minutes the time stops at 0:00.
                if (_minutes != 0)
                {
                    _seconds = 60 + _seconds;
                    _minutes--;
                }
                else
                {
                    _seconds = 0;
                }
            }
            SetTimer(_microwaveText, _minutes, _seconds);
            yield return new WaitForMicroGameSeconds(_timerUpdateWaitTime);
        }
    }

    void GenerateRandomCookTime()
    {
        // The cast truncates the random float, so 4.9 minutes becomes 4.
        _randomMinutes = (int)Random.Range(_randMinute.x, _randMinute.y);
        _randomSeconds = (int)Random.Range(_randSecond.x, _randSecond.y);

        SetTimer(_recipeText, _randomMinutes, _randomSeconds);
    }

    void SetTimer(TextMeshProUGUI text, int minutes, int seconds)
    {
        // Pads single-digit seconds, so 3 minutes 5 seconds shows "3:05".
        text.text = minutes.ToString() + ":" + (seconds.ToString().Length == 1 ? "0" + seconds.ToString() : seconds.ToString());
    }
}
