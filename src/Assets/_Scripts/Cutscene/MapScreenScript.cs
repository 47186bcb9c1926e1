/*
 * Chapter-select map screen. Start builds the unlocked list from the saved completed count and
 * sets Steam achievements for earlier chapters. Update reads the player's input each frame. A
 * horizontal press runs ButtonPressCor, which changes _currentIndex and sets slide and fade
 * targets, then after a short wait calls ResetPanoramaScroll to swap the panorama and titles.
 * FixedUpdate eases every visual toward those targets. Confirming an unlocked chapter runs
 * ChooseSceneCor, which can show first-time dialogue, loads the scene and saves the index; indices
 * past the unlocked list resolve to _lockedChapter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;


public class MapScreenScript : MonoBehaviour
{
    /// <summary>
    /// Full ordered chapter list; _unlockedChapters is a prefix copy of it, so both share the same
    /// index, and the arrow buttons grey out at this array's ends.
    /// </summary>
    [SerializeField] private Chapter[] _chapters;
    /// <summary>
    /// Placeholder chapter that GetChapter returns for any index beyond the unlocked list; its
    /// panorama and subName are shown then, while the titles still come from _chapters at that
    /// index.
    /// </summary>
    [SerializeField] private Chapter _lockedChapter;
    [SerializeField] private float _panoramaOffset;
    [SerializeField] private float _panoramaFadeSpeed;
    [SerializeField] private float _panoramaMoveSpeed;
    [SerializeField] private float _titleFadeSpeed;
    [Space]

    //UI
    [SerializeField] private SpriteRenderer _buttonLeft;
    [SerializeField] private SpriteRenderer _buttonRight;

    [SerializeField] private Squishy3D _buttonLeftSquish;
    [SerializeField] private Squishy3D _buttonRightSquish;

    [SerializeField] private Transform _panoramaPivot;
    [SerializeField] private SpriteRenderer _panoramaFade;
    [SerializeField] private CanvasGroup _textGroup;
    [SerializeField] private TextMeshProUGUI _destinationTitle;
    [SerializeField] private TextMeshProUGUI _destinationSubTitle;
    [SerializeField] private TextMeshProUGUI _episodeTitle;
    [SerializeField] private TextMeshProUGUI _dlcText;
    [SerializeField] private SoundManagerScript _snd;
    [SerializeField] private CameraTarget _zoomTarget;
    [Space]
    [SerializeField] private RectTransform _pinPivot;
    [SerializeField] private BouncerScript _pinBouncer;
    [SerializeField] private BouncerScript _pinShadowBouncer;
    [SerializeField] private RectTransform _mapPivot;
    [SerializeField] private RectTransform _compassRot;
    [SerializeField] private GameObject _lockedMarker;
    [SerializeField] private BouncerScript _carBounce;
    [SerializeField] private Squishy3D _carSquish;
    [SerializeField] private NoteParticleSpawner _particle;

    [Space]
    [SerializeField] private float _BGMVolume;

    private Vector3 _panoramaTargetPos;
    private Color _targetFadeColor;
    private float _targetTextGroupAlpha = 1f;
    /// <summary>
    /// Sign of the last move, which ResetPanoramaScroll uses to decide the side the new panorama
    /// slides in from.
    /// </summary>
    private int _lastDir = 0;
    private Vector3 _pinTargetPos;
    private Rewired.Player _player;
    private List<Chapter> _unlockedChapters = new List<Chapter>();

    private int _currentIndex;
    /// <summary>
    /// Handle of the running ButtonPressCor; it is cleared when that coroutine ends, so a non-null
    /// value means a move is still waiting to swap.
    /// </summary>
    private Coroutine _moveCor;
    /// <summary>
    /// Set only when the selected chapter is unlocked, so the map and pin stay on the last unlocked
    /// chapter while a locked one is shown.
    /// </summary>
    private RectTransform _mapTargetRect;
    /// <summary>
    /// Set once on confirm, after which Update ignores all input.
    /// </summary>
    private bool _sceneChosen;

    private enum Achievement
    {
        ACH_PROLOGUE_COMPLETE,
        ACH_CH1_COMPLETE,
        ACH_CH2_COMPLETE,
        ACH_CH3_COMPLETE
    }

    [System.Serializable]
    private class Chapter
    {
        public string chapterName;
        public string subName;
        public string episodeName;
        public GameObject panorama;
        public RectTransform pinPos;
        public RectTransform mapPos;
        public string sceneName;
        public string warpMessage;
        public string achievementID;
        public DialogueChunkCollection firstTimeSelectDialogue;
        /// <summary>
        /// Read only when the chapter is shown as locked, to decide whether the DLC text appears.
        /// </summary>
        public bool dlc = true;
    }

    private class MapScreenAchievement
    {
        public Achievement _achievementID;
        public bool _achieved;

        public MapScreenAchievement(Achievement achievementID)
        {
            this._achievementID = achievementID;
            this._achieved = false;
        }
    }

    [ButtonMethod]
    public void ResetSaves()
    {
        // Clears the first-time-dialogue flag of each unlocked chapter. LastSelectedLevel is reset
        // inside the loop, so with an empty list nothing at all is written.
        foreach(Chapter chap in _unlockedChapters) {
            FileBasedPrefs.SetString("HasSelectedChapter_"+chap.chapterName, "false");
            FileBasedPrefs.SetInt("LastSelectedLevel", 0);
        }
    }

    [ButtonMethod]
    public void UnlockAllChapters()
    {
        Debug.Log("All Chapters Unlocked");
        // Saves the count of chapters that have a panorama, minus two, which undoes the +2 in
        // SetCompletedChapters; for example, 4 such chapters saves 2, which then unlocks 4.
        FileBasedPrefs.SetInt("CompletedChapters", _chapters.Where(x => x.panorama).Count() - 2);
    }

    void Start()
    {
        FileBasedPrefs.SetString("can_replay_microgame", "true");
        _player = Rewired.ReInput.players.GetPlayer(0);
        _lastDir = 1;
        // Not clamped here; an index past the unlocked count is shown as the locked chapter
        // through GetChapter.
        _currentIndex = FileBasedPrefs.GetInt("LastSelectedLevel", 0);

        // Must run before ResetPanoramaScroll, because GetChapter reads the list this fills.
        SetCompletedChapters();
        ResetPanoramaScroll();
        MainCameraScript.Instance.ResetKillScreen();
    }

    private void SetCompletedChapters()
    {
        // The first two chapters are always unlocked: a saved 0 gives 2.
        int completedChapters = FileBasedPrefs.GetInt("CompletedChapters", 0) + 2;

        // At most four chapters enter the list, and _chapters must hold at least that many; a
        // saved 5 gives 7, which is clamped to 4.
        int count = Mathf.Clamp(completedChapters, 0, 4);
        for (int i = 0; i < count; i++)
        {
            _unlockedChapters.Add(_chapters[i]);
        }

        // Each pass i checks chapter i-1 and only sets and stores an achievement that is still
        // unset; for example, a saved 1 gives 3, so i runs 1 and 2 and covers chapters 0 and 1.
        for (int i = 1; i < completedChapters; i++)
        {
            SteamUserStats.GetAchievement(_unlockedChapters[i - 1].achievementID, out bool pchAchievement);
            if (pchAchievement == false)
            {
                SteamUserStats.SetAchievement(_unlockedChapters[i - 1].achievementID);
                SteamUserStats.StoreStats();
            }
        }

    }

    void Update()
    {
        // Input is ignored after a scene is chosen or while the camera blocks user input.
        if(!_sceneChosen && !MainCameraScript.Instance.BlockUserInput)
        {
            if(_player.GetButtonDown("ConfirmNoMouse"))
            {
                // Confirming on the locked placeholder only plays the locked sound and shakes the
                // screen.
                if(GetChapter() != _lockedChapter)
                {
                    _sceneChosen = true;
                    _carBounce.Bounce();
                    _carSquish.Squish();
                    _snd.PlaySound("jump");
                    StartCoroutine(ChooseSceneCor());
                    // Returning skips the rest of this frame's input, so a horizontal press in the
                    // same frame can't change the index that ChooseSceneCor reads.
                    return;
                }
                else
                {
                    _snd.PlaySound("direction locked");
                    MainCameraScript.Instance.ScreenShake.Shake(0.1f, 10f);
                }
            }
            // A vertical press only honks the car and counts toward the honk stat.
            if(_player.GetButtonDown("Move Vertical"))
            {
                _carBounce.Bounce();
                _carSquish.Squish();
                _snd.PlaySound("honk", false, 1f, 0f, Random.Range(-0.04f, 0.04f));
                _particle.SpawnNote();
                UpdateHonkAchievement();
                
            }
            float move = _player.GetAxisRaw("Move Horizontal");
            // Acts only on the frame the axis leaves zero, so a held stick moves once.
            if(move != 0 && _player.GetAxisRawPrev("Move Horizontal") == 0)
            {
                // A new press cancels the pending move and runs its swap at once, so the earlier
                // selection's panorama and titles are still applied before the next move starts.
                if(_moveCor != null)
                {
                    StopCoroutine(_moveCor);
                    ResetPanoramaScroll();
                }
                _moveCor = StartCoroutine(ButtonPressCor((int)Mathf.Sign(move)));
            }
        }
    }

    private string _honkStat = "S_HONK";
    private string _honkAchievement = "ACH_HONK";
    private int _curHonks;
    /// <summary>
    /// Reads the current Steam stat, adds one and writes it back. The achievement is requested when
    /// the new value reaches 100; for example, a stored 99 gives 100 and triggers it.
    /// </summary>
    private void UpdateHonkAchievement()
    {
        if (SteamManager.Initialized)
        {
            SteamUserStats.GetStat(_honkStat, out _curHonks);
            Debug.Log(_curHonks);
            if (_curHonks + 1 >= 100)
            {
                MainCameraScript.Instance.SetAchievement(_honkAchievement);
            }
            SteamUserStats.SetStat(_honkStat, _curHonks + 1);
        }
    }

    private IEnumerator ChooseSceneCor()
    {
        // Show first-time-selected text if we haven't seen it
        if (_unlockedChapters[_currentIndex].firstTimeSelectDialogue.Value.Length > 0 &&
            FileBasedPrefs.GetString("HasSelectedChapter_"+_unlockedChapters[_currentIndex].chapterName, "false") == "false")
        {
            yield return DialogueScript.Instance.DoDialogueCollection(_unlockedChapters[_currentIndex].firstTimeSelectDialogue);
            FileBasedPrefs.SetString("HasSelectedChapter_"+_unlockedChapters[_currentIndex].chapterName, "true");
        }
        
        _snd.PlaySound("select");
        MainCameraScript.Instance.MoveToTarget(_zoomTarget, 4, 4);
        BGMCrossFadeScript.Instance.FadeTo(null);
        yield return new WaitForSeconds(.5f);
        // The index is saved after the load is requested, so the next Start reopens the map on
        // this chapter.
        MainCameraScript.Instance.LoadLevelWithDefaultExitTransition(_unlockedChapters[_currentIndex].sceneName, null, 0, null, 2);
        MainCameraScript.Instance.SetWarpMessage(_unlockedChapters[_currentIndex].warpMessage);
        FileBasedPrefs.SetInt("LastSelectedLevel", _currentIndex);
    }

    void FixedUpdate()
    {
        // Each step closes a fraction speed*deltaTime of the remaining gap; for example, a speed
        // of 5 with a 0.02 step closes 10% per step, so values approach the targets without
        // reaching them exactly.
        _panoramaFade.color = Color.Lerp(_panoramaFade.color, _targetFadeColor, _panoramaFadeSpeed * Time.deltaTime);
        _panoramaPivot.localPosition = Vector3.Lerp(_panoramaPivot.localPosition, _panoramaTargetPos, _panoramaMoveSpeed * Time.deltaTime);

        // Ends are judged against _chapters, not the unlocked list, so moving right onto locked
        // chapters stays possible; at index 0 the left button greys and shrinks to 0.5.
        _buttonLeft.color = Color.Lerp(_buttonLeft.color, _currentIndex == 0 ? Color.grey : Color.white, 8*Time.deltaTime);
        _buttonRight.color = Color.Lerp(_buttonRight.color, _currentIndex >= _chapters.Length - 1 ? Color.grey : Color.white, 8*Time.deltaTime);

        _buttonLeft.transform.parent.localScale = Vector3.Lerp(_buttonLeft.transform.parent.localScale, _currentIndex == 0 ? Vector3.one*.5f : Vector3.one*.8f, 10*Time.deltaTime);
        _buttonRight.transform.parent.localScale = Vector3.Lerp(_buttonRight.transform.parent.localScale, _currentIndex >= _chapters.Length - 1 ? Vector3.one*.5f : Vector3.one*.8f, 10*Time.deltaTime);

        _textGroup.alpha = Mathf.Lerp(_textGroup.alpha, _targetTextGroupAlpha, _titleFadeSpeed * Time.deltaTime);

        _pinPivot.anchoredPosition = Vector3.Lerp(_pinPivot.anchoredPosition, _pinTargetPos, 10*Time.deltaTime);
        // Clears any tilt on the pin by easing its rotation back to identity.
        _pinPivot.rotation = Quaternion.Lerp(_pinPivot.rotation, Quaternion.identity, 10*Time.deltaTime);

        _mapPivot.anchoredPosition = Vector3.Lerp(_mapPivot.anchoredPosition, _mapTargetRect.anchoredPosition, 5*Time.deltaTime);
        _mapPivot.localRotation = Quaternion.Lerp(_mapPivot.localRotation, _mapTargetRect.localRotation, 5*Time.deltaTime);
        // Eases from the map's current rotation rather than the compass's own, so the compass runs
        // slightly ahead of the map toward the target.
        _compassRot.localRotation = Quaternion.Lerp(_mapPivot.localRotation, _mapTargetRect.localRotation, 5*Time.deltaTime);
        
    }

    private IEnumerator ButtonPressCor(int dir)
    {
        int prevIndex = _currentIndex;
        _currentIndex += dir;
        // The index is clamped to _chapters; pressing left at 0 leaves it at 0, which takes the
        // locked-sound branch below.
        _currentIndex = Mathf.Clamp(_currentIndex, 0, _chapters.Length-1);
        // The button flash and squish happen even when the index doesn't change.
        if(dir > 0)
        {
            _buttonRight.color = Color.blue;
            _buttonRightSquish.Squish();
            _buttonRight.transform.parent.localScale = Vector3.one;
        }
        else
        {
            _buttonLeft.color = Color.blue;
            _buttonLeftSquish.Squish();
            _buttonLeft.transform.parent.localScale = Vector3.one;
        }

        if(_currentIndex != prevIndex)
        {
            // The outgoing panorama slides opposite to dir by the offset while the screen fades to
            // black and the text hides. After 0.15 s, ResetPanoramaScroll swaps the content and
            // fades back in.
            _panoramaTargetPos = (Vector3.right * -dir) * _panoramaOffset;
            _targetFadeColor = Color.black;
            _targetTextGroupAlpha = 0;
            _lastDir = dir;
            _lockedMarker.SetActive(GetChapter() == _lockedChapter);

            // A locked chapter keeps the previous pin and map targets.
            if(GetChapter() != _lockedChapter)
            {
                _pinTargetPos = GetChapter().pinPos.anchoredPosition;
                _mapTargetRect = GetChapter().mapPos;
            }
            
            _pinBouncer.Bounce();
            _pinShadowBouncer.Bounce();
            _snd.PlaySound("direction");
            yield return new WaitForSeconds(.15f);
            ResetPanoramaScroll();
        }
        else
        {
            _snd.PlaySound("direction locked");
            MainCameraScript.Instance.ScreenShake.Shake(0.1f, 10f);
        }

        // Cleared so that Update won't try to stop a coroutine that has already finished.
        _moveCor = null;
    }

    private Chapter GetChapter()
    {
        // For example, with 2 unlocked chapters, indices 2 and 3 return the locked placeholder.
        if(_currentIndex > _unlockedChapters.Count-1)
        {
            return _lockedChapter;
        }
        else
        {
            return _unlockedChapters[_currentIndex];
        }
    }

    private void ResetPanoramaScroll()
    {
        _lockedMarker.SetActive(GetChapter() == _lockedChapter);
        
        if(GetChapter() != _lockedChapter)
        {
            _pinTargetPos = GetChapter().pinPos.anchoredPosition;
            _mapTargetRect = GetChapter().mapPos;
            _destinationTitle.text = GetChapter().chapterName;
            _episodeTitle.text = GetChapter().episodeName;
        }
        else
        {
            // Titles come from the real chapter at this index so the player sees which chapter is
            // locked; the subtitle below comes from the placeholder.
            _destinationTitle.text = _chapters[_currentIndex].chapterName;
            _episodeTitle.text = _chapters[_currentIndex].episodeName;
        }

        // The DLC text appears only when the chapter is shown as locked and that chapter is
        // flagged dlc.
        _dlcText.enabled = (GetChapter() == _lockedChapter && _chapters[_currentIndex].dlc == true);

        _destinationSubTitle.text = GetChapter().subName;
        _panoramaTargetPos = Vector3.zero;
        // Snaps the pivot to the offset on the _lastDir side; with the target at zero, FixedUpdate
        // slides it in. For example, with dir 1 the old panorama left toward -offset and the new
        // one enters from +offset.
        _panoramaPivot.localPosition = (Vector2.right * _lastDir) * _panoramaOffset;
        _targetFadeColor = Color.clear;
       
        _targetTextGroupAlpha = 1;
      
        // Hides all panoramas, including the placeholder's, then shows only the current chapter's.
        _unlockedChapters.ForEach(x => x.panorama.gameObject.SetActive(false));
        _lockedChapter.panorama.gameObject.SetActive(false);
        GetChapter().panorama.gameObject.SetActive(true);
    }   
}
