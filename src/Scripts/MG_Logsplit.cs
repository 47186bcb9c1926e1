/*
 * Plays a log-splitting game: a coroutine waits for the player to press down and then up on the
 * vertical axis, and each down press swings the axe further and opens the two log halves a little.
 * FixedUpdate eases the axe pivot, the log halves and the sway toward the targets the coroutine
 * sets, and does so only while the game is busy. After a random number of hits, WinCor splits the
 * halves apart, drops them and reports a win.
 */
using System.Collections;
using UnityEngine;

public class MG_Logsplit : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;

    [Space]
    [SerializeField] private SwayScript _sway;

    [Space]
    [SerializeField] private ShakeScript[] _shakes;
    [SerializeField] private Squishy3D _squish;

    [Space]
    [SerializeField] private int _minHits;
    [SerializeField] private int _maxHits;

    [SerializeField] float _swayLerp = 12f;
    [SerializeField] private float _lerpThreshold = 0.85f;

    [Space]
    [SerializeField] private float _startAngle;
    [SerializeField] private float _firstHitAngle;
    [SerializeField] private float _endAngle;
    [SerializeField] private Transform _rotationPivot;
    [SerializeField] private float _swingSpeed;

    [SerializeField] private Transform _leftLog;
    [SerializeField] private Transform _rightLog;
    [SerializeField] private Transform _logs;

    private int _targetHits;
    private int _currHits;
    private float _angleIncrease;
    private float _targetAngle;
    private float _swingAngle;

    private SwingStatus _swingStatus;

    private float _desLeftLogAngle;
    private float _desRightLogAngle;
    private bool _moveLogsDown = false;

    private float _lerpTime;

    private Rewired.Player _player;


    void Awake()
    {
        _player = Rewired.ReInput.players.GetPlayer(0);
    }

    void Start()
    {
        // The coroutine runs until its first wait here, and that wait passes before it reads
        // _targetHits, so the fields set below are ready in time.
        StartCoroutine(AxeCuttingCor());
        _sway.TotalScale = 0f;
        // Integer Random.Range excludes the upper bound, so the count runs from _minHits to
        // _maxHits - 1. With a first angle of 20, an end angle of 80 and 3 hits the step is 20,
        // and the swings reach 40, 60 and 80.
        _targetHits = Random.Range(_minHits, _maxHits);
        _angleIncrease = (_endAngle - _firstHitAngle) / _targetHits;
        _targetAngle = _startAngle;

    }

    void FixedUpdate()
    {
        if (!MicrogameController.Instance.IsGameBusy())
            return;
        _sway.TotalScale = Mathf.Lerp(_sway.TotalScale, 0.1f, _swayLerp * MicrogameController.deltaTime);
        _leftLog.localRotation = Quaternion.Lerp(_leftLog.localRotation, Quaternion.Euler(0, 0, _desLeftLogAngle), MicrogameController.deltaTime * _swingSpeed);
        _rightLog.localRotation = Quaternion.Lerp(_rightLog.localRotation, Quaternion.Euler(0, 0, -_desRightLogAngle), MicrogameController.deltaTime * _swingSpeed);
        if (_moveLogsDown)
        {
            _logs.position += Vector3.down * 5f * MicrogameController.deltaTime;
        }

        // The angle is negated around Z; the factor 2 makes the axe ease faster than the log
        // halves.
        _rotationPivot.rotation = Quaternion.Lerp(_rotationPivot.rotation, Quaternion.Euler(0, 0, -_targetAngle), _swingSpeed * MicrogameController.deltaTime * 2f);
    }
    IEnumerator AxeCuttingCor()
    {

        yield return new WaitForMicroGameSeconds(0.5f);
        _swingAngle += _firstHitAngle;
        while (MicrogameController.Instance.IsGameBusy() && _currHits < _targetHits)
        {
            // A hit needs the axis fully down (-1) and, after _lerpThreshold, fully up (1) again,
            // so holding one direction scores only one hit.
            yield return new WaitUntil(() => _player.GetAxisRaw("Move Vertical") == -1);
            _currHits++;
            SwingDown();
            if (_currHits >= _targetHits)
            {
                StartCoroutine(WinCor());
            }
            yield return new WaitForMicroGameSeconds(_lerpThreshold);
            yield return new WaitUntil(() => _player.GetAxisRaw("Move Vertical") == 1);
            // After the last hit the axe stays at its final angle instead of lifting back to
            // _startAngle.
            if (_currHits < _targetHits)
                _targetAngle = _startAngle;
            yield return new WaitForMicroGameSeconds(_lerpThreshold);

        }
    }

    IEnumerator WinCor()
    {
        _snd.PlaySound("fall");

        // Adds 30 to 119 whole degrees to each half, on top of the small openings from earlier
        // hits.
        _desLeftLogAngle += Random.Range(30, 120);
        _desRightLogAngle += Random.Range(30, 120);
        _moveLogsDown = true;
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 1f, 0f);
        yield return new WaitForMicroGameSeconds(0.1f);
    }

    private void SwingDown()
    {
        _shakes.ForEach(x => x.Shake(-1, -1));
        _squish.Squish();
        MicrogameController.Instance.ScreenShake.Shake(0.1f, 6f);
        // _swingAngle accumulates, so each hit lands further than the last; each half opens 2 to 4
        // degrees per hit.
        _swingAngle += _angleIncrease;
        _targetAngle = _swingAngle;
        _desLeftLogAngle += Random.Range(2f, 4f);
        _desRightLogAngle += Random.Range(2f, 4f);
        _snd.PlaySound("chop");
    }

    enum SwingStatus
    {
        Ready,
        Swinging,
        Recharge
    }
}
