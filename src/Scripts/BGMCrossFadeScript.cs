/*
 * Keeps one of two looping AudioSources as the current one, and Update moves every source's volume
 * toward a target each frame. The current source moves toward volume times volume scale, the other
 * toward zero, and the other stops once silent. FadeTo swaps which source is current and starts
 * the new clip at zero volume, so the whole fade comes from Update. Play, by contrast, sets the
 * current source's volume directly with no fade. Fades use unscaled time, so they continue while
 * the time scale is zero.
 */
using UnityEngine;

// Background music on two AudioSources, so that a new song fades in while the old one fades out.
public class BGMCrossFadeScript : MonoBehaviour
{
    public static BGMCrossFadeScript Instance;

    public bool _playOnAwake = true;

    [SerializeField] private AudioClip _song;
    [SerializeField] private float _volume = 1f;
    [SerializeField] private float _fadeSpeed = 1f;

    private AudioSource[] _sources;
    private int _current;
    private float _volumeScale = 1f;

    private void Awake()
    {
        Instance = this;
        _sources = new AudioSource[] { gameObject.AddComponent<AudioSource>(), gameObject.AddComponent<AudioSource>() };
        foreach (AudioSource source in _sources)
        {
            source.playOnAwake = false;
            source.loop = true;
            source.volume = 0;
        }
    }

    private void Start()
    {
        if (_playOnAwake)
        {
            Play();
        }
    }

    public void SetPlayOnAwake(bool playOnAwake)
    {
        _playOnAwake = playOnAwake;
    }

    public void Play()
    {
        AudioSource source = _sources[_current];
        if (source.isPlaying && source.clip == _song)
        {
            return;
        }
        source.clip = _song;
        source.volume = _volume * _volumeScale;
        source.Play();
    }

    public void ChangeSong(AudioClip clip)
    {
        _song = clip;
        FadeTo(clip);
    }

    public void FadeTo(AudioClip clip)
    {
        AudioSource current = _sources[_current];
        if (clip != null && current.clip == clip && current.isPlaying)
        {
            return;
        }
        // Toggles between 0 and 1. A null clip still swaps, so the old song fades out and the new
        // current source stays silent, because a source without a clip has a target volume of
        // zero.
        _current = 1 - _current;
        AudioSource next = _sources[_current];
        next.clip = clip;
        next.volume = 0;
        if (clip != null)
        {
            next.Play();
        }
    }

    public void SetPitch(float pitch)
    {
        foreach (AudioSource source in _sources)
        {
            source.pitch = pitch;
        }
    }

    public void SetVolumeScale(float volumeScale)
    {
        _volumeScale = volumeScale;
    }

    private void Update()
    {
        // With a fade speed of 1, a full fade from volume 1 to 0 takes one second of real time.
        float step = _fadeSpeed * Time.unscaledDeltaTime;
        for (int i = 0; i < _sources.Length; i++)
        {
            AudioSource source = _sources[i];
            float target = i == _current && source.clip != null ? _volume * _volumeScale : 0;
            source.volume = Mathf.MoveTowards(source.volume, target, step);
            if (i != _current && source.volume <= 0 && source.isPlaying)
            {
                source.Stop();
            }
        }
    }
}
