/*
 * A vertical fader whose knob follows the cursor while dragged. Value is the knob's normalized
 * position between _yRange.x and _yRange.y. Awake places the knob at _startValue, and FixedUpdate
 * updates both the knob and Value during a drag. OnDragStart stores the cursor offset, and both
 * drag methods play fader sounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class MG_Heart_DialPanel : MonoBehaviour
{
    [SerializeField] Vector2 _yRange;
    [SerializeField] Transform _knob;
    [SerializeField] CursorObject _cursorObj;
    [SerializeField] private float _startValue;

    Vector3 _cursorOffset;
    Vector3 _knobStartPos;

    public float Value { get; private set; }

    void Awake()
    {
        Value = _startValue;
        _knobStartPos = _knob.localPosition;
        Vector3 pos = _knob.transform.localPosition;
        pos.y = Mathf.Lerp(_yRange.x, _yRange.y, Value);
        _knob.transform.localPosition = pos;
    }

    void FixedUpdate()
    {
        if (_cursorObj.Dragging)
        {
            _knob.transform.position = Vector3.Lerp(_knob.transform.position, MicrogameController.Instance.Cursor.transform.position + _cursorOffset, 10 * MicrogameController.deltaTime);
            Vector3 pos = _knob.transform.localPosition;
            // The knob is eased toward the cursor in world space and then locked to its starting x
            // and clamped in y, so it moves only along its track.
            pos.x = _knobStartPos.x;
            pos.y = Mathf.Clamp(pos.y, _yRange.x, _yRange.y);
            _knob.transform.localPosition = pos;

            // For example, with _yRange from -1 to 1, a knob at y 0.5 gives a Value of 0.75.
            Value = Mathf.InverseLerp(_yRange.x, _yRange.y, pos.y);
        }
    }

    public void OnDragStart()
    {
        // Keeping the grab offset stops the knob from jumping so that its center sits under the
        // cursor.
        _cursorOffset = _knob.transform.position - MicrogameController.Instance.Cursor.transform.position;
        SoundManagerScript.Instance.PlaySound("grab fader");
    }

    public void OnDragEnd()
    {
        SoundManagerScript.Instance.PlaySound("release fader");
    }

    internal bool IsDragging() => _cursorObj.Dragging;
}
