/*
 * Runs a rhythm game that builds a column of log segments, one per non-empty beat, placed so they
 * rise past the axes in time with the track. Each beat gets a note whose callback, CutLog, pops
 * logs from a queue and sends them flying. Drum inputs only swing the axes, and FixedUpdate eases
 * each axe back to the angle captured in Start.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Rendering;

public class MG_WoodChop : MonoBehaviour
{
    [SerializeField] GameObject _logPrefab;
    [SerializeField] float _logSpeed;
    [SerializeField] Transform _logPivot;
    [SerializeField] float _sizePerEmptyBeat;
    [SerializeField] Squishy3D _axeLeft, _axeRight;

    RhythmSection.Beat _lastBeat;
    Queue<MG_WoodChop_BarkBit> _logQueue = new Queue<MG_WoodChop_BarkBit>();

    bool _moveLogs;
    Player _player;
    float _axeRightTargetRot, _axeLeftTargetRot;

    void Start()
    {
        RhythmSection.Instance.Init();
        BuildLogs();
        _player = ReInput.players.GetPlayer(0);
        _axeLeftTargetRot = _axeLeft.transform.localEulerAngles.z;
        _axeRightTargetRot = _axeRight.transform.localEulerAngles.z;
        StartCoroutine(SongCor());
    }

    /// <summary>
    /// The logs start rising only after whatever PlayTrack returns has been yielded on.
    /// </summary>
    IEnumerator SongCor()
    {
        yield return RhythmSection.Instance.PlayTrack();
        _moveLogs = true;
    }

    /// <summary>
    /// Each log starts at the previous beat's depth and spans the gap to its own beat. For example,
    /// with beats at 1.0 s and 1.5 s and a log speed of 2, log 0 sits at 0 with length 2, and log 1
    /// sits 2 down with length 1. Only the first log shows its top. A final log of length 99 with
    /// no beat is added last. For Both beats only the right note calls CutLog, so each beat cuts
    /// once.
    /// </summary>
    void BuildLogs()
    {
        var lastBeats = RhythmSection.Instance.GetFilteredBeats(RhythmSection.BeatType.AnyNotEmpty);

        for (int i = 0; i < lastBeats.Length; i++)
        {
            var beat = lastBeats[i];
            var log1 = Instantiate(_logPrefab, _logPivot).GetComponent<MG_WoodChop_BarkBit>();
            log1.transform.localPosition = (Vector3.down * (i == 0 ? 0 : lastBeats[i - 1].start)) * _logSpeed;
            log1.SetLength(Mathf.Abs((i == 0 ? 0 : lastBeats[i - 1].start) - beat.start) * _logSpeed, i == 0, beat);
            _logQueue.Enqueue(log1);

            if (beat.type == RhythmSection.BeatType.Both)
            {
                RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Left); RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Right, CutLog);
            }
            else
                RhythmNote.CreateDefaultNote(beat, beat.type, CutLog);
         }

        var lastLog = Instantiate(_logPrefab, _logPivot).GetComponent<MG_WoodChop_BarkBit>();
        lastLog.transform.localPosition = (Vector3.down * lastBeats[lastBeats.Length - 1].start) * _logSpeed;
        lastLog.SetLength(99, false, null);
        _logQueue.Enqueue(lastLog);

    }

    void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        if (_moveLogs)
        {
            // All queued logs move in world space by the same amount, so their relative spacing is
            // kept.
            _logQueue.ForEach(x => x.transform.position += Vector3.up * _logSpeed * MicrogameController.deltaTime);
        }

        if (_player.GetButtonDown("Drum Right"))
        {
            // Zeroing the angle is the swing itself; FixedUpdate then eases the axe back to its
            // stored rest angle.
            _axeRight.transform.localEulerAngles = Vector3.zero;
            _axeRight.Squish();
            SoundManagerScript.Instance.PlaySoundSimple("swing");
        }
        if (_player.GetButtonDown("Drum Left"))
        {
            _axeLeft.transform.localEulerAngles = Vector3.zero;
            _axeLeft.Squish();
            SoundManagerScript.Instance.PlaySoundSimple("swing");
        }
    }
    void FixedUpdate()
    {
        _axeLeft.transform.localRotation = Quaternion.Lerp(_axeLeft.transform.localRotation, Quaternion.Euler(Vector3.forward * _axeLeftTargetRot), 10 * MicrogameController.deltaTime);
        _axeRight.transform.localRotation = Quaternion.Lerp(_axeRight.transform.localRotation, Quaternion.Euler(Vector3.forward * _axeRightTargetRot), 10 * MicrogameController.deltaTime);
    }

    /// <summary>
    /// Missed logs in front are cut first, and then the log for this beat is cut. For example, with
    /// [A, B, C, end], CutLog(B) cuts A and then B, and C shows its top. If no log matches, every
    /// log but the last is cut. The Count &gt; 1 checks keep the end log queued, so Peek always has
    /// something to read.
    /// </summary>
    public void CutLog(RhythmSection.Beat beat)
    {
        while (_logQueue.Count > 1 && _logQueue.Peek().Beat != beat )
        {
            var log = _logQueue.Dequeue();
            log.Cut();
            _logQueue.Peek().ShowTop();
        }
        if (_logQueue.Count > 1)
        {
            var log = _logQueue.Dequeue();
            log.Cut();
            _logQueue.Peek().ShowTop();
        }
    }
}
