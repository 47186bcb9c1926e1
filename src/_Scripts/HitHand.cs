using UnityEngine;

// The opponent's hand: it reaches its destination on the beat it was sent for, and is knocked back when the glove hits the note.
public class HitHand : MonoBehaviour
{
    [SerializeField] private Transform _destination;
    [SerializeField] private Squishy3D _squish;

    public float Speed { get; set; }

    private Vector3 _origin;
    private RhythmSection.Beat _beat;
    private float _travelTime;

    private void Start()
    {
        _origin = transform.position;
    }

    public void MoveToDestination(RhythmSection.Beat beat)
    {
        _beat = beat;
        _travelTime = Mathf.Max(RhythmSection.Instance.GetDistanceToBeat(beat), 0.01f);
    }

    public void NoteHit()
    {
        _beat = null;
        _squish.Squish();
    }

    public void NoteMiss()
    {
        _beat = null;
    }

    private void FixedUpdate()
    {
        if (_beat != null)
        {
            transform.position = Vector3.Lerp(_origin, _destination.position, 1 - RhythmSection.Instance.GetDistanceToBeat(_beat) / _travelTime);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, _origin, Speed * MicrogameController.deltaTime);
        }
    }
}
