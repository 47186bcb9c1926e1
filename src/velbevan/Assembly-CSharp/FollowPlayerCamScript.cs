/*
 * Eases this object toward the player's position on the axes picked by _trackAxis, and eases a
 * child _offset toward the player's input direction. Trigger colliders it overlaps are collected
 * in _cols. While any are present, the target becomes the nearest point on those colliders, which
 * keeps it within those volumes. The target is then made relative to the parent and optionally
 * clamped per axis. SetPositionWithLimits snaps the world position using the same clamp.
 */
using System.Collections.Generic;
using UnityEngine.Rendering.PostProcessing;
using System.Data.SqlTypes;
using UnityEngine;
using BoundsInt = UnityEngine.BoundsInt;
using MyBox;

public class FollowPlayerCamScript : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so with several instances the one that woke last is referenced.
    /// </summary>
    public static FollowPlayerCamScript Instance;

    public bool Tracking = true;
    /// <summary>
    /// Multiplied component-wise with the player position; the default (1,0,1) keeps X and Z and
    /// sets height to 0.
    /// </summary>
    [SerializeField] Vector3 _trackAxis = new Vector3(1, 0, 1);

    [SerializeField] float _speed;
    [SerializeField] float _dirOffset;
    [SerializeField] float _dirOffsetSpeed;
    [Space, SerializeField] Transform _offset;
    [SerializeField] bool _limitPos;
    [ConditionalField("_limitPos", false), SerializeField] Vector3 _minAxisPos;
    [ConditionalField("_limitPos", false), SerializeField] Vector3 _maxAxisPos;
    Vector3 _offsetLocalTargetPos;
    HashSet<Collider> _cols = new HashSet<Collider>();

    void Awake()
    {
        Instance = this;
    }

    void FixedUpdate()
    {
        if (PlayerScript.Instance && Tracking)
        {
            var trackPos = Vector3.Scale(PlayerScript.Instance.transform.position, _trackAxis);
            
            if (_cols.Count > 0)
            {
                // Starting at infinity makes the first collider's point win the comparison.
                Vector3 closestPoint = Vector3.one * float.PositiveInfinity;
                foreach (Collider col in _cols)
                {
                    // ClosestPoint returns trackPos unchanged when it lies inside that collider;
                    // distances are measured from the unscaled player position, not from trackPos.
                    Vector3 newPoint = col.ClosestPoint(trackPos);
                    if (Vector3.Distance(PlayerScript.Instance.transform.position, newPoint) < Vector3.Distance(PlayerScript.Instance.transform.position, closestPoint))
                        closestPoint = newPoint;
                }
                trackPos = closestPoint;
            }

            // adjust for nested screens
            if (transform.parent != null)
                trackPos -= Vector3.Scale(transform.parent.position, _trackAxis);
            // Clamping happens after the parent offset is removed, so these limits are
            // parent-relative, whereas SetPositionWithLimits clamps a world position.
            if (_limitPos)
                trackPos = LimitPos(trackPos);

            // Lerp moves a fixed fraction of the remaining gap each step; for example, _speed 5 at
            // a 0.02 s step closes 10%, so the approach slows as it nears the target.
            transform.localPosition = Vector3.Lerp(transform.localPosition, trackPos, _speed * Time.deltaTime);
            // The offset changes only while there is input, so when input stops it stays where it
            // was instead of recentring.
            if (PlayerScript.Instance.GetInput().magnitude > 0)
            {
                _offsetLocalTargetPos = PlayerScript.Instance.GetInput() * _dirOffset;
                _offset.localPosition = Vector3.Lerp(_offset.localPosition, _offsetLocalTargetPos, _dirOffsetSpeed * Time.deltaTime);
            }
        }
    }

    private Vector3 LimitPos(Vector3 targetPos)
    {
        // Each axis is clamped on its own; for example, min (0,0,0) and max (10,5,10) turn
        // (12,−1,3) into (10,0,3). If a min exceeds its max, the max wins.
        if (targetPos.x < _minAxisPos.x) targetPos.x = _minAxisPos.x;
        if (targetPos.y < _minAxisPos.y) targetPos.y = _minAxisPos.y;
        if (targetPos.z < _minAxisPos.z) targetPos.z = _minAxisPos.z;
        if (targetPos.x > _maxAxisPos.x) targetPos.x = _maxAxisPos.x;
        if (targetPos.y > _maxAxisPos.y) targetPos.y = _maxAxisPos.y;
        if (targetPos.z > _maxAxisPos.z) targetPos.z = _maxAxisPos.z;
        return targetPos;
    }

    internal void SetPositionWithLimits(Vector3 pos)
    {
        transform.position = _limitPos ? LimitPos(pos) : pos;
    }

    private void OnTriggerEnter(Collider other)
    {
        _cols.Add(other);
    }

    private void OnTriggerExit(Collider other)
    {
        // Once no colliders remain, tracking falls back to the scaled player position.
        if (_cols.Contains(other)) _cols.Remove(other);
    }
}
