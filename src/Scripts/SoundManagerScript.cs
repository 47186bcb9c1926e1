/*
 * Looks sounds up by child GameObject name on every request, inactive children included, so
 * several children sharing a name act as a pool of voices. PlaySound picks a voice and sets its
 * options at once. A coroutine then waits out any delay, starts the clip and lasts as long as the
 * clip plays, so callers can yield on it. The simple variants start the first match right away,
 * and every path remembers the last voice it started or reused.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

// Plays the sounds of its child objects by name: each sound is a child GameObject named like the sound, carrying an AudioSource.
public class SoundManagerScript : MonoBehaviour
{
    public static SoundManagerScript Instance;

    [SerializeField] private float _randomPitchRange = 0.1f;

    private AudioSource _lastPlayedSource;

    private void Awake()
    {
        Instance = this;
    }

    public Coroutine PlaySound(string name, bool loop = false, float volume = 1f, float delay = 0f, float pitchOffset = 0f, float startPos = 0f, bool unscaledTime = false, bool randomPitch = false, bool ignoreListenerVolume = false, bool oneShot = false)
    {
        AudioSource[] sources = GetSourceWithName(name);
        if (sources.Length == 0)
        {
            return null;
        }
        // A looping request reuses a voice that is already looping instead of starting a second
        // copy, and returns null so there is nothing to wait on.
        if (loop && !oneShot)
        {
            AudioSource playing = sources.FirstOrDefault(x => x.isPlaying && x.loop);
            if (playing)
            {
                _lastPlayedSource = playing;
                return null;
            }
        }
        // An idle voice is preferred; when every voice is playing, the first one is restarted.
        AudioSource source = sources.FirstOrDefault(x => !x.isPlaying) ?? sources[0];
        source.loop = loop && !oneShot;
        source.volume = volume;
        source.pitch = 1f + pitchOffset + (randomPitch ? Random.Range(-_randomPitchRange, _randomPitchRange) : 0f);
        source.ignoreListenerVolume = ignoreListenerVolume;
        _lastPlayedSource = source;
        return StartCoroutine(PlaySoundCor(source, delay, startPos, unscaledTime, oneShot));
    }

    public Coroutine PlaySound(string name, float pitchChange)
    {
        return PlaySound(name, false, 1f, 0f, pitchChange);
    }

    private IEnumerator PlaySoundCor(AudioSource source, float delay, float startPos, bool unscaledTime, bool oneShot)
    {
        // A negative start position becomes extra silence before playback: a delay of 1 with
        // startPos -0.5 waits 1.5 s, then plays from 0.
        float waitBefore = Mathf.Max(0f, delay) + Mathf.Max(0f, -startPos);
        if (waitBefore > 0f)
        {
            yield return Wait(waitBefore, unscaledTime);
        }
        float start = 0f;
        if (oneShot)
        {
            // PlayOneShot layers the clip over whatever the source is playing and always starts
            // from the beginning, so the start position is not applied.
            source.PlayOneShot(source.clip);
        }
        else
        {
            source.Play();
            source.time = Mathf.Max(0f, startPos);
            start = source.time;
        }
        if (source.loop)
        {
            yield break;
        }
        float length = source.clip ? source.clip.length : 0f;
        float rate = Mathf.Max(Mathf.Abs(source.pitch), 0.01f);
        // Waits for the rest of the clip at the current pitch: a 2 s clip started at 0.5 s with
        // pitch 1.5 waits 1 s. The 0.01 floor avoids dividing by a zero pitch.
        yield return Wait(Mathf.Max(0f, length - start) / rate, unscaledTime);
    }

    private static object Wait(float seconds, bool unscaledTime)
    {
        if (seconds <= 0f)
        {
            return null;
        }
        return unscaledTime ? new WaitForSecondsRealtime(seconds) : (object)new WaitForSeconds(seconds);
    }

    public void PlaySoundSimple(string name)
    {
        AudioSource source = GetSourceWithName(name).FirstOrDefault();
        if (source)
        {
            source.loop = false;
            source.Play();
            _lastPlayedSource = source;
        }
    }

    public void PlaySoundSimpleLoop(string name)
    {
        AudioSource source = GetSourceWithName(name).FirstOrDefault();
        if (source)
        {
            source.loop = true;
            if (!source.isPlaying)
            {
                source.Play();
            }
            _lastPlayedSource = source;
        }
    }

    public void StopSound(string name)
    {
        foreach (AudioSource source in GetSourceWithName(name))
        {
            source.Stop();
        }
    }

    public AudioSource[] GetSourceWithName(string name)
    {
        AudioSource[] sources = GetComponentsInChildren<AudioSource>(true).Where(x => x.name == name).ToArray();
        if (sources.Length == 0)
        {
            Debug.LogWarning("SoundManagerScript on " + gameObject.name + ": no sound named '" + name + "'");
        }
        return sources;
    }

    public AudioSource GetLastPlayedSource()
    {
        return _lastPlayedSource;
    }

    public AudioClip GetLastPlayedClip()
    {
        return _lastPlayedSource ? _lastPlayedSource.clip : null;
    }
}
