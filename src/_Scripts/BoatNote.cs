/*
 * Moves a boat sprite toward a destination every physics step. It then sends the boat either
 * toward a grabbing hand or, after a mistake, toward a fallback point while it shrinks. Start
 * reads the public properties, so they must be set before the first frame. Mistake and BoatGrabbed
 * only swap the shared _target that FixedUpdate follows.
 */
using UnityEngine;

public class BoatNote : MonoBehaviour
{
    public float Speed { get; set; }
    public Vector3 Destination { get; set; }
    public Vector3 MistakeDestination { get; set; }
    public RhythmSection.BeatType BeatType { get; set; }

    public GameObject Hand { get; set; }

    [SerializeField] private SpriteRenderer[] _sprites;
    [SerializeField] private Squishy3D _squish;
    private Vector3 _target;
    private Vector3 _startPosition;


    private bool _shrinkBoat;
    private float _shrinkTimer;

    private bool _movingNormally = true;
    
    private Vector3 _nextPos;

    private void Start()
    {
        _startPosition = transform.position;
        _target = Destination;
        // Sprites come in pairs by side: Left uses indices 0 and 2, and any other beat type uses 1
        // and 3, so _sprites needs at least four entries.
        _sprites[(BeatType == RhythmSection.BeatType.Left) ? 0 : 1].enabled = true;
        _sprites[(BeatType == RhythmSection.BeatType.Left) ? 2 : 3].enabled = true;
        _movingNormally = true;

    }

    private void FixedUpdate()
    {
        if (_movingNormally)
        {
            _nextPos = Vector3.MoveTowards(transform.position, _target, Speed * MicrogameController.deltaTime);
            transform.position = _nextPos;
        }
        
        if (_shrinkBoat)
        {
            // Each step removes a fraction Speed/10*dt of the remaining scale. For example, Speed
            // 10 and dt 0.02 remove 2%, so the scale approaches zero without reaching it.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Speed / 10 * MicrogameController.deltaTime);

            _shrinkTimer += MicrogameController.deltaTime;
        }
    }

    public void Mistake()
    {
        _shrinkBoat = true;
        
        _target = MistakeDestination;
    }

    public void BoatGrabbed()
    {
        StartCoroutine(WaitForHand());
    }

    private System.Collections.IEnumerator WaitForHand()
    {
        yield return new WaitForSeconds(0.05f);
        
        _sprites[(BeatType == RhythmSection.BeatType.Left) ? 2 : 3].enabled = false;
        _squish.Squish();
        SoundManagerScript.Instance.PlaySound("grab");
        // The hand's BoatGrab component supplies the new point to move toward, so Hand must carry
        // a BoatGrab.
        _target = Hand.GetComponent<BoatGrab>().GoToHand();
    }
}
