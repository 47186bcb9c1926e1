/*
 * Turns this object each frame to face the target, adds a fixed angle offset, and clamps each
 * Euler axis between its min and max limits with ClampAngle.
 */
using UnityEngine;

public class RotateCameraPivot : MonoBehaviour
{
    [SerializeField] private Transform _target;
    [SerializeField] private Vector3 _offset, _minLimits, _maxLimits;

    private void Update()
    {
        var rotation = Quaternion.LookRotation(_target.position - transform.position, Vector3.up).eulerAngles;
        rotation += _offset;
        rotation.x = rotation.x.ClampAngle(_minLimits.x, _maxLimits.x);
        rotation.y = rotation.y.ClampAngle(_minLimits.y, _maxLimits.y);
        rotation.z = rotation.z.ClampAngle(_minLimits.z, _maxLimits.z);
        transform.eulerAngles = rotation;
    }
}
