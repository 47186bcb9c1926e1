/*
 * Flies a body part along a parabolic arc from its spawn point to Target. MoveToCauldron then
 * sends it on a second arc to Destination, or Mistake sends it on one to MistakeDestination. Start
 * picks a random sprite variant and caches positions, so Target and Destination must be set before
 * it runs. Once flipped, the part plays a hit sound and destroys itself within 1 unit of the
 * destination. After a mistake, it is destroyed once more than 1 second of microgame time has
 * passed.
 */
using UnityEngine;

public class BodyPart : MonoBehaviour
{
    public RhythmSection.BeatType BeatType { get; set; }
    public float Speed { get; set; }
    public Transform Target { get; set; }
    public Transform Destination { get; set; }
    public Vector3 MistakeDestination { get; set; }

    private Transform _leftPedal;
    private Transform _rightPedal;
    private Transform _destination;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private SpriteRenderer[] _sprites;
    private int _chosenSprite;
    [SerializeField] private float _arcHeight;
    private Transform _target;
    private Vector3 _targetPosition;
    private Vector3 _nextPos;
    private Vector3 _startPosition;
    private Transform _spriteScale;


    private bool _mistake;
    private float _mistakeTimer;

    private bool _flipped;

    private Vector3 _prevPos;

    private void Start()
    {
        _target = Target;
        _destination = Destination;
        _startPosition = transform.position;
        // The target point is copied once, so later movement of the Target transform is not
        // followed.
        _targetPosition = _target.position;
        
        _chosenSprite = Random.Range(0, _sprites.Length);
        _sprites[_chosenSprite].enabled = true;
        _spriteScale = _sprites[_chosenSprite].gameObject.transform;
    }

    private void Update()
    {
        if (_mistake)
        {
            _mistakeTimer += MicrogameController.deltaTime;
            // The timer counts microgame time, so the part is removed slightly over one second
            // after Mistake.
            if (_mistakeTimer > 1)
            {
                Destroy(gameObject);
            }
        }
    }

    private void FixedUpdate()
    {
        transform.position = CalculateArch();
        // Each step eases the chosen sprite's scale back toward one by a fraction 2*dt, so any
        // scale change made elsewhere relaxes over time.
        _spriteScale.localScale = Vector3.Lerp(_spriteScale.localScale, Vector3.one, 2 * MicrogameController.deltaTime);

        // This check runs only after MoveToCauldron, so finishing the first arc at Target never
        // destroys the part.
        if (_flipped && Vector3.Distance(transform.position, _destination.position) < 1f)
        {
            SoundManagerScript.Instance.PlaySound("hit");
            Destroy(gameObject);
        }

        _prevPos = transform.position;
    }

    //create an arc motion
    private Vector3 CalculateArch()
    {
        float x0 = _startPosition.x;
        float x1 = _targetPosition.x;
        float dist = x1 - x0;
        // Only x advances, at Speed units per second, and y is derived from x, so horizontal speed
        // is constant along the arc.
        float nextX = Mathf.MoveTowards(transform.position.x, x1, Speed * MicrogameController.deltaTime);
        float baseY = Mathf.Lerp(_startPosition.y, _targetPosition.y, (nextX - x0) / dist);
        // The parabola is zero at x0 and x1 and peaks at _arcHeight midway. For x0=0, x1=4 and
        // _arcHeight 2, at x=2: 2*2*(-2)/(-0.25*16) = 2.
        float arc = _arcHeight * (nextX - x0) * (nextX - x1) / (-0.25f * dist * dist);
        _nextPos = new Vector3(nextX, baseY + arc, transform.position.z);

        return _nextPos;
    }

    public void MoveToCauldron()
    {
        // The next arc starts from the previous target point, and base y is interpolated from
        // there toward the destination.
        _startPosition = _targetPosition;
        _targetPosition = _destination.position;
        _sprites[_chosenSprite].sortingOrder = 1;

        // The last argument is a random offset between -0.02 and 0.02, so repeated flips do not
        // sound identical.
        SoundManagerScript.Instance.PlaySound(BeatType == RhythmSection.BeatType.Left ? "flip left" : "flip right", false, 1, 0, Random.Range(-0.02f, 0.02f));
        _flipped = true;
        _squish.Squish();
    }

    public void Mistake()
    {
        // The skull is found by name on every mistake, so an object named "Skull" with a Squishy3D
        // must exist in the scene.
        GameObject.Find("Skull").GetComponent<Squishy3D>().Squish();
        _squish.Squish();
        _startPosition = _targetPosition;
        _targetPosition = MistakeDestination;
        _mistake = true;
    }

    public void SetTargetPedal(string pedal)
    {
        _target = (pedal == "left") ? _leftPedal : _rightPedal;
    }
}
