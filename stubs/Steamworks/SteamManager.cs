// Stand-in for the Steamworks.NET SteamManager script (Steam is not available here): initialized only when the host starts it.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; internal set; }

    // Host handle (stand-in only): behave as if Steam started, logged in as personaName.
    public static void HostStart(string personaName = "Player")
    {
        Initialized = true;
        Steamworks.SteamFriends.PersonaName = personaName;
    }

    internal static void ResetState()
    {
        Steamworks.SteamUserStats.ResetState();
    }
}
