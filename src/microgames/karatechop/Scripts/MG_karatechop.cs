/*
 * Spawns a wood block ahead of each non-empty beat and ties a note to it whose callback squishes
 * the fist and shakes the screen. The spawning coroutine drives everything; Update is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MG_karatechop : MonoBehaviour
{
    [SerializeField] GameObject _woodBlockPrefab;
    [SerializeField] Transform _woodBlockSpawnLeft, _woodBlockSpawnRight;

    [Space][SerializeField] float _spawnDistance;
    [SerializeField] float _blockSpeed;
    [SerializeField] Transform _destination;

    [Space] [SerializeField] float _barOffset;
    [Space] [SerializeField] float _barMultiplier;

    [SerializeField] Squishy3D _fistSquish;

    RhythmSection.Beat _lastBeat;

    void Start()
    {
        StartCoroutine(KarateCor());
    }

    void Update()
    {
        
    }

    IEnumerator KarateCor()
    {
        RhythmSection.Instance.PlayTrack();
        // This is a real-time wait, unlike the micro-game waits used elsewhere, and is followed by
        // a wait until the track is playing.
        yield return new WaitForSeconds(1);

        yield return new WaitUntil(() => RhythmSection.Instance.IsPlaying());

        // Ends once the last spawned beat is the track's final beat or the game is no longer busy.
        while (_lastBeat != RhythmSection.Instance.GetLastBeat() && MicrogameController.Instance.IsGameBusy())
        {
            // IsNextBeat writes the next beat into _lastBeat through ref. _spawnDistance is passed
            // as a lookahead, so a block can be spawned before its beat and travel toward
            // _destination.
            yield return new WaitUntil(() => RhythmSection.Instance.IsNextBeat(ref _lastBeat, RhythmSection.BeatType.AnyNotEmpty, _spawnDistance));

            Debug.Log(_lastBeat.type);
            var beat = _lastBeat.type;
            // Only Left beats spawn on the left; Right and Both spawn on the right.
            var wood = Instantiate(_woodBlockPrefab, beat == RhythmSection.BeatType.Left ? _woodBlockSpawnLeft : _woodBlockSpawnRight);
            var wp = wood.GetComponent<WoodPlank>();
            wp.Speed = _blockSpeed;
            wp.Beat = _lastBeat;
            wp.Destination = _destination;
            wp.BarOffset = _barOffset;
            wp.OffsetMultiplier = _barMultiplier;
            wood.GetComponent<RhythmNote>().Init(_lastBeat, beat, wah => {
                _fistSquish.Squish();
                MicrogameController.Instance.ScreenShake.Shake(0.1f, 4);
            });
        }
    }
}
