// Stand-in for UnityEngine.Application (Unity is not available here): a writable persistentDataPath the host can set.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        private static readonly string s_DefaultPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
        private static string s_Path;
        private static bool s_CleanupRegistered;

        public static string persistentDataPath
        {
            get
            {
                string path = s_Path ?? s_DefaultPath;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (s_Path == null && !s_CleanupRegistered)
                {
                    s_CleanupRegistered = true;
                    AppDomain.CurrentDomain.ProcessExit += (sender, args) => DeleteDefaultFolder();
                }
                return path;
            }
            set
            {
                s_Path = value;
            }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static void OpenURL(string url)
        {
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }

        internal static void ResetDataPath()
        {
            s_Path = null;
            if (!Directory.Exists(s_DefaultPath))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(s_DefaultPath))
            {
                File.Delete(file);
            }
            foreach (string dir in Directory.GetDirectories(s_DefaultPath))
            {
                Directory.Delete(dir, true);
            }
        }

        private static void DeleteDefaultFolder()
        {
            try
            {
                if (Directory.Exists(s_DefaultPath))
                {
                    Directory.Delete(s_DefaultPath, true);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
