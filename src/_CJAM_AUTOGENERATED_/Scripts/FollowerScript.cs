/*
 * Makes an object follow a target along its path, like a trailing party member. While following,
 * the target's positions are queued, and once enough are buffered the oldest becomes the new
 * _targetPos. The object then lerps toward that point, faster while Run is held. MoveToPosition
 * switches to steering toward one fixed point, and HasReachedTarget reports arrival in either
 * mode. Each physics step also feeds the skeleton rig with direction and speed, squishes it when
 * crossing the cutoff distance, and shifts a pivot away from the camera when the follower is just
 * behind its target.
 */
using UnityEngine;
using Rewired;
using System.Collections.Generic;

public class FollowerScript : MonoBehaviour
{
    [SerializeField] private float _runSpeed;
    [SerializeField] private float _followSpeed;
    [SerializeField] private int _followDistance;
    [SerializeField] private float _minDisFromPlayer;
    [SerializeField] private float _pushBackAmount;
    [SerializeField] private float _maxZDifferenceForPushBack;
    [SerializeField] private float _targetDistanceCutoff;
    [SerializeField, Space(10)] private Transform _target;
    [SerializeField] private Transform _pushBackPivot;
    public SkelebroRigScript Rig;

    private Queue<Vector3> _trailPositions = new Queue<Vector3>();
    private int _timer;
    private bool _moveToPos;
    private Vector3 _customPos;
    private Vector3 _targetPos;
    private Vector3 _prevPos;
    private Coroutine _moveToPosCor;
    private Player _player;

    private void Start() {
        _targetPos = transform.position;
        _player = ReInput.players.GetPlayer(0);
    }

    private void FixedUpdate()
    {
        // The distance before moving is kept so the squish checks below can detect the cutoff
        // being crossed during this step.
        var distanceTravelled = Vector3.Distance(transform.position, _targetPos);

        if (_moveToPos)
        {
            // MoveTowards clamps onto _customPos, so _targetPos ends exactly there. That lets
            // HasReachedTarget's equality test succeed.
            _targetPos = Vector3.MoveTowards(_targetPos, _customPos, 4f*Time.deltaTime);
        }
        else if (_target)
        {
            SaveTrail();
            FollowTarget();
        }
        transform.position = Vector3.Lerp(transform.position, _targetPos, (_player.GetButton("Run") ? _runSpeed : _followSpeed) * Time.deltaTime);


        var newDistanceTravelled = Vector3.Distance(transform.position, _targetPos);
        // The rig squishes once when the follower comes within the cutoff. The next check squishes
        // it again when the follower moves back out.
        if (newDistanceTravelled <= _targetDistanceCutoff && distanceTravelled > _targetDistanceCutoff)
        {
            Rig.Squish.Squish();
        }
        if (newDistanceTravelled >= _targetDistanceCutoff && distanceTravelled < _targetDistanceCutoff)
        {
            Rig.Squish.Squish();
        }

        // The rig gets the direction still to go and the distance moved this step.
        Rig.AnimateSkeleton(_targetPos - transform.position, (transform.position - _prevPos).magnitude);
        _prevPos = transform.position;

        // The running sway only applies while Run is held and the follower is more than 0.1 units
        // from its target.
        Rig.SwayTimeScale = _player.GetButton("Run") && (_targetPos-transform.position).magnitude > 0.1f ? 1.1f : 1f;
        Rig.SwayScaleOffset = _player.GetButton("Run") && (_targetPos - transform.position).magnitude > 0.1f ? 0.5f : 0f;

        // The push points away from the camera, expressed in the pivot's local space, and is
        // flattened to stay horizontal.
        var pushBackDir = _pushBackPivot.InverseTransformDirection((transform.position - MainCameraScript.Instance.transform.position).normalized) * _pushBackAmount;
        pushBackDir.y = 0;
        var pointInCamSpace = MainCameraScript.Instance.Camera.transform.InverseTransformPoint(transform.position);
        var targetPointInCamSpace = MainCameraScript.Instance.Camera.transform.InverseTransformPoint(_targetPos);

        // Pushback only updates when the follower is farther from the camera than its target. The
        // offset eases to the push when the depth gap is under _maxZDifferenceForPushBack, and
        // toward zero otherwise.
        if (pointInCamSpace.z > targetPointInCamSpace.z)
        {
            _pushBackPivot.localPosition = Vector3.Lerp(_pushBackPivot.localPosition, Mathf.Abs(pointInCamSpace.z - targetPointInCamSpace.z) < _maxZDifferenceForPushBack ? pushBackDir : Vector3.zero, 10f*Time.deltaTime);
        }
    }

    private void FollowTarget()
    {
        // One point is consumed per physics step once the buffer is full. With _followDistance 10,
        // the follower waits until ten points exist and then stays that many samples behind.
        if (_trailPositions.Count >= _followDistance)
        {
            _targetPos = _trailPositions.Dequeue();
        }
    }

    private void SaveTrail()
    {
        _timer++;

        // Peek returns the oldest queued point, so a new sample is added only when the target is
        // farther than _minDisFromPlayer from the head of the queue.
        if (_trailPositions.Count == 0 || Vector3.Distance(_trailPositions.Peek(), _target.position) > _minDisFromPlayer)
        {
            _trailPositions.Enqueue(_target.position);
        }
    }

    public void MoveToPosition(Vector3 position)
    {
        Rig.Squish.Squish();
        _moveToPos = true;
        _customPos = position;
        // Starting from the current position keeps the custom move from jumping toward a stale
        // trail point.
        _targetPos = transform.position;
    }

    public bool HasReachedTarget()
    {
        // In follow mode, arrival means the trail has been fully consumed.
        if(!_moveToPos) { return _trailPositions.Count == 0; }
        else
        {
            return _targetPos == _customPos;
        }
    }
}
