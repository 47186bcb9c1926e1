/*
 * Spawns a boat object ahead of each non-empty beat of the rhythm track, so that it reaches its
 * target when that beat lands. Start begins BoatCor, which starts the track, waits until it is
 * playing, then loops. On each pass it blocks until RhythmSection reports the next beat within a
 * lead time of spawn distance divided by boat speed. It then configures a boat and its RhythmNote
 * for that beat. _lastBeat is passed by ref so IsNextBeat can update it. The loop ends once
 * _lastBeat equals the track's last beat or the microgame is no longer busy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;

public class MG_Boat : MonoBehaviour
{
    [SerializeField] private float _spawnDistance;
    [SerializeField] private float _boatSpeed;
    [Space][SerializeField] private GameObject _boatPrefab;

    [SerializeField] private Transform _boatSpawnpoint;
    [SerializeField] private Transform _boatTarget, _mistakeDestination;
    [SerializeField] private GameObject _hand;
    /// <summary>
    /// Beat most recently reached by IsNextBeat; the spawn loops compare it with GetLastBeat to
    /// know when to stop.
    /// </summary>
    private RhythmSection.Beat _lastBeat;

    // Use this for initialization
    void Start()
    {
        Debug.Log(RhythmSection.GlobalPrecision + " | " + Time.timeScale);
        StartCoroutine(BoatCor());
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void GetNotes()
    {
        List<RhythmSection.Beat> beats = new List<RhythmSection.Beat>(RhythmSection.Instance.GetFilteredBeats(RhythmSection.BeatType.AnyNotEmpty));
        
    }

    private IEnumerator BoatCor()
    {
        RhythmSection.Instance.PlayTrack();

        yield return new WaitUntil(()=>RhythmSection.Instance.IsPlaying());
        while (_lastBeat!=RhythmSection.Instance.GetLastBeat() && MicrogameController.Instance.IsGameBusy())
        {
            // Lead time equals a boat's travel time over the spawn distance. For example, a
            // distance of 10 and a speed of 5 give a lead of 2.
            yield return new WaitUntil(()=>RhythmSection.Instance.IsNextBeat(ref _lastBeat,RhythmSection.BeatType.AnyNotEmpty,_spawnDistance/_boatSpeed));
            
            
                // Instantiated as a child of the spawnpoint, so the boat starts from that
                // transform.
                GameObject b = Instantiate(_boatPrefab,_boatSpawnpoint);
                BoatNote c = b.GetComponent<BoatNote>();
            
                c.Speed = _boatSpeed;
                c.BeatType = _lastBeat.type;
                c.Destination = _boatTarget.position;
                c.Hand = _hand;
                c.MistakeDestination = _mistakeDestination.position;
                // The RhythmNote gets the same beat and type that BoatNote was given above.
                b.GetComponent<RhythmNote>().Init(_lastBeat, _lastBeat.type);
        }
        
        

    }

    /// <summary>
    /// Same spawn loop as BoatCor, but it only waits for beats of the given type. It advances the
    /// same shared _lastBeat cursor.
    /// </summary>
    IEnumerator NoteCheckCor(RhythmSection.BeatType type)
    {
        yield return new WaitUntil(()=>RhythmSection.Instance.IsPlaying());
        while (_lastBeat!=RhythmSection.Instance.GetLastBeat() && MicrogameController.Instance.IsGameBusy())
        {
            yield return new WaitUntil(()=>RhythmSection.Instance.IsNextBeat(ref _lastBeat,type,_spawnDistance/_boatSpeed));
            
            
                GameObject b = Instantiate(_boatPrefab,_boatSpawnpoint);
                BoatNote c = b.GetComponent<BoatNote>();
            
                c.Speed = _boatSpeed;
                c.BeatType = type;
                c.Destination = _boatTarget.position;
                c.Hand = _hand;
                c.MistakeDestination = _mistakeDestination.position;
                b.GetComponent<RhythmNote>().Init(_lastBeat, type);
                Debug.Log(type);
              
        }
        
    }
}
