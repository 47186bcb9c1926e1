/*
 * Decides an ice-cube drop game. Entering a trigger whose name contains "drink" wins the game,
 * touching a "glass" collider plays a clink once, and falling below y = -8 while the game is busy
 * loses it.
 */
using UnityEngine;

public class MG_icecube_cube : MonoBehaviour
{
    [SerializeField] SoundManagerScript _snd;

    bool _didGlassSound;

    void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        if (transform.position.y < -8)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("ontrigger");
        if (collision.name.Contains("drink"))
        {
            // The flag is set here too, so no glass clink plays once the cube is in the drink.
            _didGlassSound = true;
            _snd.PlaySound("water");
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.name.Contains("glass") && !_didGlassSound)
        {
            _didGlassSound = true;
            _snd.PlaySound("glass");
        }
    }
}
