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

    // Host handle (stand-in only): the player opens or closes the Steam overlay.
    public static void HostOverlay(bool active)
    {
        foreach (Steamworks.Callback callback in Steamworks.Callback.s_Registered.ToArray())
        {
            callback.Dispatch(new Steamworks.GameOverlayActivated_t { m_bActive = (byte)(active ? 1 : 0) });
        }
    }

    internal static void ResetState()
    {
        Steamworks.Callback.s_Registered.Clear();
        Steamworks.SteamUserStats.ResetState();
    }
}
