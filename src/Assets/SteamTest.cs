/*
 * Registers Steam overlay and player-count result handlers when the component is enabled, and logs
 * the user's persona name at start. Every entry point does nothing unless SteamManager reports
 * Steam as initialized.
 */
using UnityEngine;
using Steamworks;

public class SteamTest : MonoBehaviour
{
	protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

	private CallResult<NumberOfCurrentPlayers_t> m_NumberOfCurrentPlayers;

	private void OnEnable()
	{
		if (!SteamManager.Initialized)
			return;


		m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

        m_NumberOfCurrentPlayers = CallResult<NumberOfCurrentPlayers_t>.Create(OnNumberOfCurrentPlayers);
    }

	private void Start()
	{
		if (!SteamManager.Initialized)
			return;

		string name = SteamFriends.GetPersonaName();
		Debug.Log(name);
	}

	private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
	{
		// m_bActive is a byte flag, and any nonzero value means the overlay opened.
		if (pCallback.m_bActive != 0)
		{
			Debug.Log("Steam Overlay has been activated");
		}
		else
		{
			Debug.Log("Steam Overlay has been closed");
		}

	}

	private void OnNumberOfCurrentPlayers(NumberOfCurrentPlayers_t pCallback, bool bIOFailure)
	{

		// The result counts as a failure when Steam reports anything other than 1 for success or
		// the request hit an I/O failure, so m_cPlayers is logged only when both checks pass.
		if ((pCallback.m_bSuccess != 1) || bIOFailure)
		{
			Debug.Log("There was an error retrieving the NumberOfCurrentPlayers.");
			return;
		}

		Debug.Log("The number of players playing your game: " + pCallback.m_cPlayers);
	}

}
