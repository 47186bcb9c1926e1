/*
 * Rocks the transform about z and squashes its scale on sine waves, applying only the change since
 * the last sway so that other rotation and scale set on the transform are kept. Update drives both
 * waves from its own clock, with the scale wave at twice the rocking rate. OnDisable applies zero
 * sway, which restores the rest pose.
 */
using UnityEngine;

// Idle sway while enabled: rocks its transform around z and stretches its scale, both times TotalScale (0 = still).
public class SwayScript : MonoBehaviour
{
    public float TotalScale = 1f;

    [SerializeField] private float _angle = 5f;
    [SerializeField] private float _scale = 0.05f;
    [SerializeField] private float _speed = 1f;

    private float _time, _currentAngle;
    private Vector3 _scaleOffset;

    private void Update()
    {
        _time += Time.deltaTime;
        float phase = _time * _speed * 2f * Mathf.PI;
        SetSway(Mathf.Sin(phase) * _angle * TotalScale, Mathf.Sin(phase * 2f) * _scale * TotalScale);
    }

    private void OnDisable()
    {
        SetSway(0, 0);
    }

    private void SetSway(float angle, float stretch)
    {
        if (angle != _currentAngle)
        {
            transform.localRotation = transform.localRotation * Quaternion.Euler(0, 0, angle - _currentAngle);
            _currentAngle = angle;
        }
        Vector3 rest = transform.localScale - _scaleOffset;
        // Width and height move in opposite directions: a rest scale of (1,1,1) with stretch 0.05
        // gives (0.95,1.05,1).
        Vector3 offset = new Vector3(-rest.x * stretch, rest.y * stretch, 0);
        if (offset != _scaleOffset)
        {
            transform.localScale = rest + offset;
            _scaleOffset = offset;
        }
    }
}
