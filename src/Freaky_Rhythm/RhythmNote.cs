/*
 * Judges one beatmap note for one drum side against player input each frame, turning presses,
 * holds and releases into hit, miss and destroy events and health loss. RhythmSection supplies the
 * track clock and beat list. CreateDefaultNote or QuickAssignNonEmptyNotes spawn one note per
 * side, Init hands it its beat and callbacks, and Update walks the note from early press through
 * its active window to expiry. Static fields shared by all notes record the last resolved beat and
 * the press already consumed on each side, so a single press judges only one note. LateUpdate
 * clears the per-frame flags, and RhythmSection.Awake resets them all through ResetStatics.
 */
using UnityEngine;
using UnityEngine.Events;
using Rewired;
using System;

public class RhythmNote : MonoBehaviour
{
    [System.Serializable] public class BeatEvent : UnityEvent<RhythmSection.Beat> { }
    [System.Serializable] public class BoolEvent : UnityEvent<bool> { }

    [SerializeField, Header("Called when you hit a note or bar.")] private BeatEvent _onHitCorrect;
    [SerializeField, Header("Called every frame you're holding on a bar.")] private UnityEvent _onHoldCorrect;
    [SerializeField, Header("Called when you make a mistake")] private UnityEvent _onMistake;
    [SerializeField, Header("Called when you make a mistake on a bar. (also calls OnMistake)")] private UnityEvent _onHoldMistake;
    [SerializeField, Header("Called when a note should be destroyed.")] private BoolEvent _onDestroyNote;
    public RhythmSection.Beat Beat { get; private set; }
    public RhythmSection.BeatType DrumType { get; private set; }

    /// <summary>
    /// Last beat resolved on each side. IsCurrentBeat lets only the beat that follows it react to
    /// input; null means nothing is resolved yet, so any note qualifies.
    /// </summary>
    private static RhythmSection.Beat _lastHitLeft, _lastHitRight;
    /// <summary>
    /// Per-frame guards. The Assigned flags keep only the first AssignLastBeat per side in a frame,
    /// and the ButtonDown flags mark a press already used so a second note on the same side ignores
    /// it.
    /// </summary>
    private static bool _leftAssignedLastThisFrame, _rightAssignedLastThisFrame, _buttonDownThisFrameRight, _buttonDownThisFrameLeft;
    /// <summary>
    /// When set, OnMistake returns at once, so no health is removed and no miss callbacks run,
    /// though hold bars still deactivate.
    /// </summary>
    public static bool CantFail;

    private Player _player;
    /// <summary>
    /// _hold is set once a hold note is hit correctly; _barDeactivated is set after a broken hold
    /// and blocks further hits and the expiry mistake.
    /// </summary>
    private bool _hold;
    private bool _barDeactivated;
    private bool _destroyed;
    private Action<RhythmSection.Beat> _actionHit;
    private Action<RhythmSection.Beat> _actionMiss;
    private Action<RhythmSection.Beat> _actionNote;
    private bool _onNoteCalled;

