/*
 * Drives the tape library menu. One tape is spawned per included microgame, and hovering a tape
 * either fills in its stats or shows a locked panel. Tapes can be tried, added to or removed from
 * a remix, and played together as a remix pack. Menu methods set fade targets that FixedUpdate
 * eases each step, and FixedUpdate also scrolls the tape row to keep the hovered tape within
 * limits. The VCR label is run by one coroutine at a time. _currentTape is set by OnHoverOnTape,
 * and the try, remix and select-all actions rely on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MyBox;
using TMPro;

public class TapeCollectionScript : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake.
    /// </summary>
    public static TapeCollectionScript Instance;

    [SerializeField] private MicroGame[] _includedMicrogames;

    [SerializeField] private MenuControllerScript _menu;
    [SerializeField] private CanvasGroup _canvas;

    [SerializeField] private TransformLerper _vcrPivot;
    [SerializeField] private TransformLerper _libraryPivot;

    [SerializeField] private GameObject _tapePrefab;
    [SerializeField] private MenuControllerScript _tapeMenu;
    [SerializeField] private Transform _tapeContainer;
    [SerializeField] private float _distanceBetweenTapes;
    /// <summary>
    /// Lower and upper bounds for the hovered tape's z, measured in _relativePivot's local space,
    /// outside which scrolling pushes the row.
    /// </summary>
    [SerializeField] private Vector2 _xRangeLimits;
    [SerializeField] private float _acc;
    [SerializeField] private float _scrollDampen;
    [SerializeField] private Transform _relativePivot;

    [SerializeField] private MenuSelectable[] _unlockedOptions;
    [SerializeField] private MenuSelectable[] _lockedOptions;

    [SerializeField] private CanvasGroup _infoGroup;
    [SerializeField] private CanvasGroup _statsGroup;
    [SerializeField] private CanvasGroup _lockedGroup;

    [SerializeField] private Animation _vcrAnim;
    [SerializeField] private SoundManagerScript _snd;

    [SerializeField] private AudioClip _basementBGM;
    [SerializeField] private AudioClip _collectionBGM;
    
    [Space] //Game info

    [SerializeField] private Image _thumbnail;
    [SerializeField] private TextMeshProUGUI _gameTitle;
    [SerializeField] private TextMeshProUGUI _inputMethod;
    [SerializeField] private TextMeshProUGUI _playCount;
    [SerializeField] private TextMeshProUGUI _wonCount;
    [SerializeField] private TextMeshProUGUI _deathCount;
    [SerializeField] private TextMeshProUGUI[] _chapterTitle;
    [SerializeField] private TextMeshProUGUI _fakeTapeText;
    [SerializeField] private TextMeshProUGUI _vcrText;
    
    [Space] //Other

    [SerializeField] private MenuButtonScript _statsButton;
    [SerializeField] private TransformLerper _statsPivot;
    [SerializeField] private MenuButtonScript _remixButton;

    [SerializeField] private MenuButtonScript _remixOptionsButton;
    [SerializeField] private MenuControllerScript _remixMenu;
    [SerializeField] private UICursorScript _cursor;
    [SerializeField] private MenuButtonScript _playTapesButton;
    [SerializeField] private MenuButtonScript _selectAllButton;


    /// <summary>
    /// Either 0 or 1; FixedUpdate fades the main canvas alpha toward it.
    /// </summary>
    int _canvasTarget;

    LibraryTape _currentTape;

    float _scrollVel;

    List<LibraryTape> _tapes = new List<LibraryTape>();

    float _statsGroupTarget;
    float _infoGroupTarget;

    /// <summary>
    /// Whether the previously hovered tape was locked, used to detect when the option set switches.
    /// </summary>
    bool _lastLocked;
    float _lockedGroupTarget;

    /// <summary>
    /// Inspector button that gives every included microgame one recorded win if it has none, which
    /// is the condition the menu treats as unlocked.
    /// </summary>
    [ButtonMethod(ButtonMethodDrawOrder.AfterInspector)]
    public void UnlockAll()
    {
        _includedMicrogames.ForEach(x => 
        {
            if(x.GetStateCount(MicrogameController.GameState.Won) <= 0)
                x.SetStateCount(MicrogameController.GameState.Won, 1);
        });

        Debug.Log("All Microgames Unlocked");
    }

    private void Awake()
    {
        Instance = this;
        MakeTapes();
        DoVCRText("INSERT TAPE TO REMIX",false,true);
    }

    /// <summary>
    /// Handle to the running VCR text coroutine, kept so a new message can stop the old one, whose
    /// dot loop never ends by itself.
    /// </summary>
    Coroutine _vcrCor;

    void DoVCRText(string text, bool doFlicker, bool doDots)
    {
        if(_vcrCor != null)
            StopCoroutine(_vcrCor);

        _vcrCor = StartCoroutine(VCRCor(text, doFlicker, doDots));
    }

    IEnumerator VCRCor(string text, bool doFlicker, bool doDots)
    {
        _vcrText.text = text;
        if(doFlicker)
        {
            // Four toggles 0.1 s apart blink the label, and it is then forced on in case it
            // started hidden.
            for(int i = 0; i < 4; i++)
            {
                _vcrText.enabled = !_vcrText.enabled;
                yield return new WaitForSeconds(0.1f);
            }
            _vcrText.enabled = true;
        }

        int dots = 0;

        // With dots enabled this loop never exits. It shows zero, one and two dots in turn every
        // 0.5 s (dots 0, 1, 2, 3 give 0, 1, 2, 0) until DoVCRText stops it.
        while(doDots)
        {
            _vcrText.text = text;
            for(int i = 0; i < dots % 3; i++)
                _vcrText.text += ".";
            dots++;
            yield return new WaitForSeconds(0.5f);
        }

        yield break;
    }

    void MakeTapes()
    {
        for (int i = 0; i < _includedMicrogames.Length; i++)
        {
            MicroGame mg = _includedMicrogames[i];
            LibraryTape tape = Instantiate(_tapePrefab, _tapeContainer.transform.position, _tapeContainer.rotation, _tapeContainer).GetComponent<LibraryTape>();
            // Each tape is spawned at the container and then offset along local forward, so tape i
            // sits at i × _distanceBetweenTapes; a spacing of 0.3 puts the fourth tape at 0.9.
            tape.transform.localPosition += i * _distanceBetweenTapes * Vector3.forward;
            tape.Init(mg);
            _tapes.Add(tape);
        }

        // The tape menu navigates the tapes in spawn order.
        _tapeMenu.SetSelectables(_tapes.Select(x => x.GetComponent<MenuSelectable>()).ToArray());
    }

    internal void OnHoverOnTape(LibraryTape libraryTape)
    {
        _currentTape = libraryTape;
        // A tape counts as unlocked once it has at least one recorded win.
        bool isWon = _currentTape.Microgame.GetStateCount(MicrogameController.GameState.Won) > 0;

        ResetInfoPanel();

        MenuSelectable selected = _menu.GetCurrentSelected();
        bool moveInstant = false;

        _menu.Deactivate();
        _remixMenu.Deactivate();

        // True when the locked state differs from the previous tape's. In that case the locked
        // panel and menu are hidden instantly, and the old selection is dropped because it belongs
        // to the other option set.
        if((isWon && _lastLocked) || (!isWon && !_lastLocked))
        {
            _lockedGroupTarget = 0f;
            _lockedGroup.alpha = 0f;
            _menu.HideInstant();
            moveInstant = true;
        }
        

        // The final argument rises from -0.1 on the first tape toward 0.1 on the last by list
        // position, plus up to ±0.03 of random jitter. With 10 tapes, index 5 gets 0 before
        // jitter.
        _snd.PlaySound("scroll", false, 1f, 0f, Mathf.Lerp(-0.1f, 0.1f, (float)_tapes.IndexOf(_currentTape) / (float)_tapes.Count) + UnityEngine.Random.Range(-0.03f, 0.03f));

        if(isWon)
        {
            _remixButton.SetText(_currentTape.InRemix ? "remove" : "add to remix");
            
            _lockedOptions.ForEach(x => x.gameObject.SetActive(false));
            _unlockedOptions.ForEach(x => x.gameObject.SetActive(true));
            _menu.SetSelectables(_unlockedOptions);
            _infoGroupTarget = 1f;
            _lastLocked = false;
            SetTapeStats(_currentTape.Microgame);
        }
        else
        {
            _lockedGroupTarget = 1f;
            _unlockedOptions.ForEach(x => x.gameObject.SetActive(false));
            _lockedOptions.ForEach(x => x.gameObject.SetActive(true));
            _menu.SetSelectables(_lockedOptions);
            _lastLocked = true;
        }

        // The previous selection is kept only when the option set did not change.
        _menu.ActivateMenu(moveInstant ? null : selected);
    }

    void SetTapeStats(MicroGame microgame)
    {
        _gameTitle.text = microgame.name.ToUpper();
        _thumbnail.sprite = microgame.Thumbnail;

        _chapterTitle.ForEach(x => x.text = microgame.GetChapterText());
        _inputMethod.text = microgame.GetInputText();

        _playCount.text = microgame.GetPlayCount().ToString();
        _wonCount.text = microgame.GetStateCount(MicrogameController.GameState.Won).ToString();
        _deathCount.text = microgame.GetStateCount(MicrogameController.GameState.Lost).ToString();
    }

    public void OpenMenu()
    {
        PlayerScript.CanMove = false;
        BGMCrossFadeScript.Instance.FadeTo(_collectionBGM);
        StartCoroutine(IntroAnimCor());
    }

    public void CloseMenu()
    {
        
        BGMCrossFadeScript.Instance.FadeTo(_basementBGM);
        PlayerScript.CanMove = true;
        _vcrPivot.MoveToNode("default", 0.01f);
        _libraryPivot.MoveToNode("start", 0.01f);
        _canvasTarget = 0;
        
        _menu.Deactivate();
        _remixMenu.Deactivate();
        _tapeMenu.Deactivate();
    }

    IEnumerator IntroAnimCor()
    {
        yield return new WaitForSeconds(0.4f);
        _canvasTarget = 1;
        _vcrPivot.SetToNode("default");
        _vcrPivot.MoveToNode("up", 0.01f);
        _libraryPivot.SetToNode("start");
        _libraryPivot.MoveToNode("default", 0.01f);

        yield return new WaitForSeconds(0.3f);
        
        _tapeMenu.ActivateMenu();
        _menu.ActivateMenu();
    }

    private void FixedUpdate()
    {
        // A factor of 10 × deltaTime closes about 20% of each gap per 0.02 s step.
        _canvas.alpha = Mathf.Lerp(_canvas.alpha, (float)_canvasTarget, 10f * Time.deltaTime);
        _statsGroup.alpha = Mathf.Lerp(_statsGroup.alpha, _statsGroupTarget, 10f * Time.deltaTime);
        _infoGroup.alpha = Mathf.Lerp(_infoGroup.alpha, _infoGroupTarget, 10f * Time.deltaTime);
        _lockedGroup.alpha = Mathf.Lerp(_lockedGroup.alpha, _lockedGroupTarget, 10f * Time.deltaTime);

        if(_currentTape)
        {
            Vector3 rel = GetRelativePos(_currentTape.transform.position);

            // Container velocity is pushed up while the tape's relative z is below the lower limit
            // and down while it is above the upper limit. Between the limits only the damping
            // below acts.
            if(rel.z < _xRangeLimits.x)
            {
                _scrollVel += _acc * Time.deltaTime;
            }

            if(rel.z > _xRangeLimits.y)
            {
                _scrollVel -= _acc * Time.deltaTime;
            }

            _scrollVel = Mathf.Lerp(_scrollVel, 0f, _scrollDampen * Time.deltaTime);

            Vector3 localPos = _tapeContainer.transform.localPosition;

            localPos.z += _scrollVel * Time.deltaTime;

            // Clamps the container between 0 and the negated local z of the last tape plus 2.16,
            // so the row cannot scroll past either end. Last throws if no tapes exist.
            localPos.z = Mathf.Clamp(localPos.z, -_tapes.Last().transform.localPosition.z + 2.16f, 0f);

            _tapeContainer.transform.localPosition = localPos;
        }
        else
        {
            _scrollVel = 0f;
        }
    }

    public Vector3 GetRelativePos(Vector3 pos)
    {
        return _relativePivot.InverseTransformPoint(pos);
    }

    public void ToggleInfoPanel()
    {
        // The two targets swap. After hovering a won tape, info is 1 and stats is 0, so one toggle
        // shows the stats and hides the info.
        _statsGroupTarget = _statsGroupTarget == 1f ? 0 : 1;
        _infoGroupTarget = _infoGroupTarget == 1f ? 0 : 1;

        _statsButton.SetText(_statsGroupTarget == 1f ? "hide stats" : "show stats");
        _statsPivot.MoveToNode(_statsGroupTarget == 1f ? "stats" : "default", 0.01f);
    }

    public void ResetInfoPanel()
    {
        _statsGroupTarget = 0f;
        _statsGroup.alpha = 0f;
        _infoGroupTarget = 0f;
        _infoGroup.alpha = 0f;
        _statsPivot.SetToNode("default");
        _statsButton.SetText("show stats");
    }

    public void TryTape()
    {
        StartCoroutine(TryTapeCor());
    }

    IEnumerator TryTapeCor()
    {
        // Both menus are locked while the microgame preview plays. Afterwards hover is re-sent to
        // the selected tape so the panels refresh.
        _menu.CanControl = _tapeMenu.CanControl = false;
        yield return MainCameraScript.Instance.ShowMicroGameDuringGameplay(_currentTape.Microgame, 0f, false, true, 0.2f, 0.12f, null);
        _menu.CanControl = _tapeMenu.CanControl = true;
        _tapeMenu.GetCurrentSelected().OnHover();
    }

    public void ToggleAddToRemix()
    {
        _currentTape.ToggleRemix();
        _remixButton.SetText(_currentTape.InRemix ? "remove" : "add to remix");

        if(_currentTape.InRemix)
        {
            _vcrAnim.Rewind();
            _vcrAnim.Play("libraryinserttape");
            _snd.PlaySound("insert", false, 1f, 0f, UnityEngine.Random.Range(-0.03f, 0.03f));
            _fakeTapeText.text = _currentTape.Microgame.name;
        }
        else
        {
            _vcrAnim.Rewind();
            _vcrAnim.Play("librarytakeouttape");
        }

        int tapeCount = _tapes.Where(x => x.InRemix).Count();
        
        UpdateVCRText(tapeCount);

        _playTapesButton.SetIsSelectable(tapeCount > 0);
        
        // The button offers clearing once every unlocked tape is in the remix, matching the test
        // in ToggleSelectAll.
        if(tapeCount == _tapes.Count(x => !x.IsLocked))
            _selectAllButton.SetText("clear remix");
        else
            _selectAllButton.SetText("select all");
    }

    void UpdateVCRText(int tapeCount)
    {
        if(tapeCount > 0)
        {
            string txt = tapeCount.ToString();

            // Left-pads the count to three digits, so 7 becomes 007 and 42 becomes 042; counts of
            // 1000 or more are left as they are.
            txt = txt.Insert(0, new string('0', Mathf.Clamp(3 - txt.Length, 0, 3)));

            DoVCRText("TAPES IN REMIX:"+txt, true, false);
        }
        else
            DoVCRText("INSERT TAPE TO REMIX",true, true);
    }

    void SetVCRTextToTapeNumber(int tapeCount)
    {
        
    }

    /// <summary>
    /// Moves input focus and the cursor between the options menu and the remix submenu. On close,
    /// the selection returns to the remix options button.
    /// </summary>
    public void ToggleRemixMenu()
    {
        if(!_remixMenu.IsActivated())
        {
            _menu.CanControl = false;
            _remixMenu.ActivateMenu();
            _cursor.SetMenu(_remixMenu);
        }
        else
        {
            _remixMenu.Deactivate();
            _menu.ActivateMenu(_remixOptionsButton);
            _cursor.SetMenu(_menu);
        }
    }

    public void ToggleSelectAll()
    {
        // If every unlocked tape is already in the remix (also true when there are none), all
        // tapes are cleared. Otherwise SetAddedInRemix(true) is called on every tape, including
        // locked ones.
        if(_tapes.Where(x => !x.IsLocked).All(x => x.InRemix))
        {
            _tapes.ForEach(x => x.SetAddedInRemix(false));
            _selectAllButton.SetText("select all");
            _playTapesButton.SetIsSelectable(false);
        }
        else
        {
            _tapes.ForEach(x => x.SetAddedInRemix(true));
            _selectAllButton.SetText("clear remix");
            _playTapesButton.SetIsSelectable(true);
        }

        _remixButton.SetText(_currentTape.InRemix ? "remove" : "add to remix");

        UpdateVCRText(_tapes.Where(x => x.InRemix).Count());
    }

    public void PlayTapes()
    {
        // Rewrites the shared remix collection in place, splitting the chosen tapes into normal
        // and boss lists, before loading the remix scene.
        var gamePack = MainCameraScript.Instance.GameInfo.GetMicrogameCollection("remix");

        gamePack.microGames.Clear();
        gamePack.bossMicroGames.Clear();

        gamePack.microGames.AddRange(_tapes.Where(x => x.InRemix && !x.Microgame.IsBoss).Select(x => x.Microgame));
        gamePack.bossMicroGames.AddRange(_tapes.Where(x => x.InRemix && x.Microgame.IsBoss).Select(x => x.Microgame));

        MainCameraScript.Instance.SimpleLoadLevelWithDefaultExitTransition("RemixMicrogames");
    }
}
