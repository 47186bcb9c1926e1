/*
 * Scrolls a credits roll built from a text asset, then shows a closing message and lets the player
 * skip to another scene. Start parses the asset into title and name entries. StartCredits runs two
 * coroutines side by side: one spawns pooled Credits_Entry objects one below another as each
 * earlier one rises, and the other lets the projector music finish before starting the credits
 * music. The _playingCreditsMusic flag set by the music coroutine gates SkipTextCor, and Update
 * accepts the skip button only once that coroutine has made the skip text visible.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;

public class Credits : MonoBehaviour
{
    [SerializeField]
    private GameObject _creditEntryPrefab;

    [SerializeField]
    private Transform _creditSpawn;

    [SerializeField]
    private TextAsset _creditsFile;

    [SerializeField]
    private Transform _topFade;

    [SerializeField]
    private Transform _topFadeTarget;

    [SerializeField]
    private GameObject _skipText;

    [SerializeField]
    private GameObject _thanksForPlaying;

    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private TransformLerper _creditsLerp;

    [SerializeField]
    private TransformLerper _screenLerp;

    /// <summary>
    /// Set in Awake. Every Credits_Entry reads CreditsSpeed through it, so entries follow the most
    /// recently woken Credits.
    /// </summary>
    public static Credits Instance;
    /// <summary>
    /// Scroll distance per 1/60 s, applied by each Credits_Entry in its FixedUpdate.
    /// </summary>
    public float CreditsSpeed;
    [SerializeField] private bool _fullCreditsScene;
    [SerializeField] private bool _creditsOnStart;
    [SerializeField] private Transform _extraCredits;
    [SerializeField] private Transform _extraCreditsEnd;
    [SerializeField] private float _extraCreditsSpeed;

    private CreditEntry[] _credits;
    private bool _moveTopFade;
    private Player _player;
    private bool _creditsOver;
    private bool _playingCreditsMusic;

    [System.Serializable]
    public class CreditEntry
    {
        public string title;
        public string[] names;
    }

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
        Instance = this;
    }

    private void Start()
    {
        _credits = ReadCredits();
        if (_creditsOnStart)
        {
            ShowSkipText();
            StartCredits();
        }
    }

    public void StartCredits()
    {
        StartCoroutine(CreditsCor());
        StartCoroutine(TransitionToCreditsMusicCor());
    }

    private IEnumerator TransitionToCreditsMusicCor()
    {
        AudioSource projMusic = _snd.GetSourceWithName("projector music")[0];
        // With looping off, the projector track ends after its current pass, which is what the
        // WaitUntil below waits for.
        projMusic.loop = false;
        yield return new WaitUntil(() => !projMusic.isPlaying);
        _snd.PlaySound("credits music");
        // Releases SkipTextCor, which waits on this flag.
        _playingCreditsMusic = true;
        AudioSource creditsMusic = _snd.GetSourceWithName("credits music")[0];
        yield return new WaitUntil(() => !creditsMusic.isPlaying);
    }

    /// <summary>
    /// Pool of spawned entries. An entry deactivates itself once it has scrolled off, and
    /// CreditsCor reuses inactive ones before instantiating more.
    /// </summary>
    List<Credits_Entry> _creditEntries = new List<Credits_Entry>();
    /// <summary>
    /// Each block is a title line followed by name lines up to a line containing '§'. The outer
    /// loop's increment skips that '§' line, and semicolons in a name line become ", ". For
    /// example, the lines "Art", "A;B", "§", "Music", "C" give {Art: ["A, B"]} and {Music: ["C"]}.
    /// </summary>
    private CreditEntry[] ReadCredits()
    {
        List<CreditEntry> entries = new List<CreditEntry>();
        string[] lines = _creditsFile.text.Split('\n');
        for(int i = 0; i < lines.Length; i++)
        {
            CreditEntry entry = new CreditEntry();
            entry.title = lines[i];
            ++i;
            List<string> names = new List<string>();
            for(; i < lines.Length && !lines[i].Contains('§'); i++)
            {
                names.Add(lines[i].Replace(";", ", "));
            }
            entry.names = names.ToArray();
            entries.Add(entry);
        }

        return entries.ToArray();
    }

    private IEnumerator CreditsCor()
    {
        Credits_Entry lastSpawned = null;
        foreach(CreditEntry credit in _credits)
        {
            Credits_Entry entry = _creditEntries.FirstOrDefault(x => !x.gameObject.activeSelf);
            if(!entry)
            {
                entry = Instantiate(_creditEntryPrefab, _creditSpawn).GetComponent<Credits_Entry>();
                _creditEntries.Add(entry);
            }
            entry.gameObject.SetActive(true);
            entry.SetEntry(credit.title, credit.names);
            entry.transform.position = _creditSpawn.position;

            // Holds back the next entry until this one's last name, minus padding, has risen past
            // this object's height, so entries stack without overlapping.
            yield return new WaitUntil(() => entry.GetNextSpawnPos().y > transform.position.y);
            lastSpawned = entry;
        }

        // After the last entry, waits until its bottom edge passes world y 1 before finishing or
        // starting the extra credits.
        yield return new WaitUntil(() => lastSpawned.GetNextSpawnPos().y > 1);

        if (_extraCredits)
        {
            yield return new WaitForSeconds(1.5f);
            _extraCredits.gameObject.SetActive(true);
            // Update scrolls the extra credits upward, and the roll ends once their end marker
            // passes world y 3.
            yield return new WaitUntil(() => _extraCreditsEnd.position.y > 3);
        }
        _creditsOver = true;
        _thanksForPlaying.SetActive(true);
    }

    public void ShowSkipText()
    {
        StartCoroutine(SkipTextCor());
    }

    private IEnumerator SkipTextCor()
    {
        yield return new WaitUntil(() => _playingCreditsMusic);
        yield return new WaitForSeconds(2);
        _screenLerp?.MoveToNode("pos");
        // Yields whatever MoveToNode returns, so the skip text waits on the credits move; the
        // screen move above is not waited on.
        yield return _creditsLerp?.MoveToNode("center");
        yield return new WaitForSeconds(2);
        _skipText.gameObject.SetActive(true);
    }

    private void Update()
    {
        // Skipping works only after SkipTextCor has shown the prompt. Hiding the prompt here keeps
        // a second press from loading the scene twice.
        if(_skipText.activeSelf)
        {
            if (_player.GetButtonDown("Start") || _player.GetButtonDown("KeyboardStart"))
            {
                if(!MainCameraScript.Instance.BlockUserInput)
                {
                    _skipText.SetActive(false);
                    if (_fullCreditsScene)
                        MainCameraScript.Instance.LoadLevelWithDefaultExitTransition("TitleScreen");
                    else
                    {
                        MainCameraScript.Instance.LoadLevelWithDefaultExitTransition("NewTapesPopup");
                        FileBasedPrefs.SetString("ContinueFromScene", "MapScreen");
                    }
                }
            }
        }

        if (_extraCredits != null && _extraCredits.gameObject.activeSelf)
        {
            _extraCredits.position += Vector3.up * _extraCreditsSpeed * Time.deltaTime;
        }
    }

    private void FixedUpdate()
    {
        if(_moveTopFade)
        {
            _topFade.transform.position = Vector3.MoveTowards(_topFade.transform.position, _topFadeTarget.position, 1 * Time.deltaTime);
        }
    }
}
