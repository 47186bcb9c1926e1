/*
 * Ends the microgame as lost when an object named exactly "crow" enters this trigger.
 */
using UnityEngine;

public class MG_TempleSour_Lady : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.name == "crow")
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
    }
}
