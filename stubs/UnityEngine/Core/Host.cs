// Stand-in only (not Unity's API): the host's handles that drive the engine loop in place of Unity's player.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static bool s_InStep;
        private static List<MethodInfo> s_ResetHooks;

        public static Dictionary<string, Action> SceneBuilders { get; } = new Dictionary<string, Action>();

        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void Step()
        {
            if (s_InStep)
            {
                throw new InvalidOperationException("Host.Step was called from inside a step.");
            }
            s_InStep = true;
            try
            {
                Time.BeginFrame();
                Guard(Rewired.ReInput.BeginFrame);
                CoreRuntime.RunPendingStarts();
                // Runs exactly one FixedUpdate pass, physics step and fixed-update coroutine
                // resume per frame while time runs, unlike Unity's player, which runs as many
                // fixed steps as the elapsed frame time calls for, zero or several.
                if (Time.timeScale > 0f)
                {
                    Time.s_InFixedTimeStep = true;
                    try
                    {
                        CoreRuntime.RunPhase(CoreMessages.FixedUpdate);
                    }
                    finally
                    {
                        Time.s_InFixedTimeStep = false;
                    }
                    Guard(PhysicsWorld.Step);
                    CoreCoroutines.ResumeFixedUpdate();
                    CoreRuntime.RunPendingStarts();
                }
                CoreRuntime.RunPhase(CoreMessages.Update);
                CoreCoroutines.ResumeFrame();
                CoreRuntime.RunPendingStarts();
                CoreRuntime.RunPhase(CoreMessages.LateUpdate);
                CoreCoroutines.ResumeEndOfFrame();
                CoreRuntime.ProcessDestroys();
                SceneManager.ProcessPending();
                CoreRuntime.Compact();
            }
            finally
            {
                s_InStep = false;
                Guard(Input.EndFrame);
                Guard(Rewired.ReInput.EndFrame);
            }
        }

        public static void Run(float seconds)
        {
            double elapsed = 0;
            while (elapsed < seconds - CoreCoroutines.TimeEpsilon)
            {
                elapsed += StepAndMeasure();
            }
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            if (done())
            {
                return true;
            }
            double elapsed = 0;
            while (elapsed < maxSeconds - CoreCoroutines.TimeEpsilon)
            {
                elapsed += StepAndMeasure();
                if (done())
                {
                    return true;
                }
            }
            return false;
        }

        private static double StepAndMeasure()
        {
            double delta = Time.timeScale > 0f ? Time.FrameDelta : Time.UnscaledFrameDelta;
            Step();
            return delta;
        }

        public static void Reset()
        {
            if (s_InStep)
            {
                throw new InvalidOperationException("Host.Reset was called from inside a step.");
            }
            CoreRuntime.Clear();
            SceneManager.ClearScenes();
            Resources.Clear();
            Time.ResetClock();
            Errors.Clear();
            foreach (MethodInfo hook in ResetHooks())
            {
                try
                {
                    hook.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Host.Reset: " + hook.DeclaringType.FullName + ".ResetState failed: " + e.Message);
                }
            }
            Application.ResetDataPath();
        }

        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            CoreRuntime.s_PrefabDepth++;
            try
            {
                GameObject root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally
            {
                CoreRuntime.s_PrefabDepth--;
            }
        }

        public static void Build(Action build)
        {
            CoreRuntime.BeginBuild();
            try
            {
                build();
            }
            finally
            {
                CoreRuntime.EndBuild();
            }
        }

        internal static void ReportException(Exception e)
        {
            Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message);
            foreach (string line in (e.StackTrace ?? "").Split('\n'))
            {
                string trimmed = line.TrimEnd('\r');
                if (trimmed.Length > 0 && !trimmed.Contains("System.Reflection.") && !trimmed.Contains("InvokeStub_") && !trimmed.Contains("UnityEngine.CoreMessages."))
                {
                    Console.Error.WriteLine(trimmed);
                }
            }
            Errors.Add(e);
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        private static List<MethodInfo> ResetHooks()
        {
            if (s_ResetHooks == null)
            {
                s_ResetHooks = new List<MethodInfo>();
                foreach (Type type in typeof(Host).Assembly.GetTypes())
                {
                    if (type.IsGenericTypeDefinition)
                    {
                        continue;
                    }
                    MethodInfo method = type.GetMethod("ResetState", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (method != null)
                    {
                        s_ResetHooks.Add(method);
                    }
                }
                s_ResetHooks.Sort((a, b) => string.CompareOrdinal(a.DeclaringType.FullName, b.DeclaringType.FullName));
            }
            return s_ResetHooks;
        }
    }
}
