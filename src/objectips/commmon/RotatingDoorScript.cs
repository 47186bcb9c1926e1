/*
 * Eases a pivot's local X rotation toward the open angle or back to zero; Open picks the target
 * and plays an "open" or "close" sound.
 */
using UnityEngine;

public class RotatingDoorScript : MonoBehaviour
{
    [SerializeField]
    private float
        _speed;

    [SerializeField]
    private Transform
        _pivot;

    [SerializeField]
    private float
        _openAngle;

    [SerializeField] private SoundManagerScript _snd;

    private bool
        _open;

    public void Open(bool open)
    {
        _open = open;
        _snd?.PlaySound(open ? "open" : "close");
    }

    private void FixedUpdate()
    {
        // Each step covers speed × deltaTime of the remaining gap, so the door slows as it nears
        // the target.
        _pivot.transform.localRotation = Quaternion.Lerp(_pivot.transform.localRotation, Quaternion.Euler(new Vector3(_open ? _openAngle : 0, 0,
            0)),
            _speed * Time.deltaTime);
    }
}
