// Stand-in for UnityEngine's AnimationClip, AnimationEvent and WrapMode: a named length with timed events (Unity is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        private List<AnimationEvent> _events = new List<AnimationEvent>();

        public AnimationClip()
        {
        }

        /// <summary>
        /// length can be set here and keeps whatever is set; in Unity it is read-only and follows
        /// from the clip's curves.
        /// </summary>
        public float length { get; set; }

        public float frameRate { get; set; } = 60f;

        public WrapMode wrapMode { get; set; }

        public bool legacy { get; set; } = true;

        public AnimationEvent[] events
        {
            get { return _events.ToArray(); }
            set { _events = value != null ? new List<AnimationEvent>(value) : new List<AnimationEvent>(); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt != null)
            {
                _events.Add(evt);
            }
        }

        internal List<AnimationEvent> EventList
        {
            get { return _events; }
        }
    }

    [Serializable]
    public sealed class AnimationEvent
    {
        public AnimationEvent()
        {
        }

        public float time { get; set; }

        public string functionName { get; set; } = "";

        public float floatParameter { get; set; }

        public int intParameter { get; set; }

        public string stringParameter { get; set; } = "";

        public Object objectReferenceParameter { get; set; }

        /// <summary>
        /// Not part of Unity's API: gives this event or the parameter matching parameterType, or
        /// null when none fits.
        /// </summary>
        internal object ValueFor(Type parameterType)
        {
            if (parameterType == typeof(AnimationEvent))
            {
                return this;
            }
            if (parameterType == typeof(string))
            {
                return stringParameter;
            }
            if (parameterType == typeof(int))
            {
                return intParameter;
            }
            if (parameterType == typeof(float))
            {
                return floatParameter;
            }
            if (parameterType.IsEnum)
            {
                return Enum.ToObject(parameterType, intParameter);
            }
            if (typeof(Object).IsAssignableFrom(parameterType) && parameterType.IsInstanceOfType(objectReferenceParameter))
            {
                return objectReferenceParameter;
            }
            return null;
        }
    }
}
