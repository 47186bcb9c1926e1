// Stand-in for UnityEngine's ParticleSystem: play state and an emitted count, no particles (Unity is not available here).
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [NonSerialized] private bool _playing;
        [NonSerialized] private int _emitted;

        public bool isPlaying
        {
            get { return _playing; }
        }

        public bool isStopped
        {
            get { return !_playing; }
        }

        public int particleCount
        {
            get { return _emitted; }
        }

        public void Play()
        {
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Emit(int count)
        {
            _emitted += Math.Max(0, count);
        }
    }
}
