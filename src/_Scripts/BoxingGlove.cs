/*
 * Drives one glove of a rhythm section: pressing this side's drum button pulls the pivot toward a
 * target, and releasing eases it back. GloveCor waits for playback, initializes the section, and
 * registers a note for every beat on this side or on both sides. Those notes' hit and miss
 * callbacks feed the HitHand. GloveCor then hands each beat to the hand as it comes within spawn
 * distance.
 */
using System.Collections;
using UnityEngine;

public class BoxingGlove : MonoBehaviour
{
    [SerializeField] private Squishy3D _squish;
    [Space]
    [SerializeField] private RhythmSection.BeatType _type;
    [SerializeField] private Transform _targetPosition;
    [SerializeField] private float _punchSpeed;
    [SerializeField] private Transform _pivot; 
    [Space]
    [SerializeField] private float _spawnDistance;
    [Space]
    [SerializeField] private HitHand _hand;

    private Rewired.Player _player;
    private string _button;

    private Vector3 _origin;
    private Vector3 _targetPos;

    private RhythmSection.Beat _lastBeat;

    // Start is called before the first frame update
    private void Start()
    {
        _player = Rewired.ReInput.players.GetPlayer(0);
        _button = (_type == RhythmSection.BeatType.Left) ? "Drum Left" : "Drum Right";

        _origin = _pivot.position;
        _targetPos = _origin;

        // The hand moves 1.5 times as fast as the glove punch.
        _hand.Speed = _punchSpeed * 1.5f;
        StartCoroutine( GloveCor() );
    }

    // Update is called once per frame
    private void Update()
    {
        if (_player.GetButtonDown(_button))
        {
            _targetPos = _targetPosition.position;
        }
        else if (_player.GetButtonUp(_button))
        {
            _targetPos = _origin;
        }
    }

    private void FixedUpdate()
    {
        // Each step moves the pivot a fraction _punchSpeed*dt of the remaining distance, giving an
        // easing motion toward wherever the button state points.
        _pivot.position = Vector3.Lerp(_pivot.position, _targetPos, _punchSpeed * MicrogameController.deltaTime);
    }

    private IEnumerator GloveCor()
    {
        yield return new WaitUntil(() => RhythmSection.Instance.IsPlaying());
        RhythmSection.Instance.Init();

        foreach (RhythmSection.Beat b in RhythmSection.Instance._beats)
        {
            // Beats of type Both create a note for this glove's own side, so each glove gets a
            // separate note for them.
            if (b.type == _type || b.type == RhythmSection.BeatType.Both)
            {
                RhythmNote.CreateDefaultNote(b, _type,
                    (x) =>
                    {
                        _hand.NoteHit();
                        SquishGlove();
                        MicrogameController.Instance.ScreenShake.Shake(0.1f, 4f);
                    },
                    (x) =>
                    {
                        _hand.NoteMiss();
                    });
            }
        }

        //waiting for the last beat to reach destination
        while (_lastBeat != RhythmSection.Instance.GetLastBeat() && MicrogameController.Instance.IsGameBusy())
        {
            // IsNextBeat updates _lastBeat by reference, so the following line moves the hand to
            // the beat just reached.
            yield return new WaitUntil(() => RhythmSection.Instance.IsNextBeat(ref _lastBeat, _type, _spawnDistance));
            _hand.MoveToDestination(_lastBeat);
        }

    }

    private void SquishGlove()
    {
        SoundManagerScript.Instance.PlaySoundSimple("hit");
        _squish.Squish();
    }

}
