/*
 * Swings a pivot between its starting rotation and a fixed open angle. Open and ToggleOpen set the
 * target and play "open" or "close", and FixedUpdate eases toward it.
 */
using UnityEngine;
using UnityEngine.UI;
using MyBox;

public class DecentRotatingDoorScript : MonoBehaviour
{
    [SerializeField] private float _speed = default;
    [SerializeField] private Transform _pivot = default;
    [SerializeField] private Vector3 _openAngle = default;
    [SerializeField] private SoundManagerScript _snd = default;

    private bool _open;
    private Quaternion _closedRot;

    private void Start()
    {
        _closedRot = _pivot.localRotation;
    }

    public void ToggleOpen()
    {
        Open(!_open);
    }

    public void Open(bool open)
    {
        _open = open;
        if (_snd != null)
        {
            _snd.PlaySound(open ? "open" : "close");
        }
    }

    private void FixedUpdate()
    {
        // A factor of speed times step time eases toward the target: with speed 5 and a step of
        // 0.02 s, 10% of the remaining angle closes each step.
        _pivot.localRotation = Quaternion.Lerp(_pivot.localRotation, _open ? Quaternion.Euler(_openAngle) : _closedRot, _speed*Time.deltaTime);
    }
}
