/*
 * Ends the microgame as won whenever HitFlower is called.
 */
using UnityEngine;

public class MG_TempleSour : MonoBehaviour
{
    public void HitFlower()
    {
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
    }
}
