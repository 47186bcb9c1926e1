// Stand-in for UnityEngine.Application (Unity is not available here): persistentDataPath is the folder Unity gives
// on Linux, $XDG_CONFIG_HOME (else ~/.config)/unity3d/COMPANY/PRODUCT, kept between launches; the host can set another.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        private const string CompanyName = "Melnero";
        private const string ProductName = "MicroGames";
        private static readonly string s_ResetPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
        private static string s_Path;
        private static bool s_CleanupRegistered;

        public static string persistentDataPath
        {
            get
            {
                // ApplicationData is $XDG_CONFIG_HOME, else ~/.config, on Linux.
                string path = s_Path ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", CompanyName, ProductName);
                Directory.CreateDirectory(path);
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

        // Host.Reset: an empty temporary folder of the process's own (deleted at exit), so no test reads or writes the user's save.
        internal static void ResetDataPath()
        {
            s_Path = s_ResetPath;
            if (Directory.Exists(s_ResetPath))
            {
                Directory.Delete(s_ResetPath, true);
            }
            if (!s_CleanupRegistered)
            {
                s_CleanupRegistered = true;
                AppDomain.CurrentDomain.ProcessExit += (sender, args) => DeleteResetFolder();
            }
        }

        private static void DeleteResetFolder()
        {
            try
            {
                if (Directory.Exists(s_ResetPath))
                {
                    Directory.Delete(s_ResetPath, true);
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
