// Stand-in for Steamworks.NET's SteamFriends (Steam is not available here): the persona name the host set.
namespace Steamworks
{
    public static class SteamFriends
    {
        internal static string PersonaName = "";

        /// <summary>
        /// Returns the host-set PersonaName, empty by default; Steamworks.NET reads the name from
        /// the running Steam client.
        /// </summary>
        public static string GetPersonaName()
        {
            return PersonaName;
        }

        internal static void ResetState()
        {
            SteamUserStats.ResetState();
        }
    }
}
