/*
 * Loads a beatmap and audio track, plays the track at game speed, and answers timing queries from
 * notes: the distance from the track clock to a beat, which beat comes next, and which beats
 * belong to a side. Init picks the track and parses its marker file into _beats, and PlayTrack
 * then starts the audio after a delay. GetTrackTime is the shared clock. It reads 0 before
 * playback and the clip length after playback ends, and it freezes at the moment of losing, when
 * FixedUpdate also slows the pitch toward zero.
 */
using MyBox;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RhythmSection : MonoBehaviour
{
    [System.Serializable]
    public class Beat
    {
        /// <summary>
        /// Start and hold length are in seconds, as ParseTime produces them.
        /// </summary>
        public float start;
        public BeatType type;
        public bool hold;
        [ConditionalField(nameof(hold))] 
        public float length;
        /// <summary>
        /// Holds the type text of a marker line that did not parse as a BeatType.
        /// </summary>
        public string emptyName;
    }

    [Serializable]
    public class TrackInfo
    {
        public AudioClip clip;
        public TextAsset markerFile;

        public TrackInfo(AudioClip clip, TextAsset markerFile)
        {
            this.clip = clip;
            this.markerFile = markerFile;
        }
    }

    public static RhythmSection Instance;
    public float LocalPrecisionOffset;

    [SerializeField] private AudioSource _track;
    [SerializeField] private TrackInfo[] _trackVariations;
    public Beat[] _beats;
    private MicrogameController.GameState _prevState;
    private float _lostTime;
    private TrackInfo _currentTrack;
    private bool _startedPlaying;

    public enum BeatType {
      Left, Right, Both, AnyNotEmpty, Empty, Any
    }

    /// <summary>
    /// Hit window in seconds: 0.30 plus the offset, clamped to 0–1, then scaled by time scale. An
    /// offset of 0.1 at time scale 1.5 gives 0.4 × 1.5 = 0.6 s, matching the pitch scaling in
    /// PlayMusicCor.
    /// </summary>
    public static float GlobalPrecision { get { return Mathf.Clamp01(0.30f + Instance.LocalPrecisionOffset) * Time.timeScale; } }

    private void Awake()
    {
        Instance = this;
        // Clears the note statics left from a previous run.
        RhythmNote.ResetStatics();
    }

    public void Init(TrackInfo customSong = null)
    {
        if (customSong != null)
            _currentTrack = customSong;

        if (_currentTrack == null)
        {
            if (_trackVariations.Length == 0)
            {
                Debug.LogError("NO TRACK VARIATIONS ASSIGNED");
            }
            // With no given or existing track, a random variation is chosen.
            _currentTrack = _trackVariations.Shuffle().First();
        }

        _track.clip = _currentTrack.clip;

        // Beats come from the marker file when there is one; otherwise the _beats set in the
        // inspector stay.
        if (_currentTrack.markerFile)
        {
            _beats = GetBeatsFromFile(_currentTrack.markerFile);
        }
    }

    /// <summary>
    /// Parses Beatmaps.
    /// </summary>
    private Beat[] GetBeatsFromFile(TextAsset markerFile)
    {
        var beatList = new List<Beat>();

        // Skips the header line and blank lines, and orders the rest by the text of their third
        // field before parsing.
        foreach (string line in markerFile.text.Split('\n').Skip(1).Where(x => x != "").ToArray().OrderBy(x => x.Split(',')[2]).ToArray())
        {
            Beat beat = new Beat();

            var split = line.Split(',');
            // Field 0 marks a hold by a leading "R", field 1 is the type, field 2 the start and
            // field 4 the hold length. For example, "R,left,0:01.5,x,0:00.75" gives a Left hold at
            // 1.5 s lasting 0.75 s; the type match ignores case.
            beat.hold = split[0].StartsWith("R");

            if (Enum.TryParse<BeatType>(split[1], true, out var newBeatType))
            {
                beat.type = newBeatType;
            }
            else
            {
                beat.type = BeatType.Empty;
                beat.emptyName = split[1];
            }
            beat.start = ParseTime(split[2]);
            if (beat.hold) beat.length = ParseTime(split[4]);
            beatList.Add(beat);
        }

        return beatList.ToArray();
    }

    internal bool WithinFirstBeatRange()
    {
        // True once the clock is within the precision of the first beat; Enumerable.First throws
        // on an empty _beats.
        return GetTrackTime() > _beats.First().start - GlobalPrecision;
    }

    internal Beat[] GetBeatsBetweenTimes(float startTime, float endTime, BeatType beatType)
    {
        // Both time bounds are exclusive.
        return GetFilteredBeats(beatType).Where(x => x.start > startTime && x.start < endTime).ToArray();
    }

    public Beat GetBeatAfter(Beat beat, BeatType beatType)
    {
        // Returns the side's first beat starting strictly after the given one; Enumerable.First
        // throws if there is none.
        return GetFilteredBeats(beatType).First((x) => x.start > beat.start);
    }

    internal Beat GetBeatAdjacent(Beat beat, int offset, BeatType beatType)
    {
        var beats = GetFilteredBeats(beatType).ToArray();
        int index = beats.IndexOfItem(beat);
        // Positions outside the array return null; offset −1 from index 0 gives −1 and so null.
        if (index + offset > beats.Length - 1)
            return null;
        if (index + offset < 0)
            return null;
        return beats[index + offset];
    }

    internal bool IsTrackPlaying()
    {
        return _track.isPlaying;
    }

    /// <summary>
    /// Returns true if the track is currently playing
    /// </summary>
    internal bool IsPlaying()
    {
        return _track.isPlaying;
    }

    /// <summary>
    /// Converts time format to float.
    /// </summary>
    private float ParseTime(string line)
    {
        var split = line.Split(':');
        CultureInfo en = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        en.NumberFormat.CurrencyDecimalSeparator = ".";

        // Text before the colon is minutes and text after it is seconds, so "1:02.5" gives 60 +
        // 2.5 = 62.5.
        return (float.Parse(split[0]) * 60) + float.Parse(split[1], NumberStyles.Any, en);
    }

    public Coroutine PlayTrack(TrackInfo trackInfo = null, float delay = 1f)
    {
        if (trackInfo != null)
            _currentTrack = trackInfo;

        Init();
        return StartCoroutine(PlayMusicCor(delay));
    }

    IEnumerator PlayMusicCor(float delay)
    {
        // With a non-positive delay there is no yield, so the clip starts within the
        // StartCoroutine call.
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        // Pitch follows time scale so the audio speed matches game speed.
        _track.pitch = Time.timeScale;
        _track.Play();
        _startedPlaying = true;
    }

    public float GetDistanceToBeat(Beat beat, bool allowAfterBeat = false)
    {
        var distance = beat.start - GetTrackTime();
        // Unless allowAfterBeat is set, a passed beat reports 0 instead of a negative value. For a
        // beat at 10 s, a clock at 10.2 s gives 0, or −0.2 with allowAfterBeat; a clock at 9.5 s
        // gives 0.5.
        if (!allowAfterBeat && beat.start < GetTrackTime()) return 0;
        return distance;
    }

    public Beat GetLastBeat()
    {
        return _beats.Last();
    }

    public bool IsNextBeat(ref Beat lastBeat, BeatType type, float distance, bool allowAfterBeat = false)
    {
        // Polling helper: when the next beat after both the clock and lastBeat is closer than
        // distance, lastBeat advances to it and the method returns true.
        Beat next = GetNextBeat(lastBeat, type);

        if (next != null && GetDistanceToBeat(next, allowAfterBeat) < distance)
        {
            lastBeat = next;
            return true;
        }
        else return false;
    }

    private Beat GetNextBeat(Beat lastBeat, BeatType beatType)
    {
        // A null lastBeat uses 0 as the lower bound.
        return GetFilteredBeats(beatType).FirstOrDefault(x => x.start > GetTrackTime() && x.start > (lastBeat == null ? 0 : lastBeat.start));
    }

    private float GetTrackTime()
    {
        if (MicrogameController.Instance.CurrentGameState != MicrogameController.GameState.Lost)
        {
            if (!_track.isPlaying)
            {
                if (!_startedPlaying)
                    return 0;

                return _track.clip.length;
            }
            else return _track.time;
        }
        else return _lostTime;
    }

    internal bool IsTrackFinished()
    {
       return !_track.isPlaying && _startedPlaying;
    }

    public Beat[] GetFilteredBeats(BeatType beatType)
    {
        // Any returns the _beats array itself and Empty returns only empty beats. Other types
        // return non-empty beats of that type plus Both beats, and AnyNotEmpty returns every
        // non-empty beat.
        if (beatType == BeatType.Any) return _beats;
        if (beatType == BeatType.Empty) return _beats.Where(x => x.type == BeatType.Empty).ToArray();
        return _beats.Where(x => x.type != BeatType.Empty && (beatType == BeatType.AnyNotEmpty || x.type == beatType || x.type == BeatType.Both)).ToArray();
    }

    private void FixedUpdate()
    {
        if (MicrogameController.Instance.CurrentGameState == MicrogameController.GameState.Lost)
        {
            // Snapshots the clock on the first fixed step after a switch from Active to Lost,
            // which freezes GetTrackTime there.
            if (_prevState == MicrogameController.GameState.Active)
            {
                _lostTime = _track.time;
            }

            // Pitch falls by 0.1 per second, so from 1 it reaches 0 after 10 s.
            _track.pitch = Mathf.MoveTowards(_track.pitch, 0, 0.1f * Time.deltaTime);
        }


        _prevState = MicrogameController.Instance.CurrentGameState;
    }
}
