/*
 * Runs an interrogation microgame. It picks the setup whose message matches
 * MicrogameController.MicroGameMessage and plays each testimony line in turn. After each line it
 * waits for the player to advance (the Confirm key or a click on nothing) or to strike the gavel.
 * A gavel strike sets _objection, so DialogueCor stops and hands control to ObjectionCor, which
 * plays the press dialogue and enables the suitcase. A clue picked in the suitcase comes back
 * through OnClickClue, and ClickClueCor decides Won or Lost using _currentLine, the state shared
 * by the press and clue handlers.
 */
using System;
using System.Collections;
using System.Linq;
using MyBox;
using Rewired;
using TMPro;
using UnityEngine;

public class MG_Interrogate : MonoBehaviour {
    /// <summary>
    /// One interrogation, chosen at runtime by matching message. Its dialogue collections are the
    /// defaults that a TestimonyLine can override.
    /// </summary>
    [Serializable] private class InterrogationSetup {
        public string message;
        
        [Header("Settings")]
        public Sprite bg;
        public GameObject suspect;
        public string clueName;
        [Tooltip("You can present the right clue on any line to win.")] public bool canPressOnAnyLine;

        [Header("Testimony")] 
        [Tooltip("Witness Testimony")] public TestimonyLine[] statements;
        [Tooltip("When you press a statement.")] public DialogueChunkCollection pressDefault;
        [Tooltip("When you select a wrong clue.")] public DialogueChunkCollection selectWrongClueDefault;

        [Header("After Testimony")] 
        [Tooltip("If you didn't press but have the clue.")] public DialogueChunkCollection endTestimonyWithClue;
        [Tooltip("If you didn't press and don't have the clue.")] public DialogueChunkCollection endTestimonyWithoutClue;
    }
    /// <summary>
    /// isCorrectLine marks the line where presenting clueName wins, unless the setup's
    /// canPressOnAnyLine is set. The override flags make ObjectionCor and ClickClueCor use this
    /// line's own dialogue instead of the setup defaults.
    /// </summary>
    [Serializable] public class TestimonyLine {
        public DialogueChunk line;
        public bool isCorrectLine;

        [Tooltip("When you select the right clue.")] [ConditionalField(nameof(isCorrectLine), false)] public DialogueChunkCollection selectRightClue;

        public bool overridePress;
        [Tooltip("OVERRIDE DEFAULT: When you press the statement.")] [ConditionalField(nameof(overridePress), false)] public DialogueChunkCollection press;
        
        public bool overrideWrongClue;
        [Tooltip("OVERRIDE DEFAULT: When you select a wrong clue.")] [ConditionalField(nameof(overrideWrongClue), false)] public DialogueChunkCollection selectWrongClue;
    }
    
    /// <summary>
    /// Assigned in Awake so the clue slots can reach this object and report clicks and hovers.
    /// </summary>
    public static MG_Interrogate Instance;
    [SerializeField] private DialogueChunkCollection _dialogueFirstTimeIntro;
    [SerializeField] private InterrogationSetup[] _interrogations;
    [SerializeField] private DialogueChunkCollection _dialogueNoClues;
    
    [Header("References")]
    [SerializeField] private CursorObject _gavelButton;
    [SerializeField] private CursorObject _suitcaseButton;
    [SerializeField] private Collider2D[] _gavelCollider;
    [SerializeField] private Transform _menuPivot;
    [SerializeField] private SpriteRenderer _bg;
    [SerializeField] private Transform _gamePivot;
    [SerializeField] private GameObject _speedLines;
    [SerializeField] private MG_Interrogate_Suitcase _suitcase;
    [SerializeField] private Squishy3D _gavelSquish;
    [SerializeField] private Squishy3D _suitcaseSquish;
    [SerializeField] private Sprite _gavelHoverExitSprite;
    [SerializeField] private Sprite _gavelDefaultSprite;
    [SerializeField] private Sprite _gavelClickedSprite;
    [SerializeField] private TextMeshPro _displayName;
    
    private Player _player;

    private bool _displayMenu;
    /// <summary>
    /// Set only by OnGavelDown. Once true, the testimony loop takes the objection branch the next
    /// time its WaitUntil polls.
    /// </summary>
    private bool _objection;
    /// <summary>
    /// Read in every FixedUpdate to ease _gamePivot toward 1.2x scale while true and back to 1x
    /// otherwise.
    /// </summary>
    private bool _zoom;

