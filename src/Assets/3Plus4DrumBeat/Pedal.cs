/*
 * Drives one drum pedal. Player input rotates a pivot toward a hit angle, while a coroutine waits
 * for the rhythm section to start and then spawns one BodyPart per beat of this pedal's type. Each
 * spawned part takes its speed, target and destinations from this pedal before its RhythmNote is
 * initialised with that beat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pedal : MonoBehaviour
{
    private RhythmSection.Beat _lastBeat;

    [SerializeField]
    private float _bodyPartSpeed, _spawnDistance;

    [SerializeField]
    private Transform _spawnPoint, _bodyPartTarget, _bodyPartDestination, _bodyPartMistakeDestination;

    [SerializeField]
    private RhythmSection.BeatType _type;

    [SerializeField]
    private GameObject _bodyPartPrefab;

    [Space]
    [SerializeField]
    private Transform _pivot;

    [SerializeField]
    private float _hitAngle;

    private float _targetAngle;

    private Rewired.Player _player;
    private string _button;

    private void Start()
    {
        StartCoroutine(PedalCor());
        _player = Rewired.ReInput.players.GetPlayer(0);
        // A beat type value of 0 reads the "Drum Left" button, and any other value reads "Drum
        // Right".
        _button = (int)_type == 0 ? "Drum Left" : "Drum Right";
    }

    private void Update()
    {
        if (_player.GetButtonDown(_button))
        {
            _targetAngle = _hitAngle;
        }
        else if (_player.GetButtonUp(_button))
        {
            _targetAngle = 0;
        }
    }

    private void FixedUpdate()
    {
        // Each physics step covers a fixed share of the remaining rotation, reusing the body-part
        // speed as the blend factor.
        _pivot.rotation = Quaternion.Lerp(_pivot.rotation, Quaternion.Euler(new Vector3(0, 0, -_targetAngle)), _bodyPartSpeed);
    }

    private IEnumerator PedalCor()
    {
        yield return new WaitUntil(() => RhythmSection.Instance.IsPlaying());

        // Stops spawning once the last beat has been handled or the microgame is no longer busy.
        while (_lastBeat != RhythmSection.Instance.GetLastBeat() && MicrogameController.Instance.IsGameBusy())
        {
            // The lead time is spawn distance divided by speed, the time a part needs to cover
            // that distance; for example, 6 and 3 give 2 seconds. _lastBeat is passed by ref so
            // the spawn below uses the beat just found.
            yield return new WaitUntil(() => RhythmSection.Instance.IsNextBeat(ref _lastBeat, _type, _spawnDistance / _bodyPartSpeed, false));

            var newPart = Instantiate(_bodyPartPrefab, _spawnPoint);
            var bodypart = newPart.GetComponent<BodyPart>();
            bodypart.Speed = _bodyPartSpeed;
            bodypart.BeatType = _type;
            bodypart.Target = _bodyPartTarget;
            bodypart.Destination = _bodyPartDestination;
            bodypart.MistakeDestination = _bodyPartMistakeDestination.position;
            newPart.GetComponent<RhythmNote>().Init(_lastBeat, _type);
        }
    }
}
