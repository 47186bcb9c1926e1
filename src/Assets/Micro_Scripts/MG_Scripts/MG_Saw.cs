/*
 * Runs a sawing microgame in which the player alternates stick directions to push a saw through.
 * After a half-second delay, SawCor waits for each new stroke; a stroke is a direction that
 * differs from the last one. Each stroke adds _impulse to _progressX until it reaches _targetX.
 * FixedUpdate eases the saw, the head and the saw pivot toward positions derived from _progressX
 * and _currentDir, and stops the saw sound once the idle timer, which strokes reset, passes its
 * threshold. Reaching the target pops the head, sets the game won and then raises progress and
 * head scale.
 */
using Rewired;
using System.Collections;
using UnityEngine;
using static MicrogameController;

public class MG_Saw : MonoBehaviour
{
    [SerializeField]
    private float _targetX;
    [SerializeField]
    private float _impulse;
    [SerializeField]
    private float _headScale;
    [SerializeField]
    private float _sawHeight;
    [SerializeField]
    [Space]
    private Transform _sawPivot;
    [SerializeField]
    private Transform _saw;
    [SerializeField]
    private ShakeScript[] _shakes;
    [SerializeField]
    private Transform _head;
    [SerializeField]
    private GameObject _splatPrefab;
    [SerializeField]
    [Space]
    private SoundManagerScript _snd;

    /// <summary>
    /// Distance the saw has travelled along x, which also sets the head's height. Each accepted
    /// stroke adds _impulse, and SawCor's loop ends once it reaches _targetX.
    /// </summary>
    private float _progressX;
    /// <summary>
    /// Last accepted stroke, -1, 0 or 1, shared by both axes. A stroke only counts when it differs
    /// from this, so the player must alternate. It also decides which way the saw pivot leans.
    /// </summary>
    private int _currentDir;
    private bool _lerp;
    /// <summary>
    /// Time gathered in FixedUpdate since a stroke last reset it. Above _waitTimeThreshold (0.25 s
    /// by default) the saw sound is stopped.
    /// </summary>
    private float _waitTime;
    private float _waitTimeThreshold = 0.25f;

    Player _player;

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
    }

    private void Start()
    {
        StartCoroutine(SawCor());
    }

    private IEnumerator SawCor()
    {
        yield return new WaitForSeconds(0.5f);

        // FixedUpdate only moves the saw after this, so the saw stays put during the initial
        // delay.
        _lerp = true;

        while (_progressX < _targetX && Instance.IsGameBusy())
        {
            // Accepts a stroke when one axis reads nonzero, the other reads 0, and the truncated
            // value differs from _currentDir. With _currentDir at 1, pushing up (1) again is
            // ignored, but pushing down or left (-1) counts. Diagonals never pass.
            yield return new WaitUntil(() => (((int)_player.GetAxisRaw("Move Vertical") != _currentDir && (int)_player.GetAxisRaw("Move Vertical") != 0) && (int)_player.GetAxisRaw("Move Horizontal") == 0) ||
                                            ((int)_player.GetAxisRaw("Move Horizontal") != _currentDir && (int)_player.GetAxisRaw("Move Horizontal") != 0 && (int)_player.GetAxisRaw("Move Vertical") == 0 && Instance.IsGameBusy()));

            // Takes the value of the larger axis. The wait above required the other axis to be 0,
            // so this is simply the nonzero one.
            int curDir = Mathf.Abs(_player.GetAxisRaw("Move Vertical")) > Mathf.Abs(_player.GetAxisRaw("Move Horizontal")) ? (int)_player.GetAxisRaw("Move Vertical") : (int)_player.GetAxisRaw("Move Horizontal");
            _currentDir = curDir;
            Debug.Log(curDir);
            _progressX += _impulse;
            _shakes.ForEach(x => x.Shake());
            Instantiate(_splatPrefab, transform, true);
            _snd.PlaySound("saw", true);
            _waitTime = 0;
        }

        // If the game stopped being busy, the loop ended short of the target, so no win is set.
        if (!Instance.IsGameBusy())
        {
            yield break;
        }
        _snd.PlaySound("headpop");
        _snd.StopSound("saw");
        Instance.SetGameState(GameState.Won);
        yield return new WaitForMicroGameSeconds(0.1f);
        _progressX += 3;
        _headScale *= 2;
    }

    private void FixedUpdate()
    {
        if (Instance.IsGameBusy())
        {
            if (_lerp)
            {
                // Each step closes a fraction of the gap (5 times the controller's deltaTime), so
                // the saw trails its target instead of jumping to it.
                _saw.localPosition = Vector3.Lerp(_saw.localPosition, Vector3.right * _progressX, 5 * deltaTime);
            }
            _head.localPosition = Vector3.Lerp(_head.localPosition, Vector3.up * _progressX * _headScale, 5 * deltaTime);

            // The pivot moves up or down by _sawHeight, following the sign of the last stroke;
            // this gives the back-and-forth sawing motion.
            _sawPivot.localPosition = Vector3.Lerp(_sawPivot.localPosition, Vector3.up * _sawHeight * _currentDir, 16 * deltaTime);

            // The idle timer grows whenever either axis reads 0, which is every step except with
            // diagonal input. Strokes in SawCor reset it.
            if ((int)_player.GetAxisRaw("Move Vertical") == 0 || (int)_player.GetAxisRaw("Move Horizontal") == 0)
            {
                _waitTime += deltaTime;
                if (_waitTime > _waitTimeThreshold)
                {
                    _snd.StopSound("saw");
                    _waitTime = 0;
                }
            }
        }
        else
        {
            // Outside a busy game, the saw sound is stopped on every step.
            _snd.StopSound("saw");
        }
    }
}