    public static void ResetStatics()
    {
        _lastHitLeft = null;
        _lastHitRight = null;
        _leftAssignedLastThisFrame = false;
        _rightAssignedLastThisFrame = false;
        _buttonDownThisFrameLeft = false;
        _buttonDownThisFrameRight = false;
        CantFail = false;
    }

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);
    }

    public void Init(RhythmSection.Beat beat, RhythmSection.BeatType drumType, Action<RhythmSection.Beat> onNoteHit = null, Action<RhythmSection.Beat> onNoteMiss = null, Action<RhythmSection.Beat> onNote = null)
    {
        Beat = beat;
        DrumType = drumType;
        _actionHit = onNoteHit;
        _actionMiss = onNoteMiss;
        _actionNote = onNote;
    }

    private void Update()
    {
        if (_destroyed || !MicrogameController.Instance.IsGameBusy() || RhythmSection.Instance == null)
            return;

        //For empty notes (they take up a slot in the beatmap but have no merit otherwise.)
        if (Beat.type == RhythmSection.BeatType.Empty)
        {
            // Empty beats count as hit as soon as the clock reaches their start; distance is
            // clamped to 0 after the start, so they still fire if that frame is late.
            if (RhythmSection.Instance.GetDistanceToBeat(Beat) <= 0f)
            {
                _actionHit?.Invoke(Beat);
                _onHitCorrect.Invoke(Beat);
                Destroy(gameObject);
            }
            return;
        }


        //Doesnt play before the first beat range.
        if (!RhythmSection.Instance.IsPlaying() || !RhythmSection.Instance.WithinFirstBeatRange())
            return;

        //Destroy note if when should no longer be able
        if (RhythmSection.Instance.GetDistanceToBeat(Beat, true) < -RhythmSection.GlobalPrecision - Beat.length)
        {
            // Expiry. With precision 0.3 and a tap at 10 s, this runs once the clock passes 10.3
            // s; a hold of length 2 lasts until 12.3 s. An unhit note counts as a mistake and a
            // mistaken destroy, while a deactivated bar was already penalised and ends quietly.
            AssignLastBeat();

            if (!_barDeactivated)
                OnMistake();

            OnDestroyNote(!_barDeactivated);
            return;
        }

        //Make a mistake if you make a premature button press
        var distance = RhythmSection.Instance.GetDistanceToBeat(Beat);
        // An unused press on this side while this note is next but still more than the precision
        // away is punished, and it consumes the press so no other note uses it.
        if (distance > RhythmSection.GlobalPrecision && IsCurrentBeat() && IsButtonDown())
        {
            OnButtonDown();

            OnMistake();
        }

        //When note should be active
        if (distance < RhythmSection.GlobalPrecision)
        {

            // _actionNote fires once, on the first frame at or after the start. Because distance
            // is clamped to 0 after the start, the enclosing window stays open from precision
            // seconds before the beat until expiry.
            if (!_onNoteCalled && distance <= 0)
            {
                _actionNote?.Invoke(Beat);
                _onNoteCalled = true;
            }


            //If correctly pressed
            if (IsButtonDown() && !_hold && !_barDeactivated && IsCurrentBeat())
            {
                // On a correct hit the press is consumed, a tap finishes at once, and a hold
                // switches to holding. The beat becomes the side's last resolved beat, so the
                // following beat becomes current.
                OnButtonDown();
                _onHitCorrect.Invoke(Beat);
                _actionHit?.Invoke(Beat);
                if (Beat.hold) _hold = true;
                else OnDestroyNote(false);
                AssignLastBeat();
            }

            //Holding Mistake
            if (Beat.hold && !_barDeactivated && !_hold && RhythmSection.Instance.GetDistanceToBeat(Beat, true) < -RhythmSection.GlobalPrecision)
            {
                // A hold that still has no press once the clock is more than the precision past
                // its start breaks the bar.
                OnHoldMistake();
            }

            //Holding bar
            if (_hold && !_barDeactivated)
            {
                // Releasing before the last precision seconds of the bar is a mistake. For a beat
                // at 10 s with length 2 and precision 0.3, 10 − t > −1.7 means releases before
                // 11.7 s count and later ones do not.
                if (RhythmSection.Instance.GetDistanceToBeat(Beat, true) > -Beat.length + RhythmSection.GlobalPrecision)
                {
                    if (_player.GetButtonUp((DrumType == RhythmSection.BeatType.Left ? "Drum Left" : "Drum Right")))
                    {
                        OnHoldMistake();

                    }
                }

                if (RhythmSection.Instance.GetDistanceToBeat(Beat, true) < -Beat.length || RhythmSection.Instance.IsTrackFinished())
                {
                    // The bar ends cleanly once the clock passes start plus length, or when the
                    // track has stopped.
                    OnDestroyNote(false);
                }
            }
        }
    }

    private void OnButtonDown()
    {
        if (DrumType == RhythmSection.BeatType.Left)
            _buttonDownThisFrameLeft = true;
        if (DrumType == RhythmSection.BeatType.Right)
            _buttonDownThisFrameRight = true;
    }

    /// <summary>
    /// True only on the frame the side's drum action goes down, and only if no other note has
    /// consumed that press.
    /// </summary>
    private bool IsButtonDown()
    {
        if (_player.GetButtonDown((DrumType == RhythmSection.BeatType.Left ? "Drum Left" : "Drum Right")))
        {
            if (DrumType == RhythmSection.BeatType.Left) return !_buttonDownThisFrameLeft;
            else return (!_buttonDownThisFrameRight);
        }
        
        return false;
    }

    private bool IsCurrentBeat()
    {
        if ((DrumType == RhythmSection.BeatType.Left ? _lastHitLeft : _lastHitRight) == null)
            return true;

        // The note is current when the next beat for its side after the last resolved one starts
        // at this note's time; filtering by side also includes Both beats. Enumerable.First inside
        // GetBeatAfter throws if nothing follows.
        return Mathf.Approximately(RhythmSection.Instance.GetBeatAfter(DrumType == RhythmSection.BeatType.Left ? _lastHitLeft : _lastHitRight, DrumType).start, Beat.start);
    }

    private void OnDestroyNote(bool mistake)
    {
        // Marks the note finished so Update returns early; it does not destroy the GameObject, it
        // only passes the mistake flag to _onDestroyNote.
        _destroyed = true;
        _onDestroyNote.Invoke(mistake);
    }

    private void AssignLastBeat()
    {
        if (DrumType == RhythmSection.BeatType.Left && !_leftAssignedLastThisFrame)
        {
            _leftAssignedLastThisFrame = true;
            _lastHitLeft = Beat;
        }

        if (DrumType == RhythmSection.BeatType.Right && !_rightAssignedLastThisFrame)
        {
            _rightAssignedLastThisFrame = true;
            _lastHitRight = Beat;
        }
    }

    private void LateUpdate()
    {
        // Runs after every Update in the frame, so the press and assignment flags are cleared
        // before the next frame's judging; each note instance repeats the same reset.
        _leftAssignedLastThisFrame = false;
        _rightAssignedLastThisFrame = false;
        _buttonDownThisFrameLeft = false;
        _buttonDownThisFrameRight = false;
    }

    private void OnHoldMistake()
    {
        // The bar is deactivated before OnMistake, so under CantFail it still stops accepting
        // holds.
        _barDeactivated = true;
        _onHoldMistake.Invoke();
        OnMistake();
    }

    private void OnMistake()
    {
        if (CantFail) return;
        _onMistake.Invoke();
        _actionMiss?.Invoke(Beat);
        // Each mistake costs one RemoveHealth call and a 0.2 shake.
        MicrogameController.Instance.ScreenShake.Shake(0.2f);
        MicrogameController.Instance.RemoveHealth();
    }

    private void OnCorrectHolding()
    {
        _onHoldCorrect.Invoke();
    }

    public void SimpleDestroy()
    {
        Destroy(gameObject);
    }

    public static void CreateDefaultNote(RhythmSection.Beat beat, RhythmSection.BeatType drumType, Action<RhythmSection.Beat> onNoteHit = null, Action<RhythmSection.Beat> onNoteMiss = null, Action<RhythmSection.Beat> onNote = null)
    {
        // Instantiates the "emptynote" prefab from Resources under the current microgame object
        // and initialises its RhythmNote.
        RhythmNote note = Instantiate(Resources.Load<GameObject>("emptynote"), MicrogameController.Instance.CurrentMicroGameObject.transform).GetComponent<RhythmNote>();
        note.Init(beat, drumType, onNoteHit, onNoteMiss, onNote);
    }

    /// <summary>
    /// Assigns Left and Right notes based on beatmap and calls action back.
    /// </summary>
    public static void QuickAssignNonEmptyNotes(Action<RhythmSection.Beat> onNoteHit = null, Action<RhythmSection.Beat> onNoteMiss = null, Action<RhythmSection.Beat> onNote = null)
    {
        foreach (var beat in RhythmSection.Instance.GetFilteredBeats(RhythmSection.BeatType.AnyNotEmpty))
        {
            // A Both beat becomes two notes, one per side, sharing the same Beat object and
            // callbacks.
            if (beat.type == RhythmSection.BeatType.Both)
            {
                CreateDefaultNote(beat, RhythmSection.BeatType.Left, onNoteHit, onNoteMiss, onNote);
                CreateDefaultNote(beat, RhythmSection.BeatType.Right, onNoteHit, onNoteMiss, onNote);
            }
            else
                CreateDefaultNote(beat, beat.type, onNoteHit, onNoteMiss, onNote);
        }
    }
}
