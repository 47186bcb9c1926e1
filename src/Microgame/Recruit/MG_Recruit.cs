/*
 * A rhythm microgame. It takes the skeleton whose name equals
 * MicrogameController.MicroGameMessage, or a random one if none matches. It plays that skeleton's
 * track with its marker file and sets the round time to the track length plus extraTime. Correct
 * hits pulse the sway and squish and emit note particles from a pool. Mistakes shake the view,
 * blacken the skeleton and show smoke, and FixedUpdate eases each effect back. A won round at
 * health 3 marks the skeleton as perfect once and shows achievement progress.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MG_Recruit : MonoBehaviour
{
    [SerializeField]
    private RecruitSkeleton[] _skeletons;

    [SerializeField]
    private SwayScript _sway;

    [SerializeField]
    private ShakeScript _shake;

    [SerializeField]
    private Squishy3D _squishy;

    [SerializeField]
    private GameObject _noteParticle;

    [SerializeField]
    private Color[] _notePartColors;

    [SerializeField]
    private SpriteRenderer _smoke;

    /// <summary>
    /// Pool of particle renderers. An inactive one is reused before a new one is made.
    /// </summary>
    private List<SpriteRenderer> _notes = new List<SpriteRenderer>();

    private float _lastNote;

    private RecruitSkeleton _currentSkeleton;
    private Color _smokeStartCol;
    private string _achievementString = "CH1_RECRUIT_PERFECT";

    private void Start()
    {
        // The fallback uses Shuffle, then takes the first entry.
        _currentSkeleton = _skeletons.FirstOrDefault(x => x.name == MicrogameController.MicroGameMessage) ?? _skeletons.Shuffle().First();
        _currentSkeleton.skeleton.gameObject.SetActive(true);

        _smokeStartCol = _smoke.color;
        // The smoke starts hidden. Its original colour is saved for HitNoteIncorrect to restore.
        _smoke.color = new Color(1, 1, 1, 0);

        RhythmSection.Instance.PlayTrack(new RhythmSection.TrackInfo(_currentSkeleton.track, _currentSkeleton.markerFile));
        MicrogameController.Instance.ChangeTime(_currentSkeleton.track.length + _currentSkeleton.extraTime);
    }

    private void Update()
    {
        // Runs every frame, but the stored PERFECT flag makes the reward happen only once per
        // skeleton name.
        CheckMicrogamePerfection();
    }

    private void FixedUpdate()
    {
        _sway.TotalScale = Mathf.Lerp(_sway.TotalScale, 0.3f, 5f * MicrogameController.deltaTime);
        _currentSkeleton.skeleton.color = Color.Lerp(_currentSkeleton.skeleton.color, Color.white, 6f * Time.deltaTime);
        _smoke.color = Color.Lerp(_smoke.color, new Color(1, 1, 1, 0), 3f * MicrogameController.deltaTime);
    }

    private void CheckMicrogamePerfection()
    {
        if (MicrogameController.Instance.CurrentGameState == MicrogameController.GameState.Won &&
            MicrogameController.Instance.GetHealth() == 3 &&
            _currentSkeleton._countTowardsAchievement &&
            FileBasedPrefs.GetInt(_currentSkeleton.name + "PERFECT") == 0)
        {
            MainCameraScript.Instance.ShowAchievementProgress(_achievementString + ":-1:5");
            FileBasedPrefs.SetInt(_currentSkeleton.name + "PERFECT", 1);
        }
    }

    public void HitNoteCorrect(RhythmSection.Beat beat, RhythmSection.BeatType type)
    {
        _sway.TotalScale = 1;
        _squishy.Squish();

        // Taps always emit a particle. Hold beats emit only if more than 0.2 seconds have passed
        // since the last particle, so repeated hold hits do not flood the screen.
        if (!beat.hold || Mathf.Abs(Time.time - _lastNote) > 0.2f)
        {
            var particle = _notes.FirstOrDefault(x => !x.gameObject.activeSelf);
            if (!particle)
            {
                particle = Instantiate(_noteParticle, _currentSkeleton.noteSpawn.transform.position, Quaternion.identity, transform).GetComponentInChildren<SpriteRenderer>();
                _notes.Add(particle);
            }
            particle.gameObject.SetActive(true);
            // Holds pick colour index 0 or 1 at random. Taps use the BeatType value as the index,
            // so _notePartColors needs an entry for each type value.
            particle.color = _notePartColors[beat.hold ? Mathf.RoundToInt(Random.value) : (int)type];
            _lastNote = Time.time;
        }
    }

    public void HitNoteIncorrect()
    {
        _sway.TotalScale = 0;

        _shake.Shake();
        // FixedUpdate eases the colour back to white and the sway back toward 0.3.
        _currentSkeleton.skeleton.color = Color.black;
        _smoke.color = _smokeStartCol;
    }

    /// <summary>
    /// Settings for one skeleton. Its name is matched against the microgame message and prefixes
    /// the PERFECT pref key, and _countTowardsAchievement controls whether a perfect round counts.
    /// </summary>
    [System.Serializable]
    private class RecruitSkeleton
    {
        public string name;
        public SpriteRenderer skeleton;
        public Transform noteSpawn;
        public AudioClip track;
        public TextAsset markerFile;
        public float extraTime;
        public bool _countTowardsAchievement;
    }
}
