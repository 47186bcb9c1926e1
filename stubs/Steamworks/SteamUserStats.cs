// Stand-in for Steamworks.NET's SteamUserStats (Steam is not available here): achievements and stats kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> _achievements = new Dictionary<string, bool>();
        private static readonly Dictionary<string, int> _intStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> _floatStats = new Dictionary<string, float>();

        /// <summary>
        /// This returns at once and no UserStatsReceived_t callback follows, whereas Steam answers
        /// the request later through that callback.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            return SteamManager.Initialized;
        }

        public static bool StoreStats()
        {
            return SteamManager.Initialized;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!SteamManager.Initialized || pchName == null)
            {
                return false;
            }
            _achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        /// <summary>
        /// Any name is accepted here, whereas Steam fails for an achievement the game does not
        /// define.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            if (!SteamManager.Initialized || pchName == null)
            {
                return false;
            }
            if (!_achievements.ContainsKey(pchName))
            {
                // The notification the Steam client shows.
                UnityEngine.Debug.Log("Steam achievement unlocked: " + pchName);
            }
            _achievements[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!SteamManager.Initialized || pchName == null)
            {
                return false;
            }
            _achievements.Remove(pchName);
            return true;
        }

        /// <summary>
        /// Any name counts as a stat here, and an unset one gives 0, whereas Steam returns false
        /// for a stat the game does not define.
        /// </summary>
        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!SteamManager.Initialized || pchName == null)
            {
                return false;
            }
            _intStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            if (!SteamManager.Initialized || pchName == null)
            {
                return false;
            }
            _floatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!SteamManager.Initialized || pchName == null)
            {
                return false;
            }
            _intStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (!SteamManager.Initialized || pchName == null)
            {
                return false;
            }
            _floatStats[pchName] = fData;
            return true;
        }

        internal static void ResetState()
        {
            _achievements.Clear();
            _intStats.Clear();
            _floatStats.Clear();
            SteamFriends.PersonaName = "";
            SteamManager.Initialized = false;
        }
    }
}
