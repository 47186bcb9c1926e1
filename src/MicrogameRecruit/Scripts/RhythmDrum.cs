/*
 * Spawns a falling note for each upcoming beat of this drum's beat type once the rhythm section
 * starts playing, and reacts when a note reports a hit. Each note is placed below the container,
 * gets this drum's speed, and gets a reference back to this drum. Through that reference the notes
 * call Correct or InCorrect. Correct briefly swaps in the hit sprite, which Update restores after
 * the timer runs out, and both methods forward the outcome through serialized events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable] public class DrumHitNoteEvent : UnityEvent<RhythmSection.Beat, RhythmSection.BeatType> { }

public class RhythmDrum : MonoBehaviour
{
    [SerializeField] private float _noteSpeed, _spawnDistance;
    [SerializeField] private RhythmSection.BeatType _type;
    [SerializeField] private GameObject _notePrefab;
    [SerializeField] private Transform _container;
    [SerializeField] SpriteRenderer _flashRend;
    [SerializeField] Sprite _correctHit;

    [SerializeField] DrumHitNoteEvent _onCorrect;
    [SerializeField] UnityEvent _onInCorrect;

    RhythmSection.Beat _lastBeat;
    Sprite _defaultSprite;
    float _displayCorrectTimer;

    void Start()
    {
        _defaultSprite = _flashRend.sprite;
        StartCoroutine(DrumCor());
        
    }

    IEnumerator DrumCor()
    {
        yield return new WaitUntil(() => RhythmSection.Instance.IsPlaying());
        // The loop test runs only after a note has spawned. It ends once the stored beat equals
        // the section's last beat or the microgame stops being busy.
        while (
            (_lastBeat != RhythmSection.Instance.GetLastBeat()) &&
            MicrogameController.Instance.IsGameBusy())
        {
            // The lead time is the spawn distance divided by note speed, e.g. distance 5 and speed
            // 10 ask for the beat 0.5 seconds early. _lastBeat is passed by ref, so the loop test
            // sees whatever IsNextBeat leaves in it.
            yield return new WaitUntil(() => RhythmSection.Instance.IsNextBeat(ref _lastBeat, _type, _spawnDistance/_noteSpeed, false));
            RhythmNote note = Instantiate(_notePrefab, _container.transform.position + Vector3.down * _spawnDistance, Quaternion.identity, _container).GetComponent<RhythmNote>();

            note.Init(_lastBeat, _type);
            note.GetComponent<MG_Recruit_BarNote>().Speed = _noteSpeed;
            note.GetComponent<MG_Recruit_BarNote>().Drum = this;
        }
    }

    private void Update()
    {
        // The timer keeps counting below zero, so the default sprite is reassigned every frame
        // until the next hit.
        if (_displayCorrectTimer <= 0)
        {
            _flashRend.sprite = _defaultSprite;
        }
        _displayCorrectTimer -= Time.deltaTime;
    }

    public void Correct(RhythmSection.Beat beat)
    {
        // The hit sprite stays for 0.1 seconds of scaled time before Update restores it.
        _displayCorrectTimer = 0.1f;
        _flashRend.sprite = _correctHit;
        _onCorrect.Invoke(beat, _type);
    }

    public void InCorrect()
    {
        _onInCorrect.Invoke();
    }

}
