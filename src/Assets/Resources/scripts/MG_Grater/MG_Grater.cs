/*
 * Runs a grating microgame: down presses drive a grater down and add progress, up presses lift it,
 * and reaching _grateProgressNeeded wins. The GraterCor coroutine samples vertical input every 0.1
 * microgame seconds and updates the shared state: total progress, the current stroke's progress,
 * the growth multiplier, the target direction and the speed. FixedUpdate only reads that state to
 * ease the grater, finger and blood mask toward targets derived from it. Update checks the win
 * threshold every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class MG_Grater : MonoBehaviour
{
    [SerializeField] SoundManagerScript _snd;

    [Space]
    [SerializeField] private Transform _grater;
    [SerializeField] private Transform _finger;

    [Space]
    [SerializeField] private float _grateDistance;
    [SerializeField] private Transform _fingerDestination;
    [SerializeField] private Transform _fingerStart;
    [SerializeField] private float _grateTime;
    [SerializeField] private float _grateSpeed;
    [SerializeField] private float _grateUpspeed;
    [SerializeField] private float _progressSpeed;
    [SerializeField] private float _progressIncrease;
    [SerializeField] private float _maxProgress;

    [Space]
    [SerializeField] private float _grateProgressNeeded;

    [Space]
    [SerializeField] private Squishy3D _graterSquish;
    [SerializeField] private Squishy3D _handSquish;

    [Space]
    [SerializeField] private ParticleSystem _ps;

    [Space]
    [SerializeField] private Transform _bloodMask;
    [SerializeField] private Vector3 _bloodMaskDestination;

    Player _player;

    /// <summary>
    /// _grateProgress is the total toward the win. _progressDown is the current down stroke's
    /// progress, capped at _maxProgress. _grateAddDown is a per-tick multiplier that grows during a
    /// stroke; an up press resets both stroke values.
    /// </summary>
    float _grateProgress;
    float _progressDown;
    float _grateAddDown = 1;
    Vector3 _grateOrigin;
    Vector3 _grateTarget;
    Vector3 _grateDirectionY;

    Vector3 _fingerOrigin;
    Vector3 _fingerTarget;

    Vector3 _bloodMaskOrigin;

    float _lastDir;

    float _currGrateSpeed;

    void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        _grateTarget = Vector3.zero;
        _fingerOrigin = _fingerStart.position;
        _bloodMaskOrigin = _bloodMask.position;
        _grateOrigin = _grater.localPosition;
        // This starts as the grater's resting local position; later only its y is overwritten,
        // with plus or minus _grateDistance.
        _grateDirectionY = _grateOrigin;
        _ps.Stop();

        StartCoroutine(GraterCor());
    }

    void Update()
    {
        if (_grateProgress >= _grateProgressNeeded)
        {
            _snd.StopSound("down");
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }
    }

    void FixedUpdate()
    {
        // After an up press the target is the full up position. Otherwise the grater descends in
        // proportion to the stroke's progress: for example, _progressDown 0.5 with _maxProgress 1
        // targets halfway from _grateOrigin to the down position.
        _grateTarget = Vector3.Lerp(_grateOrigin, _grateDirectionY, _lastDir > 0 ? 1 : _progressDown / _maxProgress);
        _grater.localPosition = Vector3.Lerp(_grater.localPosition, _grateTarget, _currGrateSpeed * MicrogameController.deltaTime);

        // The finger and blood mask move by the overall fraction of progress, so they reach their
        // destinations just as the win threshold is met.
        _fingerTarget = Vector3.Lerp(_fingerOrigin, _fingerDestination.position, _grateProgress / _grateProgressNeeded);
        _finger.position = Vector3.Lerp(_finger.position, _fingerTarget, _grateSpeed * MicrogameController.deltaTime);

        _bloodMask.position = Vector3.Lerp(_bloodMask.position, Vector3.Lerp(_bloodMaskOrigin, _bloodMaskDestination, _grateProgress / _grateProgressNeeded), _grateSpeed * MicrogameController.deltaTime);

    }

    IEnumerator GraterCor()
    {
        yield return new WaitUntil(() => MicrogameController.Instance.IsGameBusy());

        while (MicrogameController.Instance.IsGameBusy())
        {
            // Waits until the vertical axis is non-zero, so no ticks occur while input is idle.
            yield return new WaitUntil(() => _player.GetAxisRaw("Move Vertical") != 0);

            // The cast truncates, so a partial axis value such as 0.5 becomes 0 and neither branch
            // below runs.
            int dir = (int)_player.GetAxisRaw("Move Vertical");

            if (_ps.isStopped)
            {
                _ps.Play();
            }

            if (dir > 0)
            {
                if(_lastDir != dir)
                {
                    _snd.StopSound("down");
                    _snd.PlaySound("up");
                }
                _grateDirectionY.y = _grateDistance;
                _currGrateSpeed = _grateUpspeed;
                // An up press ends the stroke: the stroke progress and the multiplier reset, so
                // the next down stroke can earn progress again.
                _progressDown = 0;
                _grateAddDown = 1;
            }
            else if (dir < 0)
            {
                if(_lastDir != dir)
                {
                    _snd.PlaySound("down", true);
                }
                _grateDirectionY.y = -_grateDistance;
                _currGrateSpeed = _grateSpeed;
                _progressDown = UpdateProgress(_progressDown);
                Debug.Log($"Progress Down Updated: {_progressDown}");
                // Progress is earned only while the stroke is below its cap, and the multiplier
                // grows each tick. For example, with 0.5 per tick (progressSpeed 25, deltaTime
                // 0.02), _maxProgress 1.5 and _progressIncrease 0.5: tick one adds 0.5, tick two
                // adds 0.75, and tick three hits the cap and adds nothing until an up press.
                if (_progressDown < _maxProgress) 
                {
                    _grateProgress += MicrogameController.deltaTime * _progressSpeed * _grateAddDown;
                    Debug.Log($"Grate Progress Updated: {_grateProgress}");
                    _grateAddDown += _progressIncrease;
                    Debug.Log($"Grate Increase Down Updated: {_grateAddDown}");
                }
                _graterSquish.Squish();
                _handSquish.Squish();


            }

            // On a direction change, the current target becomes the new origin, so a down stroke
            // starts from where the grater was last heading.
            if(_lastDir != dir)
            {
                _grateOrigin = _grateTarget;
            }

            // _lastDir keeps only the last non-zero direction.
            if(dir != 0)
            {
                _lastDir = dir;
            }

            yield return new WaitForMicroGameSeconds(0.1f);

        }
    }

    /// <summary>
    /// Advances the stroke's progress by the same step that progress is earned with, and caps it at
    /// _maxProgress.
    /// </summary>
    float UpdateProgress(float progress)
    {
        progress += MicrogameController.deltaTime * _progressSpeed;
        if (progress >= _maxProgress) progress = _maxProgress;
        return progress;
    }

    float SwitchProgress(float progress, float grateIncrease)
    {
        if (progress > 0)
        {
            progress -= MicrogameController.deltaTime * _progressSpeed;
            _grateProgress += MicrogameController.deltaTime * _progressSpeed * grateIncrease;
            _graterSquish.Squish();
            _handSquish.Squish();

        }

        return progress;
    }
}
