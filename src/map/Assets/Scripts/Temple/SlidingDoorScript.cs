/*
 * Moves the door's local position at a fixed speed toward either its closed spot, read in Awake,
 * or that spot plus the open offset. Slide only picks the target, and FixedUpdate does the moving.
 */
using UnityEngine;

// A door that slides open by an offset and back shut.
public class SlidingDoorScript : MonoBehaviour
{
    [SerializeField] private Transform _door;
    [SerializeField] private Vector3 _openOffset;
    [SerializeField] private float _speed;

    private Vector3 _closedPos;
    private bool _open;

    private void Awake()
    {
        _closedPos = _door.localPosition;
    }

    public void Slide(bool open)
    {
        _open = open;
    }

    private void FixedUpdate()
    {
        _door.localPosition = Vector3.MoveTowards(_door.localPosition, _open ? _closedPos + _openOffset : _closedPos, _speed * Time.deltaTime);
    }
}
