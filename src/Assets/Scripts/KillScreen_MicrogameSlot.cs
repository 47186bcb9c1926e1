/*
 * Shows a microgame's thumbnail in a slot. When killed, it marks that microgame as killed, hides
 * the thumbnail pivot, plays an explosion and shakes the camera.
 */
using UnityEngine;
using Rewired;

public class KIllScreen_MicrogameSlot : MonoBehaviour
{
    [SerializeField] SpriteRenderer _rend;
    [SerializeField] GameObject _pivot;
    [SerializeField] GameObject _explosion;
    [SerializeField] SoundManagerScript _snd;
    MicroGame _microGame;

    public void SetMicrogame(MicroGame microGame) {
        _microGame = microGame;
        _rend.sprite = microGame.Thumbnail;
    }

    public void KillMicroGame() {
        _microGame.SetKilled(true);
        _pivot.SetActive(false);
        _explosion.SetActive(true);
        _snd.PlaySound("explosion");
        MainCameraScript.Instance.ScreenShake.Shake(-1, -1);
    }
}
