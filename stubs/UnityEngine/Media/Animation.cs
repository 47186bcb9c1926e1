// Stand-in for UnityEngine's legacy Animation: named clips whose playheads advance with time and fire the clips' events (Unity is not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        private AnimationClip _clip;
        private List<AnimationClip> _clips = new List<AnimationClip>();
        private List<string> _clipNames = new List<string>();
        private bool _playAutomatically = true;
        private WrapMode _wrapMode;

        [NonSerialized] private List<AnimationState> _states;
        [NonSerialized] private int _version;

        public AnimationClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public bool playAutomatically
        {
            get { return _playAutomatically; }
            set { _playAutomatically = value; }
        }

        public WrapMode wrapMode
        {
            get { return _wrapMode; }
            set { _wrapMode = value; }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in States)
                {
                    if (state.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public AnimationState this[string name]
        {
            get { return Find(name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || newName == null)
            {
                return;
            }
            RemoveClip(newName);
            _clips.Add(clip);
            _clipNames.Add(newName);
            if (_states != null)
            {
                _states.Add(new AnimationState(newName, clip));
            }
        }

        public void RemoveClip(string clipName)
        {
            int index = _clipNames.IndexOf(clipName);
            if (index < 0)
            {
                return;
            }
            _clips.RemoveAt(index);
            _clipNames.RemoveAt(index);
            if (_states != null)
            {
                _states.Remove(Find(clipName));
            }
        }

        public void RemoveClip(AnimationClip clip)
        {
            for (int i = _clips.Count - 1; i >= 0; i--)
            {
                if (_clips[i] == clip)
                {
                    RemoveClip(_clipNames[i]);
                }
            }
        }

        public int GetClipCount()
        {
            return _clips.Count;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = Find(name);
            return state != null ? state.clip : null;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = Find(name);
            return state != null && state.enabled;
        }

        public bool Play()
        {
            if (_clip == null)
            {
                return false;
            }
            if (Find(_clip.name) == null)
            {
                AddClip(_clip, _clip.name);
            }
            return Play(_clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState target = Find(animation);
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState state in States)
            {
                if (state != target)
                {
                    state.enabled = false;
                    state.time = 0f;
                }
            }
            if (!target.enabled)
            {
                target.time = 0f;
                target.includeStart = true;
                target.enabled = true;
            }
            _version++;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState state in States)
            {
                state.enabled = false;
                state.time = 0f;
            }
            _version++;
        }

        public void Stop(string name)
        {
            AnimationState state = Find(name);
            if (state != null)
            {
                state.enabled = false;
                state.time = 0f;
            }
            _version++;
        }

        public void Rewind()
        {
            foreach (AnimationState state in States)
            {
                state.time = 0f;
                state.includeStart = true;
            }
            _version++;
        }

        public void Rewind(string name)
        {
            AnimationState state = Find(name);
            if (state != null)
            {
                state.time = 0f;
                state.includeStart = true;
            }
            _version++;
        }

        /// <summary>
        /// Empty here. Unity's Sample applies every enabled state's curves at its current time, but
        /// this stub never writes curve values to the object.
        /// </summary>
        public void Sample()
        {
        }

        private List<AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<AnimationState>();
                    for (int i = 0; i < _clips.Count; i++)
                    {
                        _states.Add(new AnimationState(_clipNames[i], _clips[i]));
                    }
                }
                return _states;
            }
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState state in States)
            {
                if (state.name == name)
                {
                    return state;
                }
            }
            return null;
        }

        private void OnEnable()
        {
            if (_playAutomatically && _clip != null)
            {
                Play();
            }
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState state in States.ToArray())
            {
                if (state.enabled && state.clip != null)
                {
                    Advance(state, dt * state.speed);
                }
            }
        }

        private void Advance(AnimationState state, float dt)
        {
            int version = _version;
            float length = state.clip.length;
            WrapMode mode = state.wrapMode != WrapMode.Default ? state.wrapMode
                : state.clip.wrapMode != WrapMode.Default ? state.clip.wrapMode : _wrapMode;
            // PingPong repeats like Loop here, with the playhead wrapping forward to 0. Unity
            // plays every other pass backward, so in this stub events fire in forward order on
            // each pass.
            bool repeats = (mode == WrapMode.Loop || mode == WrapMode.PingPong) && length > 0f;
            float from = state.time;
            float to = from + Mathf.Max(0f, dt);
            bool inclusive = state.includeStart;

            if (repeats)
            {
                while (to > length)
                {
                    if (!FireEvents(state, from, length, inclusive, version))
                    {
                        return;
                    }
                    to -= length;
                    from = 0f;
                    inclusive = true;
                }
                if (!FireEvents(state, from, to, inclusive, version))
                {
                    return;
                }
                state.time = to;
            }
            else
            {
                float end = Mathf.Min(to, length);
                if (!FireEvents(state, from, end, inclusive, version))
                {
                    return;
                }
                if (to >= length)
                {
                    if (mode == WrapMode.ClampForever)
                    {
                        state.time = length;
                    }
                    else
                    {
                        state.enabled = false;
                        state.time = 0f;
                    }
                }
                else
                {
                    state.time = to;
                }
            }
            state.includeStart = false;
        }

        private bool FireEvents(AnimationState state, float from, float to, bool inclusive, int version)
        {
            List<AnimationEvent> events = new List<AnimationEvent>(state.clip.EventList);
            events.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (AnimationEvent evt in events)
            {
                bool afterStart = inclusive ? evt.time >= from : evt.time > from;
                if (!afterStart || evt.time > to)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(evt.functionName))
                {
                    gameObject.SendEngineMessage(evt.functionName, ArgumentFor(evt));
                }
                if (_version != version || this == null || !isActiveAndEnabled || !state.enabled)
                {
                    return false;
                }
            }
            return true;
        }

        private object ArgumentFor(AnimationEvent evt)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Component component in gameObject.GetComponents<Component>())
            {
                for (Type t = component.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(flags))
                    {
                        ParameterInfo[] parameters = method.GetParameters();
                        if (method.Name == evt.functionName && parameters.Length == 1)
                        {
                            return evt.ValueFor(parameters[0].ParameterType);
                        }
                    }
                }
            }
            return null;
        }
    }
}