    private InterrogationSetup _currentGame;
    private TestimonyLine _currentLine;
    private bool _clickCor;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        _player = ReInput.players.GetPlayer(0);
        // Both buttons start locked. DialogueCor unlocks the gavel after each line, and
        // ObjectionCor unlocks the suitcase.
        _gavelButton.IsClickable = false;
        _suitcaseButton.IsClickable = false;

        StartCoroutine(DialogueCor());
    }

    /// <summary>
    /// Inspector button that sets the first-run flag back to "false", so the intro dialogue plays
    /// again.
    /// </summary>
    [ButtonMethod(ButtonMethodDrawOrder.BeforeInspector)] private void ResetInterrogatePref() {
        FileBasedPrefs.SetString("HasDoneInterrogateAtLeastOnce", "false");
    }

    private IEnumerator DialogueCor() {
        // First throws if no setup has a matching message, so every message the controller can
        // send needs an entry in _interrogations.
        _currentGame = _interrogations.First(x => x.message == MicrogameController.MicroGameMessage);
        _bg.sprite = _currentGame.bg;
        
        _currentGame.suspect.gameObject.SetActive(true);
        _gavelButton.IsClickable = false;
        MicrogameController.Instance.ReturnButton.IsClickable = false;
        yield return new WaitForSeconds(1.3f);

        // The flag is stored as a string. A missing key defaults to "false" and counts as a first
        // run, and the flag is written before the intro plays.
        if (FileBasedPrefs.GetString("HasDoneInterrogateAtLeastOnce", "false") == "false") {
            FileBasedPrefs.SetString("HasDoneInterrogateAtLeastOnce", "true");
            
            yield return DialogueScript.MicroGameInstance.DoDialogueCollection(_dialogueFirstTimeIntro);
            yield return new WaitForSeconds(1f);
        }
        
        // Talk sway goes to the suspect's first child, which must carry a SwayScript.
        DialogueScript.MicroGameInstance.SetCustomTalkSway(Actor.NONE, _currentGame.suspect.transform.GetChild(0).GetComponent<SwayScript>());

        foreach (TestimonyLine c in _currentGame.statements) {
            _currentLine = c;
            
            yield return DialogueScript.MicroGameInstance.DoDialogue(c.line, false);

            _gavelButton.IsClickable = true;
            _gavelSquish.Squish();
            _gavelButton.GetSpriteRenderer().sprite = _gavelDefaultSprite;

            // Three inputs end this wait: the gavel (through _objection), the keyboard Confirm
            // action, or a cursor click on nothing. Only the gavel leads to the objection branch;
            // the other two move on to the next line.
            yield return new WaitUntil(() => _objection || _player.controllers.Keyboard.GetButtonDown(ReInput.mapping.GetAction("Confirm").id) || MicrogameController.Instance.Cursor.OnSelectNothing());

            if (!_objection) {
                _gavelButton.IsClickable = false;
            } else {
                // The gavel colliders stay off until ObjectionCor re-enables them after its pause.
                // yield break ends the loop, so no more lines play and the end-of-testimony Lost
                // below is never reached.
                _gavelCollider.ForEach((x) => x.enabled = false);
                StartCoroutine(ObjectionCor());
                yield break;
            }

            yield return DialogueScript.MicroGameInstance.HideDialogueBox(true);
        }

        // These branches differ only in the dialogue shown; both end in Lost.
        if (MainCameraScript.Instance.GameInfo.HasClue(_currentGame.clueName)) {
            yield return DialogueScript.MicroGameInstance.DoDialogueCollection(_currentGame.endTestimonyWithClue);
        } else {
            yield return DialogueScript.MicroGameInstance.DoDialogueCollection(_currentGame.endTestimonyWithoutClue);
        }

        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
    }

    /// <summary>
    /// Called by the gavel button. It only raises the flag; the reaction happens when DialogueCor's
    /// WaitUntil next polls.
    /// </summary>
    public void OnGavelDown() {
        _objection = true;
        SoundManagerScript.Instance.PlaySound("gavel sound");
        MicrogameController.Instance.CurrentMusicSource.Stop();
    }

    public void OnGavelUp() {

    }

    /// <summary>
    /// After an objection the sprite stays as ObjectionCor set it and no longer switches to the
    /// hover-exit sprite.
    /// </summary>
    public void OnGavelHoverExit() {
        if (!_objection) _gavelButton.GetSpriteRenderer().sprite = _gavelHoverExitSprite;
    }

    /// <summary>
    /// Zooms in with speed lines during the dialogue hide and the 0.5 s pause, then resets the
    /// zoom. It plays the press dialogue for _currentLine, then unlocks the return and suitcase
    /// buttons.
    /// </summary>
    private IEnumerator ObjectionCor() {
        _speedLines.SetActive(true);
        _zoom = true;

        yield return DialogueScript.MicroGameInstance.HideDialogueBox(true);
        yield return new WaitForSeconds(0.5f);

        _gavelCollider.ForEach((x) => x.enabled = true);
        _gavelButton.IsClickable = false;
        _gavelButton.GetSpriteRenderer().sprite = _gavelClickedSprite;

        SoundManagerScript.Instance.PlaySound("tense music", true);
        
        _zoom = false;
        _speedLines.SetActive(false);

        if (_currentLine.overridePress) {
            yield return DialogueScript.MicroGameInstance.DoDialogueCollection(_currentLine.press);
        } else {
            yield return DialogueScript.MicroGameInstance.DoDialogueCollection(_currentGame.pressDefault);
        }

        MicrogameController.Instance.ReturnButton.IsClickable = true;

        _suitcaseButton.IsClickable = true;
        _suitcaseSquish.Squish();
    }

    /// <summary>
    /// The suitcase can be opened once, since its button is hidden here. _dialogueNoClues is passed
    /// on so the suitcase can speak when no clues have been collected.
    /// </summary>
    public void OnClickBriefcase() {
        _suitcaseButton.IsClickable = false;
        _suitcaseButton.gameObject.SetActive(false);
        _suitcase.gameObject.SetActive(true);
        _suitcase.Open(_dialogueNoClues);
        
        SoundManagerScript.Instance.PlaySound("open suitcase");
    }

    internal void OnClickClue(GameInfo.Clue clue) {
        StartCoroutine(ClickClueCor(clue));
    }

    private IEnumerator ClickClueCor(GameInfo.Clue clue) {
        // Locks the slots and paging first, so no other clue can be chosen during the result
        // dialogue.
        _suitcase.MakeCluesUnclickable();
        
        // Winning needs a matching clue name and either a line marked correct or a setup with
        // canPressOnAnyLine. For example, the right clue shown on a line whose isCorrectLine is
        // false loses unless canPressOnAnyLine is true.
        if (_currentGame.clueName == clue.clueName && (_currentLine.isCorrectLine || _currentGame.canPressOnAnyLine)) {
            SoundManagerScript.Instance.PlaySound("pick correct item");
            yield return DialogueScript.MicroGameInstance.DoDialogueCollection(_currentLine.selectRightClue);
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        } else {
            SoundManagerScript.Instance.PlaySound("pick wrong item");
            
            if(_currentLine.overrideWrongClue) 
                yield return DialogueScript.MicroGameInstance.DoDialogueCollection(_currentLine.selectWrongClue);
            else yield return DialogueScript.MicroGameInstance.DoDialogueCollection(_currentGame.selectWrongClueDefault);
            
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        }
    }

    private void FixedUpdate() {
        // In FixedUpdate, Time.deltaTime is the fixed step. With a 0.02 s step, each step closes
        // 20% of the remaining gap to the target scale.
        _gamePivot.localScale = Vector3.Lerp(_gamePivot.localScale, Vector3.one * (_zoom ? 1.2f : 1f), 10 * Time.deltaTime);
    }

    /// <summary>
    /// Called by clue slots on hover enter; HideDisplayName is called on hover exit.
    /// </summary>
    public void SetDisplayName(GameInfo.Clue clue) {
        _displayName.gameObject.SetActive(true);
        _displayName.text = clue.displayName;
    }

    public void HideDisplayName() {
        _displayName.gameObject.SetActive(false);
    }
}
