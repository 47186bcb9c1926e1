/*
 * Drives a claw crane: horizontal input steers it, and a straight-down press lowers the claw,
 * raises it again, and wins the microgame if milk was grabbed along the way. While the claw is up,
 * FixedUpdate builds a damped velocity from input and moves the crane with it. While the claw is
 * descending, FixedUpdate instead eases the claw toward a target that the MovingCraneDown
 * coroutine sets in two timed steps. The shared _movingCraneDown flag decides which of the two
 * modes runs. When GrabMilk is called, it records the grab, swaps sprites and parents the milk to
 * the claw so the milk rides back up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;
using System.Linq;
using Rewired;


public class MG_GrabMilk_Crane : MonoBehaviour
{
    [SerializeField] private MG_GrabMilk _mg;

    [Space]
    [SerializeField] private float _speed;
    [SerializeField] private float _dampen;
    [Space]
    [SerializeField] private bool _clampArea;
    [ConditionalField("_clampArea", false)] [SerializeField] private float _edge;
    [Space]
    [SerializeField] private SwayScript _bottomSway;
    [SerializeField] private float _swayScaleSpeed;
    [SerializeField] private Squishy3D _bottomSquish;
    [Space]
    [SerializeField] private Transform _bottomTransform;
    [SerializeField] private float _grabHeight;
    [SerializeField] private float _grabSpeed;
    [SerializeField] private float _grabWaitTime;

    [SerializeField] private SoundManagerScript _snd;
    [SerializeField] private SpriteRenderer _IdleRender;
    [SerializeField] private SpriteRenderer _grabRender;

    Vector3 _vel;
    Player _player;
    float _targetSwayScale;
    bool _squished;

    bool _movingCraneDown;
    float _originalHeight;
    Vector3 _targetBottomPosition;

    bool _grabbedMilk;

    AudioSource _craneLoop;


    private void Start()
    {
        // The loop sound is started once and kept at volume 0. FixedUpdate then sets its volume
        // from the crane's speed, so it is heard only while the crane moves.
        _snd.PlaySound("crane loop", true);
        _craneLoop = _snd.GetSourceWithName("crane loop").ToList().First();
        _craneLoop.volume = 0;

        // This is the resting claw height, which the coroutine returns the claw to after each
        // descent.
        _originalHeight = _bottomTransform.localPosition.y;

        _player = ReInput.players.GetPlayer(0);
    }

    void FixedUpdate()
    {
        // Outside the busy phase, the loop sound is stopped and no input or motion is processed.
        if (!MicrogameController.Instance.IsGameBusy())
        {
            _snd.StopSound("crane loop");

            return;
        }

        if (!_movingCraneDown)
        {
            Vector3 moveAxes = new Vector3(_player.GetAxisRaw("Move Horizontal"), _player.GetAxisRaw("Move Vertical")).normalized;
            UpdateSway(moveAxes);

            // The input is normalized, so y is exactly -1 only for a straight-down press; a
            // diagonal gives about -0.707 and starts no descent. The coroutine sets
            // _movingCraneDown before its first yield, so later steps take the else branch and
            // cannot start a second descent.
            if (moveAxes.y == -1)
            {
                Debug.Log("moving crane down");
                _snd.PlaySound("move");
                StartCoroutine(MovingCraneDown());
                moveAxes.x = 0;
            }
            // Vertical input never moves the crane body; only x feeds the velocity.
            moveAxes.y = 0;

            _vel += moveAxes * _speed * MicrogameController.deltaTime;
            // Damping eases the velocity toward zero each step, so the crane coasts to a stop once
            // input is released.
            _vel = Vector3.Lerp(_vel, Vector3.zero, _dampen * MicrogameController.deltaTime);
            transform.position += _vel * MicrogameController.deltaTime;
            _bottomSway.TotalScale = Mathf.Lerp(_bottomSway.TotalScale, _targetSwayScale, MicrogameController.deltaTime * _swayScaleSpeed);
            
            // For example, a speed of 2.5 units per second gives a loop volume of 0.5.
            _craneLoop.volume = _vel.magnitude * 0.2f;

            if (_clampArea) { ClampPosition(); }
        }
        else
        {
            _bottomTransform.localPosition = Vector3.Lerp(_bottomTransform.localPosition, _targetBottomPosition, MicrogameController.deltaTime * _grabSpeed);
        }
    }

    IEnumerator MovingCraneDown()
    {
        _movingCraneDown = true;

        // Only the y target changes; x keeps its current value and z is forced to 0.
        _targetBottomPosition = new Vector3(_bottomTransform.localPosition.x, _grabHeight,0);
        yield return new WaitForMicroGameSeconds(_grabWaitTime);

        _bottomSquish.Squish();

        _targetBottomPosition = new Vector3(_bottomTransform.localPosition.x, _originalHeight, 0);
        yield return new WaitForMicroGameSeconds(_grabWaitTime);

        _bottomSquish.Squish();

        // The win is checked only after the claw has returned to its original height.
        if (_grabbedMilk)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }

        _movingCraneDown = false;
    }

    public void GrabMilk()
    {
        _grabbedMilk = true;

        _IdleRender.enabled = false;
        _grabRender.enabled = true;

        _snd.PlaySound("grab");

        _mg.GetMilkTransform().parent = _bottomTransform;
    }

    void UpdateSway(Vector3 input)
    {
        // Input is zero but the crane is still coasting, so the claw sways fully. _squished limits
        // the squish to once per release, and any input or a full stop resets it.
        if (input.magnitude == 0 && _vel.magnitude != 0)
        {
            _targetSwayScale = 1f;

            if (!_squished)
            {
                _bottomSquish.Squish();
                _squished = true;
            }
        }
        else
        {
            _targetSwayScale = 0f;
            _squished = false;
        }
    }


    void ClampPosition()
    {
        Vector3 lclPos = transform.localPosition;
        // The position is clamped in local space to the range -_edge to _edge. Zeroing the x
        // velocity at an edge stops the crane from pressing on against it, and z is pinned to 0.
        if(lclPos.x < -_edge)
        {
            lclPos.x = -_edge;
            _vel.x = 0;
        }
        else if(lclPos.x > _edge)
        {
            lclPos.x = _edge;
            _vel.x = 0;
        }
        lclPos.z = 0;

        transform.localPosition = lclPos;
    }
}
