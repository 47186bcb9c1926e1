// Stand-in for UnityEngine's AudioSource: a silent playhead that advances with time and stops at the clip's end (Unity is not available here).
using System;

namespace UnityEngine
{
    public sealed class AudioSource : AudioBehaviour
    {
        private AudioClip _clip;
        private float _volume = 1f;
        private float _pitch = 1f;
        private bool _loop;
        private bool _playOnAwake = true;
        private bool _ignoreListenerVolume;

        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private float _time;
        [NonSerialized] private float _delay;
        [NonSerialized] private float _oneShotLeft;

        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                if (value != _clip)
                {
                    Stop();
                }
                _clip = value;
            }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        public bool ignoreListenerVolume
        {
            get { return _ignoreListenerVolume; }
            set { _ignoreListenerVolume = value; }
        }

        public bool isPlaying
        {
            get { return _playing || _oneShotLeft > 0f; }
        }

        public float time
        {
            get { return _time; }
            set
            {
                float length = _clip != null ? _clip.length : 0f;
                _time = Mathf.Clamp(value, 0f, length);
            }
        }

        public void Play()
        {
            if (_clip == null)
            {
                return;
            }
            if (_playing && !_paused)
            {
                _time = 0f;
            }
            _playing = true;
            _paused = false;
            _delay = 0f;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            if (_playing)
            {
                _delay = Mathf.Max(0f, delay);
            }
        }

        /// <summary>
        /// Nothing is heard and volumeScale is ignored: only how long the one-shot clip lasts at
        /// the current pitch is tracked, to keep isPlaying true, while Unity actually plays the
        /// clip over the source.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            float rate = Mathf.Abs(_pitch);
            _oneShotLeft = Mathf.Max(_oneShotLeft, rate > 0f ? clip.length / rate : clip.length);
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _time = 0f;
            _delay = 0f;
            _oneShotLeft = 0f;
        }

        public void Pause()
        {
            if (_playing)
            {
                _playing = false;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _paused = false;
                _playing = true;
            }
        }

        private void OnEnable()
        {
            if (_playOnAwake && _clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        /// <summary>
        /// The playhead moves only in this per-frame update by unscaled frame time, and a negative
        /// pitch holds it still, whereas Unity advances playback on the audio clock and plays
        /// backwards at negative pitch.
        /// </summary>
        private void Update()
        {
            float dt = Time.unscaledDeltaTime;
            if (_oneShotLeft > 0f)
            {
                _oneShotLeft = Mathf.Max(0f, _oneShotLeft - dt);
            }
            if (!_playing)
            {
                return;
            }
            if (_delay > 0f)
            {
                _delay -= dt;
                if (_delay > 0f)
                {
                    return;
                }
                dt = -_delay;
                _delay = 0f;
            }
            if (_clip == null)
            {
                Stop();
                return;
            }
            float length = _clip.length;
            _time += dt * Mathf.Max(0f, _pitch);
            if (_time >= length)
            {
                if (_loop && length > 0f)
                {
                    _time %= length;
                }
                else
                {
                    _playing = false;
                    _time = 0f;
                }
            }
        }
    }
}
