/*
 * Plays the attached AudioSource over and over, waiting a random time between the range's x and y
 * before each play. ForceStopSound halts only a sound that is already playing, and the loop keeps
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayAtRandomIntervals : MonoBehaviour
{
    [SerializeField]
    private Vector2 _rangeInSeconds;

    private AudioSource _snd;

    private void Start()
    {
        _snd = GetComponent<AudioSource>();

        StartCoroutine(IntervalCor());
    }

    private IEnumerator IntervalCor()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(_rangeInSeconds.x, _rangeInSeconds.y));
            _snd.Play();
        }
    }

    public void ForceStopSound()
    {
        if (_snd.isPlaying)
        {
            _snd.Stop();
        }
    }
}
