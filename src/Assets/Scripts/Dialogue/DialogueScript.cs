/*
 * Drives a typewriter-style dialogue box. A chunk's text is set into a TextMeshPro field that
 * stays transparent, and pooled letter objects are placed at each laid-out character, one batch
 * per delay, with talk sounds, a portrait and character sway alongside. DoDialogue sets up the
 * title, portrait, text margins and target box size, then starts DisplayBoxWithText. That
 * coroutine opens the box, runs WriteTextCor, optionally hides the box, runs a follow-up microgame
 * and chains any queued dialogue. Update, FixedUpdate and LateUpdate share flags with these
 * coroutines: skip requests, eased box size and alpha, and a deferred close, with one dialogue per
 * instance tracked by _dialogueCor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MyBox;
using Rewired;

public class DialogueScript : MonoBehaviour
{
    /// <summary>
    /// Awake stores the component here unless _isMicroGameDialogue is set, in which case it goes to
    /// MicroGameInstance; a later Awake of the same kind overwrites it.
    /// </summary>
    public static DialogueScript Instance;
    public static DialogueScript MicroGameInstance;

    /// <summary>
    /// When true, this box registers as MicroGameInstance and AdvanceDialoguePressed accepts input
    /// even while a microgame is shown during gameplay.
    /// </summary>
    [SerializeField] private bool _isMicroGameDialogue;

    //General stuff
    [SerializeField] private float _appearSpeed;
    /// <summary>
    /// Letters placed per batch before each _letterDisplayDelay wait, unless the actor's settings
    /// override both values.
    /// </summary>
    [SerializeField] private int _lettersAtATime;
    [SerializeField] private float _letterDisplayDelay;
    /// <summary>
    /// Right text margin used when a portrait is showing or options are offered, leaving room
    /// beside the text.
    /// </summary>
    [SerializeField] private float _textBoxItemOffset = -188.27f;
    [SerializeField] private float _softPauseTime;
    /// <summary>
    /// A character from this set halts printing until the player advances, unless the next
    /// character is also in the set or is a double quote; with '!' in the set, "No!! Go" waits only
    /// after the second '!'.
    /// </summary>
    [SerializeField] private string _pauseChars;
    /// <summary>
    /// Characters here, and the first dot of any ".." pair, add a _softPauseTime wait and suppress
    /// the custom talk sway for that batch.
    /// </summary>
    [SerializeField] private string _softPauseChars;

    /// <summary>
    /// Looked up per actor with First, so every Actor value that reaches WriteTextCor, NONE and
    /// Death included, needs an entry or the lookup throws.
    /// </summary>
    [SerializeField] private ActorSettings[] _actorSettings;

    [System.Serializable]
    private class ActorSettings
    {
        public Actor actor;
        public Color color;
        public string sound;
        [Range(0, 1)]
        public float cutoffPercent;

        /// <summary>
        /// Each bleep gets a random pitch offset within plus or minus this value.
        /// </summary>
        public float pitchChange;
        /// <summary>
        /// When set, its TotalScale is pushed to 1 after each letter batch so it sways while this
        /// actor talks; SetCustomTalkSway replaces it at runtime.
        /// </summary>
        public SwayScript customTalkSway;

        public bool overrideLetterDisplay;
        [ConditionalField("overrideLetterDisplay", false)]
        public float customLetterDelay = 0.04f;
        [ConditionalField("overrideLetterDisplay", false)]
        public int customLettersAtATime = 2;
    }

    /// <summary>
    /// Searched by exact name in TrySetPortrait, where names are built as lowercase actor,
    /// underscore, lowercase portrait, e.g. "midi_neutral".
    /// </summary>
    [SerializeField] private Sprite[] _portraitSprites;

    [Space]

    //Variables
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private CanvasGroup _textGroup;
    [SerializeField] private RectTransform _box;
    [SerializeField] private GameObject _effect;
    [SerializeField] private GameObject _letterPrefab;
    [SerializeField] private ShakeScript _shake;
    [SerializeField] private Squishy3D _squish;

    [SerializeField] private Image _portraitRend;
    [SerializeField] private GameObject _portrait;
    [SerializeField] private GameObject _paperBall;
    [SerializeField] private SwayScript _portraitSway;

    [SerializeField] private GameObject _buttonPrompt;

    [SerializeField] private MenuControllerScript _optionsMenu;
    [SerializeField] private GameObject _optionPrefab;

    [SerializeField] private SoundManagerScript _snd = null;

    //Runtime values
    private Vector2 _defaultTextOffsetMax, _defaultBoxSize;
    /// <summary>
    /// Targets that FixedUpdate eases the whole canvas and the text group toward.
    /// </summary>
    private bool _showCanvas, _showText;
    /// <summary>
    /// Non-null while a dialogue is running; DoDialogue refuses new chunks until it is cleared.
    /// </summary>
    private Coroutine _dialogueCor;
    private DialogueChunk _currentChunk;
    /// <summary>
    /// Set by HideDialogueBoxCor and consumed in LateUpdate, which runs CloseDialogueBox.
    /// </summary>
    private bool _closeNextFrame;
    /// <summary>
    /// Set by a confirm press while letters print; WriteTextCor then skips per-batch waits, soft
    /// pauses and mid-text pauses so the rest of the chunk appears at once.
    /// </summary>
    private bool _skipText;
    /// <summary>
    /// Counts down in Update; a skip sets it to 0.1 s so the same press cannot also advance the
    /// text.
    /// </summary>
    private float _advanceTextCooldown;
    private Coroutine _portraitCor;
    private bool _showPortrait;
    private DialogueOptionCollection _currentOptions;
    /// <summary>
    /// Chunk collection queued by an option or a microgame result, started once DisplayBoxWithText
    /// is done with the current chunk.
    /// </summary>
    private DialogueChunkCollection _doDialogueAtEndOfCoroutine;
    private Player _player;
    /// <summary>
    /// -1 means no choice yet; OptionSelected sets an index into _currentOptions.Value, releasing
    /// WriteTextCor's wait.
    /// </summary>
    private int _optionSelected = -1;

    /// <summary>
    /// Inactive letters are reused first and new ones are instantiated only when all are in use, so
    /// the pool grows to the longest chunk shown.
    /// </summary>
    private List<LetterScript> _letterPool = new List<LetterScript>();

    private Coroutine _talkSoundCor;
    /// <summary>
    /// TalkSoundCor reads this to stay silent while the last placed letter is a period.
    /// </summary>
    private char _lastCharPrinted;
    /// <summary>
    /// Width is 800 for chunks with no actor or Death, otherwise the inspector box width;
    /// FixedUpdate eases _box toward it.
    /// </summary>
    private Vector2 _targetBoxSize;
    private SwayScript _talkSway;
    private string _lastTalkSoundPlayed;
    /// <summary>
    /// False while waiting for the player to advance, so a confirm press there advances instead of
    /// registering a skip.
    /// </summary>
    private bool _canSkip;

    /// <summary>
    /// Set when the chosen option has type NONE; suppresses the chunk's follow-up microgame once,
    /// then DisplayBoxWithText resets it.
    /// </summary>
    private bool _cancelMicrogameAfterDialogue;

    void Awake()
    {
        if (_isMicroGameDialogue)
            MicroGameInstance = this;
        else
            Instance = this;

        // Captured before any chunk alters the layout, so DoDialogue can restore the inspector
        // margins and box size.
        _defaultTextOffsetMax = _text.rectTransform.offsetMax;
        _defaultBoxSize = _box.sizeDelta;
        _targetBoxSize = _defaultBoxSize;
        _canvasGroup.alpha = 0;
        _textGroup.alpha = 0;

        // Rewired player 0 supplies the Confirm and Mouse Click actions read in ConfirmButtonDown.
        _player = ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// Wraps the arguments in a new chunk, leaving its actor at the chunk's default, and forwards
    /// to the chunk overload with hideWithButton true.
    /// </summary>
    public Coroutine DoDialogue(string text, string title = "", string portrait = "", bool shakeBox = false, DialogueOptionCollection options = null, UnityEvent onDialogue = null)
    {
        DialogueChunk chunk = new DialogueChunk();
        chunk.text = text;
        chunk.customTitle = title;
        chunk.portrait = portrait;
        chunk.dialogueOptions = options;

        chunk.extraOptions.shakeBox = shakeBox;
        chunk.extraOptions.onDialogue = onDialogue;

        return DoDialogue(chunk);
    }

    public Coroutine DoDialogue(DialogueChunk chunk, bool hideWithButton = true)
    {
        // Returns null rather than queueing while a dialogue runs; a caller yielding on the result
        // resumes after one frame with nothing shown.
        if (_dialogueCor != null) return null;

        var lastChunk = _currentChunk;
        _currentChunk = chunk;

        // Cancels a close that HideDialogueBoxCor requested but LateUpdate hasn't run yet, so a
        // chunk started in that window keeps the box open.
        _closeNextFrame = false;

        _textGroup.alpha = 0;
        _showText = false;

        // Mutates the passed chunk: with no actor the title is uppercased, with an actor it is
        // cleared because the actor name becomes the title.
        chunk.customTitle = (chunk.skelebro == Actor.NONE ? chunk.customTitle.ToUpper() : "");

        if (lastChunk != null)
        {
            if (chunk.skelebro == Actor.NONE && _showPortrait)
            {
                ShowPortrait(false);
            }

            // Parsed as (no actor and titles differ) or actors differ; either case resets
            // _showCanvas, so DisplayBoxWithText replays the appear animation, e.g. two
            // untitled-actor chunks titled NARRATOR then GUARD.
            if (chunk.skelebro == Actor.NONE && lastChunk.customTitle != chunk.customTitle || lastChunk.skelebro != chunk.skelebro)
            {
                if (_showPortrait)
                    ShowPortrait(false);

                _showCanvas = false;
            }
        }

        if (chunk.skelebro != Actor.NONE && chunk.skelebro != Actor.Death)
        {
            // Strips "d_" from the requested portrait; TrySetPortrait decides on its own whether
            // to use the lefti_d_ variant.
            if (chunk.portrait.StartsWith("d_"))
            {
                chunk.portrait = chunk.portrait.Replace("d_", "");
            }

            _title.color = _actorSettings.First(x => x.actor == chunk.skelebro).color;
            _title.text = chunk.skelebro.ToString().ToUpper();

            // An actor chunk with no portrait uses "neutral", e.g. "midi_neutral".
            if (chunk.portrait == "") chunk.portrait = "neutral";

            if (TrySetPortrait(chunk.skelebro.ToString().ToLower() + "_" + chunk.portrait.ToLower()))
            {
                _portraitRend.rectTransform.sizeDelta = new Vector2(_portraitRend.sprite.rect.width, _portraitRend.sprite.rect.height);
                // Passes _showCanvas as the transition flag, so if the box is already visible the
                // paper ball only spins instead of scaling in.
                ShowPortrait(true, _showCanvas);
            }
        }
        else if (chunk.skelebro == Actor.Death)
        {
            _title.color = Color.clear;
            _title.text = "";
        }
        else
        {
            _title.color = Color.grey;
            _title.text = chunk.customTitle;
        }

        _text.text = chunk.text;

        _text.alignment = (chunk.skelebro == Actor.Death ? TextAlignmentOptions.Center : TextAlignmentOptions.TopLeft);

        Vector2 tmp = _text.rectTransform.offsetMax;

        // Text reaches the top of the box when there's no title.
        tmp.y = (_title.text == "" ? 0 : _defaultTextOffsetMax.y);

        // Narrows the text to make room for the portrait or the options menu.
        tmp.x = (_showPortrait || (chunk.dialogueOptions != null && chunk.dialogueOptions.Value.Length != 0) ? _textBoxItemOffset : _defaultTextOffsetMax.x);

        _text.rectTransform.offsetMax = tmp;

        _targetBoxSize = new Vector2(chunk.skelebro == Actor.NONE || chunk.skelebro == Actor.Death ? 800 : _defaultBoxSize.x, _defaultBoxSize.y);

        // Storing the coroutine makes IsDisplayingDialogue and the guard above treat this chunk as
        // running.
        return _dialogueCor = StartCoroutine(DisplayBoxWithText(chunk.text, chunk.dialogueOptions, hideWithButton));
    }

    /// <summary>
    /// Changes the shared settings entry, so the sway applies to all later chunks for that actor;
    /// First throws if the actor has no entry.
    /// </summary>
    public void SetCustomTalkSway(Actor actor, SwayScript sway)
    {
        _actorSettings.First(x => x.actor == actor).customTalkSway = sway;
    }

    private IEnumerator DisplayBoxWithText(string text, DialogueOptionCollection options, bool hideWithButton)
    {
        if (!_showCanvas)
        {
            // Starting narrow at 180 lets FixedUpdate ease the box out to _targetBoxSize while the
            // canvas fades in.
            _box.sizeDelta = new Vector2(180, _defaultBoxSize.y);

            _showCanvas = true;

            _snd.PlaySound("appear");

            yield return new WaitForSeconds(0.2f);
        }

        _canSkip = true;
        _skipText = false;
        _showText = true;

        // The TextMeshPro text itself stays invisible and only lays out characters; the visible
        // glyphs are the pooled letters.
        _text.color = new Color(1, 1, 1, 0);

        _letterPool.ForEach(x => x.gameObject.SetActive(false));

        // A 0.2 s lead-in counted in fixed steps, cut short if the player presses skip.
        float time = 0.2f;

        while (time > 0 && !_skipText)
        {
            time -= Time.fixedDeltaTime;

            yield return new WaitForFixedUpdate();
        }

        yield return StartCoroutine(WriteTextCor(text, options, hideWithButton));

        // Passes false so HideDialogueBoxCor leaves _dialogueCor set; it is cleared further down,
        // after the microgame and any queued dialogue are handled.
        if (hideWithButton)
            yield return HideDialogueBox(false);

        // Runs only if the chunk asks for a microgame and no NONE option was chosen; the result
        // then fires a result event or queues dialogue for the end of this coroutine.
        if (_currentChunk.extraOptions.doMicrogameAfterText && !_cancelMicrogameAfterDialogue)
        {
            MicrogameController.MicroGameMessage = _currentChunk.extraOptions.MicroGameMessage;
            yield return MainCameraScript.Instance.ShowMicroGameDuringGameplay(_currentChunk.extraOptions.doMicrogameAfterText, _currentChunk.extraOptions.bgmVolume, _currentChunk.extraOptions.needToWin, true, 0.2f, 0.12f, null);

            switch (MicrogameController.LastGameState)
            {
                case MicrogameController.GameState.Lost:
                    // The implicit bool check sends a missing result entry to the else branch,
                    // where the null-conditional assigns null; that assignment also replaces any
                    // dialogue an option queued earlier.
                    if (_currentChunk.extraOptions.dialogueOnLose && _currentChunk.extraOptions.dialogueOnLose.doEventInstead)
                    {
                        _currentChunk.extraOptions.dialogueOnLose.onEvent.Invoke();
                    }
                    else
                    {
                        _doDialogueAtEndOfCoroutine = _currentChunk.extraOptions.dialogueOnLose?.Dialogue;
                    }
                    break;
                case MicrogameController.GameState.Won:
                    if (_currentChunk.extraOptions.dialogueOnWin && _currentChunk.extraOptions.dialogueOnWin.doEventInstead)
                    {
                        _currentChunk.extraOptions.dialogueOnWin.onEvent.Invoke();
                    }
                    else
                    {
                        _doDialogueAtEndOfCoroutine = _currentChunk.extraOptions.dialogueOnWin?.Dialogue;
                    }
                    break;
                case MicrogameController.GameState.Exited:
                    if (_currentChunk.extraOptions.dialogueOnExit && _currentChunk.extraOptions.dialogueOnExit.doEventInstead)
                    {
                        _currentChunk.extraOptions.dialogueOnExit.onEvent.Invoke();
                    }
                    else
                    {
                        _doDialogueAtEndOfCoroutine = _currentChunk.extraOptions.dialogueOnExit?.Dialogue;
                    }
                    break;
            }
        }

        _cancelMicrogameAfterDialogue = false;

        // With hideWithButton false and nothing queued, _dialogueCor stays set, so the box stays
        // open and blocks new dialogue until a caller runs HideDialogueBox with its default
        // argument.
        if (hideWithButton || _doDialogueAtEndOfCoroutine != null)
            _dialogueCor = null;

        if (_doDialogueAtEndOfCoroutine != null)
        {
            // Cleared before starting so the chained run begins with an empty queue; _dialogueCor
            // was nulled above so its first DoDialogue isn't refused.
            var doColl = _doDialogueAtEndOfCoroutine;
            _doDialogueAtEndOfCoroutine = null;
            yield return DoDialogueCollection(doColl);
        }
    }

    /// <summary>
    /// Clearing _showCanvas lets FixedUpdate fade the canvas out; called from LateUpdate once
    /// _closeNextFrame is set.
    /// </summary>
    private void CloseDialogueBox()
    {
        _closeNextFrame = false;
        _showCanvas = false;

        if (_showPortrait)
            ShowPortrait(false);

        _snd.PlaySound("disappear");
    }

    /// <summary>
    /// True from DoDialogue until DisplayBoxWithText or HideDialogueBoxCor clears _dialogueCor.
    /// </summary>
    internal bool IsDisplayingDialogue()
    {
        return _dialogueCor != null;
    }

    private IEnumerator WriteTextCor(string text, DialogueOptionCollection options, bool hideWithButton)
    {
        Color color = Color.white;
        // Untitled narration with no actor is drawn at 75% alpha.
        if (_currentChunk.skelebro == Actor.NONE && _currentChunk.customTitle == "")
        {
            color = new Color(1, 1, 1, 0.75f);
        }

        var settings = _actorSettings.First(x => x.actor == _currentChunk.skelebro);

        // Fires once, before the first letter.
        _currentChunk.extraOptions.onDialogue?.Invoke();

        int i = 0;

        // With empty text the loop never runs, so the method returns at once without waiting for
        // the player.
        while (i < _text.text.Length)
        {
            int lettersThisFrame = settings.overrideLetterDisplay ? settings.customLettersAtATime : _lettersAtATime;
            // Places up to one batch of letters; the loop only pauses through the waits below and
            // ends through the yield breaks on the final character.
            for (; lettersThisFrame > 0 && i < _text.text.Length; lettersThisFrame--, i++)
            {
                if (_talkSoundCor == null)
                    _talkSoundCor = StartCoroutine(TalkSoundCor());

                LetterScript letter = _letterPool.FirstOrDefault(x => !x.gameObject.activeSelf);
                
                if (!letter)
                {
                    letter = Instantiate(_letterPrefab, _text.rectTransform).GetComponent<LetterScript>();
                    _letterPool.Add(letter);
                }

                // Position comes from TextMeshPro's laid-out origin and baseline for character i,
                // raised by 27 units; the skip flag and the Death flag go to the letter.
                letter.SetLetter
                (
                    _text.text[i],
                    new Vector3(_text.textInfo.characterInfo[i].origin, _text.textInfo.characterInfo[i].baseLine + 27),
                    color,
                    _skipText,
                    _currentChunk.skelebro == Actor.Death
                );

                _lastCharPrinted = _text.text[i];

                if (_currentChunk.extraOptions.shakeBox)
                {
                    _shake.Shake(-1f, -1f);
                }

                if (IsSoftPause(i) && !_skipText)
                    yield return new WaitForSeconds(_softPauseTime);

                // Pauses only at the last of a run of pause characters and not before a double
                // quote, and never while skipping, so one skip press runs past every mid-text
                // pause.
                if (i < _text.text.Length - 1 && (_pauseChars.Contains(_text.text[i]) && !_pauseChars.Contains(_text.text[i + 1]) && _text.text[i + 1] != '"') && !_skipText)
                {
                    StopTalkSoundCor();

                    // Blocks skipping during the wait so the press is read as an advance instead.
                    _canSkip = false;
                    // The lambda reads i, which stays fixed during the wait, so it tests the
                    // current index.
                    yield return new WaitUntil(() => AdvanceDialoguePressed(hideWithButton, i));

                    _canSkip = true;
                }

                // The final character always ends the method, either with an options choice or
                // with a wait for the advance press.
                if (i == _text.text.Length - 1)
                {
                    if (options != null && options.Value.Length > 0 && i == _text.text.Length - 1)
                    {
                        // Stops the bleep loop so no new bleeps start while the options are shown.
                        if (_talkSoundCor != null)
                        {
                            StopCoroutine(_talkSoundCor);
                            _talkSoundCor = null;
                        }

                        _optionSelected = -1;
                        DisplayOptions(options);

                        // Released when a button calls OptionSelected.
                        yield return new WaitUntil(() => _optionSelected > -1);

                        // _currentOptions was set by DisplayOptions to this same collection.
                        var option = _currentOptions.Value[_optionSelected];

                        switch(option.type)
                        {
                            case DialogueOptionType.Dialogue:
                                _doDialogueAtEndOfCoroutine = option.dialogue;
                                break;

                            case DialogueOptionType.Event:
                                option.onSelected.Invoke();
                                break;

                            case DialogueOptionType.Warp:
                                option.warp.ExecuteWarp(this);
                                break;

                            case DialogueOptionType.ExternalDialogue:
                                _doDialogueAtEndOfCoroutine = option.externalDialogue.Dialogue;
                                break;

                            // A NONE option only cancels the chunk's microgame; the box then
                            // closes as usual.
                            case DialogueOptionType.NONE:
                                _cancelMicrogameAfterDialogue = true;
                                break;
                        }

                        // Choosing an option ends the text without a further advance press.
                        yield break;
                    }
                    else if (i == _text.text.Length - 1)
                    {
                        StopTalkSoundCor();

                        _canSkip = false;
                        yield return new WaitUntil(() => AdvanceDialoguePressed(hideWithButton, i));
                        // Resets skip so the next chunk prints at normal speed.
                        _skipText = false;
                        yield break;
                    }
                }
            }

            // After each batch a talk animation is triggered: a custom target's sway, or the
            // player rig whose actor name matches the title plus the actor's custom sway.
            if (_currentChunk.extraOptions.CustomTalkTarget)
            {
                if (_currentChunk.skelebro == Actor.NONE || _currentChunk.extraOptions.ForceCustomTalkTarget)
                {
                    _currentChunk.extraOptions.CustomTalkTarget.GetTalkSway().TotalScale = 1;
                }
                else
                {
                    PlayerGroupScript group = PlayerGroupScript.Instance;

                    if (group)
                        group.Rigs.FirstOrDefault(x => x.Skelebro.ToString().ToLower() == _title.text.ToLower())?.Talk();

                    // i - 1 is the last letter placed in this batch; after indices 4 and 5, i is 6
                    // and index 5 is tested, so the sway isn't kicked on soft pause characters.
                    if ((settings.customTalkSway) && !IsSoftPause(i - 1))
                    {
                        if (_currentChunk.skelebro != Actor.NONE || _currentChunk.customTitle != "")
                        {
                            settings.customTalkSway.TotalScale = 1;
                        }
                    }
                }
            }
            else
            {
                PlayerGroupScript group = PlayerGroupScript.Instance;

                if (group)
                    group.Rigs.FirstOrDefault(x => x.Skelebro.ToString().ToLower() == _title.text.ToLower())?.Talk();

                if ((settings.customTalkSway) && !IsSoftPause(i - 1))
                {
                    if (_currentChunk.skelebro != Actor.NONE || _currentChunk.customTitle != "")
                    {
                        settings.customTalkSway.TotalScale = 1;
                    }
                }
            }

            // Pushed to 1 each batch and decayed in FixedUpdate, so the portrait bobs while
            // letters appear and settles during pauses.
            _portraitSway.TotalScale = 1;

            // While skipping the loop doesn't yield here, so the remaining letters up to the final
            // character are placed in the same frame.
            if (_skipText)
            {
                continue;
            }
            
            // Uses the actor's delay override when enabled.
            yield return new WaitForSeconds(settings.overrideLetterDisplay ? settings.customLetterDelay : _letterDisplayDelay);
        }
    }

    /// <summary>
    /// Also stops the last played clip so a bleep doesn't ring on into a pause.
    /// </summary>
    private void StopTalkSoundCor()
    {
        if (_talkSoundCor != null)
        {
            StopCoroutine(_talkSoundCor);
            _talkSoundCor = null;

            _snd.StopSound(_lastTalkSoundPlayed);
        }
    }

    /// <summary>
    /// Called every frame by WaitUntil; true only while the game is unpaused (deltaTime above zero)
    /// and the skip cooldown has expired, and then on a confirm press or, when hideWithButton is
    /// false, on its own at the last character.
    /// </summary>
    private bool AdvanceDialoguePressed(bool hideWithButton, int i)
    {
        if (Time.deltaTime > 0)
        {
            if (_advanceTextCooldown <= 0)
            {
                if (ConfirmButtonDown() || !hideWithButton && i == _text.text.Length - 1)
                {
                    // The regular box ignores input while a gameplay microgame is showing; the
                    // microgame box accepts it.
                    return _isMicroGameDialogue || !MainCameraScript.Instance.ShowingMicroGameDuringGameplay;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// In "Hm..." the first two dots count because each is followed by a dot; the last counts only
    /// if '.' is itself in _softPauseChars.
    /// </summary>
    private bool IsSoftPause(int index)
    {
        return _softPauseChars.Contains(_text.text[index]) || index < _text.text.Length - 1 && _text.text[index] == '.' && _text.text[index + 1] == '.';
    }

    /// <summary>
    /// Loops until StopTalkSoundCor or the options branch stops it; with no settings or an empty
    /// sound it ends at once, but its handle stays set until the next stop clears it, so no bleeps
    /// play for that stretch.
    /// </summary>
    private IEnumerator TalkSoundCor()
    {
        var settings = _actorSettings.FirstOrDefault(x => x.actor == _currentChunk.skelebro);

        if (settings == null || settings.sound == "")
            yield break;

        while (true)
        {
            if (_lastCharPrinted != '.')
            {
                string sndToPlay = settings.sound;
                if (_currentChunk.customTitle == "" && _currentChunk.skelebro == Actor.NONE)
                {
                    // Untitled narration with no actor uses this fixed sound.
                    sndToPlay = "bleep_notalk";
                }
                _lastTalkSoundPlayed = sndToPlay;
                // Random pitch within plus or minus pitchChange, plus the current key shift from
                // MidiKeyChange for the Midi actor.
                _snd.PlaySound(sndToPlay, false, 1, 0, Random.Range(-settings.pitchChange, settings.pitchChange) + (MidiKeyChange.Instance && settings.actor == Actor.Midi ? MidiKeyChange.Instance.GetPitchChange() : 0));
                // Waits the clip length minus the cutoff fraction, so consecutive bleeps overlap.
                yield return new WaitForSeconds(_snd.GetLastPlayedClip().length - (_snd.GetLastPlayedClip().length * settings.cutoffPercent));
            }
            else
                yield return null;
        }
    }

    /// <summary>
    /// Plays the chunks in order, each with hideWithButton true; the returned coroutine finishes
    /// after the last chunk.
    /// </summary>
    public Coroutine DoDialogueCollection(DialogueChunkCollection collection)
    {
        return StartCoroutine(DoDialogueCollectionCor(collection));
    }

    private IEnumerator DoDialogueCollectionCor(DialogueChunkCollection collection)
    {
        foreach (var c in collection.Value)
        {
            // Waits on each chunk's coroutine; if DoDialogue refuses and returns null, that chunk
            // is passed over after one frame.
            yield return DoDialogue(c);
        }
    }

    /// <summary>
    /// Rebuilds the options menu: old buttons are destroyed and one button per option is created in
    /// collection order, labelled with the option name.
    /// </summary>
    private void DisplayOptions(DialogueOptionCollection options)
    {
        _currentOptions = options;

        foreach(Transform child in _optionsMenu.transform)
        {
            // Destroy takes effect at the end of the frame, so the old buttons still exist briefly
            // beside the new ones.
            Destroy(child.gameObject);
        }

        var buttons = new List<MenuButtonScript>();
        foreach (var option in options.Value)
        {
            var button = Instantiate(_optionPrefab, _optionsMenu.transform).GetComponent<MenuButtonScript>();
            button.SetText(option.name);
            buttons.Add(button);
        }

        _optionsMenu.SetSelectables(buttons.ToArray());
        _optionsMenu.ActivateMenu();
    }

    /// <summary>
    /// Expects an index into _currentOptions.Value; deactivates the menu and releases
    /// WriteTextCor's wait.
    /// </summary>
    internal void OptionSelected(int index)
    {
        _optionSelected = index;
        _optionsMenu.Deactivate();
    }

    public bool TrySetPortrait(string spriteName)
    {
        // With the saved hat flag set, outside the "MapScreen" scene and with saved
        // LastSelectedLevel 2, "lefti_happy" becomes "lefti_d_happy".
        if (spriteName.StartsWith("lefti") && FileBasedPrefs.GetString("lefti_has_hat", "false") == "true")
        {
            if (SceneManager.GetActiveScene().name != "MapScreen" && FileBasedPrefs.GetInt("LastSelectedLevel", 0) == 2)
                spriteName = spriteName.Replace("lefti_", "lefti_d_");
        }

        // Unity's implicit bool on the assigned sprite turns the lookup into the success flag; a
        // miss also clears the image's sprite.
        return _portraitRend.sprite = _portraitSprites.FirstOrDefault(x => x.name == spriteName);
    }

    private void ShowPortrait(bool show, bool transition = false)
    {
        _showPortrait = show;

        // Stops any running portrait animation so two never drive the paper ball and portrait at
        // once.
        if (_portraitCor != null)
        {
            StopCoroutine(_portraitCor);

            _portraitCor = null;
        }

        _portraitCor = StartCoroutine(ShowPortraitCor(show, transition));
    }

    /// <summary>
    /// Plays a paper effect in place of the portrait for three 0.1 s steps, then shows or hides the
    /// portrait.
    /// </summary>
    private IEnumerator ShowPortraitCor(bool show, bool transition)
    {
        _snd.PlaySound("paper");

        _portrait.SetActive(false);
        _paperBall.SetActive(true);

        if (transition)
        {
            // In a transition the ball stays full size and only spins.
            _paperBall.transform.localScale = Vector3.one;

            for (int i = 0; i < 3; i++)
            {
                _paperBall.transform.localEulerAngles = Vector3.forward * Random.Range(0, 360);

                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            // Scales 0 toward 1 to show or 1 toward 0 to hide, closing 40% of the gap per step;
            // showing gives 0.4, 0.64, 0.784 before the portrait appears.
            _paperBall.transform.localScale = show ? Vector3.zero : Vector3.one;

            for (int i = 0; i < 3; i++)
            {
                _paperBall.transform.localScale = Vector3.Lerp(_paperBall.transform.localScale, show ? Vector3.one : Vector3.zero, 0.4f);

                _paperBall.transform.localEulerAngles = Vector3.forward * Random.Range(0, 360);

                yield return new WaitForSeconds(0.1f);
            }
        }

        _paperBall.SetActive(false);
        _portrait.SetActive(show);
    }

    /// <summary>
    /// True for characters that ToUpper leaves unchanged and that are neither spaces nor pause
    /// characters, so digits and symbols count: 'A' and '7' yes, 'a' no.
    /// </summary>
    private bool IsUpper(char v)
    {
        return (!_pauseChars.Contains(v) && !_softPauseChars.Contains(v)
            && v.ToString() == v.ToString().ToUpper()) && !(v == ' ');
    }

    /// <summary>
    /// Time.deltaTime here returns the fixed step, so each call closes a fixed fraction of the gap,
    /// an exponential ease toward the targets.
    /// </summary>
    void FixedUpdate()
    {
        _box.sizeDelta = Vector2.Lerp(_box.sizeDelta, _targetBoxSize, _appearSpeed * Time.deltaTime);
        _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, _showCanvas ? 1 : 0, _appearSpeed * Time.deltaTime);
        _textGroup.alpha = Mathf.Lerp(_textGroup.alpha, _showText ? 1 : 0, _appearSpeed * Time.deltaTime);
        _portraitSway.TotalScale = Mathf.Lerp(_portraitSway.TotalScale, 0, 10 * Time.deltaTime);
    }

    void Update()
    {
        // The effect is shown only once the canvas is mostly faded in.
        _effect.gameObject.SetActive(_canvasGroup.alpha > 0.3f);

        _advanceTextCooldown -= Time.deltaTime;

        // A confirm press while letters print, outside advance waits and gameplay microgames,
        // switches to skip mode and ends the visible letters' animations.
        if (!_skipText && ConfirmButtonDown() && !MainCameraScript.Instance.ShowingMicroGameDuringGameplay && _canSkip)
        {
            _snd.PlaySound("skip");

            _skipText = true;

            _advanceTextCooldown = 0.1f;

            _letterPool.Where(x => x.gameObject.activeSelf).ForEach(x => x.CancelAnim());
        }
    }

    private bool ConfirmButtonDown()
    {
        // The global input block overrides both buttons.
        if (MainCameraScript.Instance.BlockUserInput) return false;

        return (_player.GetButtonDown("Confirm") || _player.GetButtonDown("Mouse Click"));
    }

    /// <summary>
    /// Runs after Update and the frame's coroutines, so a DoDialogue call earlier in the same frame
    /// can still cancel the close.
    /// </summary>
    private void LateUpdate()
    {
        if (_closeNextFrame)
            CloseDialogueBox();
    }

    /// <summary>
    /// Ends a dialogue started with hideWithButton false; the default argument clears _dialogueCor
    /// so new dialogue can start.
    /// </summary>
    public Coroutine HideDialogueBox(bool deleteCorRef = true)
    {
        return StartCoroutine(HideDialogueBoxCor(deleteCorRef));
    }

    private IEnumerator HideDialogueBoxCor(bool deleteCorRef)
    {
        // Text fades out first; the canvas closes 0.2 s later through LateUpdate.
        _showText = false;

        yield return new WaitForSeconds(0.2f);

        _closeNextFrame = true;
        // Fires when the close is requested, before the canvas has faded.
        _currentChunk.extraOptions.onDialogueEnded?.Invoke();

        if (deleteCorRef)
            _dialogueCor = null;
    }
}
