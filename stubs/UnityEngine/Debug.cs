// Stand-in for UnityEngine's Debug (Unity is not available here): messages print to the console.
using System;

namespace UnityEngine
{
    public class Debug
    {
        // Host handle: false (a release build) unless the host sets it; Host.Reset clears it.
        public static bool isDebugBuild { get; set; }

        internal static void ResetState()
        {
            // Unity's isDebugBuild is read-only; only this stub lets a host set it.
            isDebugBuild = false;
        }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
