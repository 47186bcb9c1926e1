/*
 * Marks an object the player can use while standing in its trigger. FixedUpdate claims the shared
 * interact prompt (InteractBoxUIScript.Instance) when a chain of conditions holds. Update calls
 * Interact when Confirm is pressed while this object is the prompt's target. Interact then runs
 * one outcome chosen by _type: a dialogue coroutine, a UnityEvent or a warp, either behind the
 * prompt's confirm animation or directly. A static timestamp shared by every instance hides all
 * prompts for half a second after any interaction.
 */
using MyBox;
using Rewired;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class InteractableScript : MonoBehaviour {
    enum InteractType { Dialogue, Event, Warp }
    [SerializeField] InteractType _type;
    [SerializeField] bool _canInteract = true;
    [SerializeField, ConditionalField("_type", false, InteractType.Dialogue)] DialogueChunkCollection _dialogue;
    [SerializeField, ConditionalField("_type", false, InteractType.Dialogue)] DialogueChunkCollection _secondDialogue;
    [SerializeField, ConditionalField("_type", false, InteractType.Event)] UnityEvent _event;
    [SerializeField, ConditionalField("_type", false, InteractType.Warp)] WarpSettings _warp;
    [Foldout("Additional Settings", true)]
    [SerializeField] Squishy3D _squishOnInteract;
    [SerializeField] UnityEvent _onInteract;
    [SerializeField] UnityEvent _onInteractEnd;
    [SerializeField, ConditionalField("_type", false, InteractType.Dialogue)] SwayScript _customTalkSway;
    [SerializeField] Transform _customCenter;
    Coroutine _dialogueCor;
    [SerializeField] float _UIOffset = 50;
    /// <summary>
    /// True while a collider carrying PlayerScript is inside this object's trigger, as set by the
    /// two trigger callbacks.
    /// </summary>
    bool _col;
    /// <summary>
    /// Static, so one interaction on any instance suppresses every prompt for 0.5 seconds in
    /// FixedUpdate.
    /// </summary>
    static float LastInteractTimeStamp;
    Player _player;
    bool _talkedToOnce;
    void Awake() {
        _player = ReInput.players.GetPlayer(0);
    }
    void OnTriggerEnter(Collider other) {
        if (other.GetComponent<PlayerScript>()) {
            _col = true;
        }
    }
    void OnTriggerExit(Collider other) {
        if (other.GetComponent<PlayerScript>()) {
            _col = false;
        }
    }
    void Update() {
        if (InteractBoxUIScript.Instance.Target == this) {
            if (_player.GetButtonDown("Confirm")) {
                // The press is ignored while the prompt is already confirming or camera input is
                // blocked, so a repeated Confirm cannot start a second interaction.
                if (!InteractBoxUIScript.Instance.IsConfirming() && !MainCameraScript.Instance.BlockUserInput) {
                    Interact();
                }
            }
        }
    }
    public void SimpleInteractWithoutAnimation() {
        Interact(false);
    }
    /// <summary>
    /// Plays the given dialogue directly, bypassing the prompt and _type; because a custom
    /// collection is passed, the first/second dialogue choice in DialogueCor is skipped.
    /// </summary>
    public void SimpleInteractDialogue(ExtraDialogue dialogue) {
        _dialogueCor = StartCoroutine(DialogueCor(dialogue.Dialogue));
    }
    public void Interact(bool doInteractAnim = true) {
        // Stamping the time here hides the prompt for the next half second (see FixedUpdate),
        // whichever path follows.
        LastInteractTimeStamp = Time.time;
        _squishOnInteract?.Squish();
        _onInteract.Invoke();
        // With animation, each outcome runs as a callback of the prompt's Confirm; only the
        // Dialogue case passes true as the second argument.
        if (doInteractAnim) {
            switch (_type) {
                case InteractType.Dialogue:
                    InteractBoxUIScript.Instance.Confirm(() => {
                        _dialogueCor = StartCoroutine(DialogueCor());
                    }, true);
                    break;
                case InteractType.Event:
                    InteractBoxUIScript.Instance.Confirm(() => {
                        _event.Invoke();
                    });
                    break;
                case InteractType.Warp:
                    InteractBoxUIScript.Instance.Confirm(() => {_warp.ExecuteWarp(this);});
                    break;
            }
        } else {
            switch (_type) {
                case InteractType.Dialogue:
                    _dialogueCor = StartCoroutine(DialogueCor());
                    break;
                case InteractType.Event:
                    _event.Invoke();
                    break;
                case InteractType.Warp:
                    _warp.ExecuteWarp(this);
                    break;
            }
        }
    }
    public Vector3 GetCenter() {
        // Falls back to this object's own position when no custom center is assigned.
        return _customCenter == null ? transform.position : _customCenter.position;
    }
    void FixedUpdate() {
        // Every condition must hold to offer the prompt: 0.5 s since the last interaction by any
        // instance, no dialogue on screen, player inside the trigger and active, not auto-moving,
        // movement allowed, no microgame shown during gameplay, and interaction enabled.
        if (Time.time - LastInteractTimeStamp > 0.5f && !DialogueScript.Instance.IsDisplayingDialogue() && _col && PlayerScript.Instance.gameObject.activeInHierarchy
            && !PlayerScript.Instance.IsMovingToTarget()
            && PlayerScript.CanMove
            && !MainCameraScript.Instance.ShowingMicroGameDuringGameplay
            && _canInteract) {
            // Only an empty prompt is claimed, so when two interactables overlap, whichever claims
            // first keeps it until its own conditions fail.
            if (InteractBoxUIScript.Instance.Target != this && InteractBoxUIScript.Instance.Target == null) {
                InteractBoxUIScript.Instance.SetTarget(this, _UIOffset);
            }
        } else if (InteractBoxUIScript.Instance.Target == this) {
            InteractBoxUIScript.Instance.SetTarget(null, _UIOffset);
        }
    }
    IEnumerator DialogueCor(DialogueChunkCollection customDialogue = null) {
        DialogueScript.Instance.SetCustomTalkSway(Actor.NONE, _customTalkSway);

        // Order of choice: a passed collection; otherwise _secondDialogue if this object was
        // talked to before and that collection has entries; otherwise _dialogue. E.g. the first
        // talk plays _dialogue, and later talks play _secondDialogue when its Value is non-empty.
        yield return DialogueScript.Instance.DoDialogueCollection(customDialogue != null ? customDialogue : (_talkedToOnce && _secondDialogue.Value.Length > 0 ? _secondDialogue : _dialogue));

        // The custom sway is cleared only after the dialogue ends; then the object is marked as
        // talked to and the end event fires.
        DialogueScript.Instance.SetCustomTalkSway(Actor.NONE, null);
        _talkedToOnce = true;
        _dialogueCor = null;
        _onInteractEnd.Invoke();
    }

    public void SetCanInteract(bool canInteract) {
        _canInteract = canInteract;
    }

    public void SetWarpLocation(string warpLocation) {
        // Changes only the scene name the warp settings carry; their other fields stay as set.
        _warp.sceneName = warpLocation;
    }

    internal SwayScript GetTalkSway() {
        return _customTalkSway;
    }
}
