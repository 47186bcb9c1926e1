/*
 * Runs a batting microgame. ThrowBallCor throws the ball after a random delay, opens a timed catch
 * window and declares a loss if no hit happened. Update starts a single swing on any direction
 * press by adding torque. FixedUpdate turns the bat with that torque and moves the ball. It starts
 * CatchCor when the bat angle is inside the hit range during the window, or loses once the angle
 * passes the maximum. CatchCor freezes the motion briefly, plays hit effects, declares the win and
 * then sends the ball to its hit target. The boolean fields are the shared state between the
 * coroutines and FixedUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MG_Baseball : MonoBehaviour
{
    [SerializeField] private Transform _bat;
    [SerializeField] private float _hitPower;
    [SerializeField] private float _rotateDampen;
    /// <summary>
    /// Bat Z angles, in degrees, that count as a hit: from _minAngleToHit inclusive up to
    /// _maxAngleToHit exclusive.
    /// </summary>
    [SerializeField] private float _maxAngleToHit = 30, _minAngleToHit = -10;
    [SerializeField] private Transform _ball;
    [SerializeField] private float _ballDistanceToCatchWindow;
    [SerializeField] private float _catchWindowStart;
    [SerializeField] private float _catchWindowLength;
    [SerializeField] private Transform _ballTarget;
    [SerializeField] private Transform _ballHitTarget;
    [SerializeField] private GameObject _speedLines;
    [SerializeField] private Transform _camPivot;
    [SerializeField] private Squishy3D _hand;
    [SerializeField] private Transform _intersectPosition;
    [SerializeField] private ShakeScript _batShake, _ballShake;
    [SerializeField] private GameObject _debugHelper;
    [SerializeField] private float _startAngle;
    [SerializeField] private SoundManagerScript _snd;
    // Use this for initialization
    private bool _swung;
    /// <summary>
    /// Angular speed of the bat: each swing adds _hitPower, and FixedUpdate decays it toward zero.
    /// </summary>
    private float _torque;
    private bool _ballThrown;
    private bool _canCatch;
    private bool _freezeFrame;
    private bool _ballToHitPosition;

    private float _batAngle = 0;
    private bool _caught = false;
    void Start()
    {
        _batAngle = _startAngle;
        StartCoroutine(ThrowBallCor());
    }

    private IEnumerator ThrowBallCor()
    {
        // Random throw delay between 2.5 and 4.
        yield return new WaitForMicroGameSeconds(Random.Range(2.5f, 4f));
        _hand.Squish();
        _ballThrown = true;

        _snd.PlaySound("baseball throw");
        // The window opens _catchWindowStart after the throw and stays open for
        // _catchWindowLength.
        yield return new WaitForMicroGameSeconds(_catchWindowStart);
        _canCatch = true;
        yield return new WaitForMicroGameSeconds(_catchWindowLength);
        _canCatch = false;
        
        // Only a swing that sets _caught before the window closes prevents the loss here.
        if (!_caught)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
            
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy())
        {
            return;
        }
        
        if (MicrogameController.Instance.AnyDirectionDown())
        {
            // _swung is never reset in the code shown, so a second press adds no more torque.
            if (!_swung)
            {
                _snd.PlaySound("swing");
                _swung = true;
                _torque += _hitPower;
            }
        }
       
        
    }

    private IEnumerator CatchCor()
    {
        // Snaps the ball to the intersection point so the hit looks exact, whatever the ball's
        // actual position.
        _ball.position = _intersectPosition.position;
        // Stops FixedUpdate from moving the bat and ball during the freeze.
        _freezeFrame = true;
        
        _bat.localEulerAngles = Vector3.zero;
        _batShake.Shake();
        _ballShake.Shake();
        _speedLines.SetActive(true);
        // A camera punch; FixedUpdate eases the scale back to 1.
        _camPivot.localScale = Vector3.one * 1.4f;
        _ballThrown = false;
        
        _snd.PlaySound("hit");
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won,
            false, 1f, 1f);
        yield return new WaitForSeconds(.3f);
        
        _snd.PlaySound("crowd loosing it");
        _ballToHitPosition = true;
        // Resuming after the 0.3 s wait lets FixedUpdate carry the ball toward _ballHitTarget.
        _freezeFrame = false;


    }
    private void FixedUpdate()
    {
        if (_freezeFrame)
        {
            return;
        }
        if (_swung)
        {

            // Exponential decay: with _rotateDampen of 5 and a delta of 0.02, torque loses 10% per
            // step.
            _torque = Mathf.Lerp(_torque, 0, _rotateDampen * MicrogameController.deltaTime);
            _batAngle += _torque * MicrogameController.deltaTime;
            _bat.localEulerAngles = Vector3.forward * _batAngle;
            _bat.localPosition = Vector3.Lerp(_bat.localPosition, Vector3.zero, 10 * MicrogameController.deltaTime);
            if (!_caught)
            {
                // A hit needs the angle in range while _canCatch is true. A swing that is still
                // below the minimum keeps rotating without losing.
                if (_batAngle >= _minAngleToHit && _batAngle < _maxAngleToHit && _canCatch)
                {
                    _caught = true;

                    StartCoroutine(CatchCor());
                }
                else if (_batAngle > _maxAngleToHit)
                {
                    
                    // Reaching past the maximum angle without a hit loses.
                    MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
            
                }
            }
        }

        
        // Eases the 1.4 punch scale from CatchCor back toward 1.
        _camPivot.localScale = Vector3.Lerp(_camPivot.localScale, Vector3.one,10*MicrogameController.deltaTime);
        if (_ballThrown)
        {
            // Speed is distance divided by time, so the ball covers _ballDistanceToCatchWindow
            // just as the window opens. For example, 6 units over 1.5 gives 4 units per second.
            _ball.position = Vector3.MoveTowards(_ball.position, _ballTarget.position,
                _ballDistanceToCatchWindow / _catchWindowStart * MicrogameController.deltaTime);
        }

        if (_ballToHitPosition)
        {
            _ball.position = Vector3.MoveTowards(_ball.position, _ballHitTarget.position,
                20 * MicrogameController.deltaTime);
        }
    }
}
