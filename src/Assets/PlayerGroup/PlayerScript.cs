/*
 * Controls the player's Rigidbody by reading Rewired input every physics step and turning it into
 * camera-relative velocity, ground checks, skeleton animation and footsteps. MoveToPosition
 * instead makes the body kinematic and glides it to a target, ignoring input until
 * ResumeControlAfterMove runs. CanMove, dialogue and microgame display each zero the input without
 * halting physics.
 */
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    public static PlayerScript Instance;

    public SkelebroRigScript Rig;

    [SerializeField]
    private bool _canMoveOnStart = true;

    [SerializeField]
    private bool _ignoreDialogueNoMove;

    [Header("Values")]
    [SerializeField]
    private float _speed;

    [SerializeField]
    private float _dampen;

    [SerializeField]
    private float _frictionVelCutoff, _maxYVel, _runSpeed, _runDampen;

    [Header("Components")]
    [SerializeField]
    private Rigidbody _rb;

    [SerializeField]
    private SphereCollider _groundCheckCol;

    [SerializeField]
    private LayerMask _groundLayer;

    [SerializeField]
    private CapsuleCollider _col;

    [SerializeField]
    private PhysicMaterial _frictionMat;

    [SerializeField]
    private SoundManagerScript _snd;

    private Vector3 _targetPos;

    private PhysicMaterial _defaultMat;

    private Vector3 _vel, _input;

    private int _timer;

    private bool _moveToPos;

    private Coroutine _moveCor;

    private Vector3 _movePos, _prevPos;

    /// <summary>
    /// Static, so a single flag gates movement and other scripts set it directly, as the newspaper
    /// sequence does.
    /// </summary>
    public static bool CanMove { get; set; }

    private int _playerID = 0;
    private Rewired.Player _player;

    public bool Grounded { get; private set; }

    private void Awake()
    {
        Instance = this;
        CanMove = _canMoveOnStart;
        _defaultMat = _col.material;
        _player = Rewired.ReInput.players.GetPlayer(_playerID);
    }

    private void FixedUpdate()
    {
        // Rounding each axis before normalizing snaps analog input to eight directions of equal
        // length; for example, (0.6, 0.7) rounds to (1, 1) and normalizes to about (0.71, 0.71).
        _input = new Vector3(
            Mathf.Round(_player.GetAxisRaw("Move Horizontal")),
            0,
            Mathf.Round(_player.GetAxisRaw("Move Vertical"))).normalized;

        // Runs before the lockout below, so it applies its own CanMove and dialogue checks to the
        // raw input.
        DoStepSounds();

        if (_moveToPos)
        {
            // The guide point advances at a fixed 4 units per second and the body eases after it,
            // which caps the speed while keeping arrival smooth.
            _movePos = Vector3.MoveTowards(_movePos, _targetPos, 4 * Time.deltaTime);
            transform.position = Vector3.Lerp(transform.position, _movePos, 10 * Time.deltaTime);

            Rig.AnimateSkeleton(_targetPos - transform.position, (transform.position - _prevPos).magnitude, false, true);
            _prevPos = transform.position;

            return;
        }

        ///We don't want to lock the player's control as one of the
        ///plot event types is the dialogue that says "Move and explore the X"
        if (!CanMove || (DialogueScript.Instance.IsDisplayingDialogue() && !_ignoreDialogueNoMove) || MainCameraScript.Instance.ShowingMicroGameDuringGameplay)
        {
            _input = Vector3.zero;
        }

        Grounded = IsGrounded();

        MovePlayer();

        Rig.AnimateSkeleton(_input, _vel.magnitude);
        Rig.SwayTimeScale = _player.GetButton("Run") ? 1.1f : 1;
        Rig.SwayScaleOffset = _player.GetButton("Run") ? 0.5f : 0;

        // Uses the friction material only when horizontal speed is below the cutoff and there is
        // no input. Otherwise the material saved in Awake is restored.
        _col.material = Vector3.Scale(new Vector3(1, 0, 1), _vel).magnitude < _frictionVelCutoff && _input == Vector3.zero ? _frictionMat : _defaultMat;
        _rb.velocity = _vel;
        _prevPos = transform.position;
    }

    public bool IsMovingToTarget()
    {
        return _moveToPos;
    }

    public Vector3 GetInput () => _input;

    private Coroutine _stepCor;
    private void DoStepSounds()
    {
        // The null check keeps a single step loop alive while walking, and the loop is stopped as
        // soon as input ends or movement is blocked.
        if (_input != Vector3.zero && CanMove && !DialogueScript.Instance.IsDisplayingDialogue())
        {
            if (_stepCor == null)
            {
                _stepCor = StartCoroutine(StepSoundCor());
            }
        }
        else if (_stepCor != null)
        {
            StopCoroutine(_stepCor);
            _stepCor = null;
        }
    }

    private IEnumerator StepSoundCor ()
    {
        while (true)
        {
            yield return _snd.PlaySound("step", false, 1, 0, Random.Range(-0.1f, 0.1f), _player.GetButton("Run") ? 0.15f : 0.2f);
        }
    }

    /// <summary>
    /// The sphere uses the check collider's world centre, and triggers and the player's own object
    /// are excluded.
    /// </summary>
    private bool IsGrounded() =>
        Physics.OverlapSphere(_groundCheckCol.transform.TransformPoint(_groundCheckCol.center), _groundCheckCol.radius, _groundLayer)
        .Any(x => !x.isTrigger && x.gameObject != gameObject);

    private void MovePlayer()
    {
        // Caps only upward speed: with a max of 5, a speed of 8 becomes 5 while -12 stays -12. The
        // capped value is restored after horizontal damping.
        float yVel = _rb.velocity.y > _maxYVel ? _maxYVel : _rb.velocity.y;

        _vel.y = 0;

        var cx = MainCameraScript.Instance.transform.right.normalized * _input.x;
        // Forward is the flattened camera-to-player direction, so vertical input moves along the
        // ground plane whatever the camera's pitch.
        var cz = (transform.position - MainCameraScript.Instance.transform.position);
        cz.y = 0;
        cz = cz.normalized * _input.z;
        var camInput = (cx + cz).normalized;

        _vel += camInput * (_player.GetButton("Run") ? _runSpeed : _speed) * Time.deltaTime;

        // Damping removes a fixed share each step, so speed settles where the added acceleration
        // equals the removed amount.
        _vel = Vector3.Lerp(_vel, Vector3.zero, (_player.GetButton("Run") ? _runDampen : _dampen) * Time.deltaTime);

        _vel.y = yVel;
    }

    public void MoveToPosition(Vector3 pos, bool UnFreezeControlWhenReached = false, System.Action performOnFinish = null)
    {
        if (_moveCor != null)
        {
            StopCoroutine(_moveCor);
            _moveCor = null;
        }

        _moveCor = StartCoroutine(MoveCor(pos, UnFreezeControlWhenReached, performOnFinish));
    }

    public void MoveToTransform(Transform targetTransform)
    {
        MoveToPosition(targetTransform.position, false);
    }

    public void MoveToTransformAndResumeControl(Transform targetTransform)
    {
        MoveToPosition(targetTransform.position, true);
    }

    private IEnumerator MoveCor(Vector3 pos, bool resumeControlOnFinish, System.Action performOnFinish)
    {
        _rb.velocity = Vector3.zero;
        _rb.isKinematic = true;
        _vel = Vector3.zero;
        Rig.Squish.Squish();
        _movePos = transform.position;
        _targetPos = pos;
        _moveToPos = true;
        Rig.TurnToDirection((int)Mathf.Sign(_targetPos.x - transform.position.x));

        // Requires the guide point to be exactly at the target and the body within 0.1 units of
        // it; Vector2.Distance ignores Z.
        yield return new WaitUntil(() => _movePos == _targetPos && Vector2.Distance(transform.position, _movePos) < 0.1f);

        Rig.Squish.Squish();

        // Without this, the body stays kinematic and in move mode until ResumeControlAfterMove is
        // called.
        if (resumeControlOnFinish)
        {
            ResumeControlAfterMove();
        }

        performOnFinish?.Invoke();
        _moveCor = null;
    }

    public void ResumeControlAfterMove()
    {
        _moveToPos = false;
        _rb.isKinematic = false;
    }
}
