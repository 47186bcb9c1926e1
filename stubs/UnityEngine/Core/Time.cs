// Stand-in for UnityEngine.Time (Unity is not available here): a simulated clock advanced by Host.Step, one fixed step per frame.
using System;

namespace UnityEngine
{
    public class Time
    {
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedTimeStep;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float fixedTime
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            // Always the fixed step times timeScale, even inside FixedUpdate, where Unity gives
            // fixedDeltaTime instead.
            get { return s_FixedDeltaTime * s_TimeScale; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f || value > 100f || float.IsNaN(value))
                {
                    Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                    return;
                }
                s_TimeScale = value;
            }
        }

        public static float unscaledTime
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_FixedDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            // The simulated unscaled clock in this stub, unlike Unity, which reads real elapsed
            // time, so this value does not move between steps.
            get { return (float)s_UnscaledTime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static bool inFixedTimeStep
        {
            get { return s_InFixedTimeStep; }
        }

        internal static double FrameDelta
        {
            get { return Math.Round((double)s_FixedDeltaTime * s_TimeScale, 9); }
        }

        internal static double UnscaledFrameDelta
        {
            get { return Math.Round(s_FixedDeltaTime, 9); }
        }

        internal static void BeginFrame()
        {
            s_FrameCount++;
            s_Time += FrameDelta;
            s_UnscaledTime += UnscaledFrameDelta;
        }

        // The clock itself runs on, as Unity's does for the whole process: the game keeps times in statics.
        internal static void ResetClock()
        {
            s_InFixedTimeStep = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
