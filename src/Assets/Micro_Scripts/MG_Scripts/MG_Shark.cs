/*
 * Drives the shark side of a fish-eating microgame. OnChomp eats the fish on a given collider if
 * it is still alive, with sound, squish and screen shake. FixedUpdate sets the game won once every
 * fish in _fishes is dead, and loops the move sound while a direction is held. With an empty
 * _fishes array, All is true, so the game is won on the first step.
 */
using System.Linq;
using UnityEngine;
using Rewired;
using static MicrogameController;

public class MG_Shark : MonoBehaviour
{
    private Player _player;

    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private Squishy3D _squish;

    [SerializeField]
    private MG_Shark_Fish[] _fishes;

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
    }

    public void OnChomp(Collider2D fiish)
    {
        var fish = fiish.GetComponent<MG_Shark_Fish>();

        // The Dead check keeps an eaten fish from being eaten again and replaying the effects.
        if (fish && !fish.Dead)
        {
            _snd.PlaySound("eat");
            _squish.Squish();
            fish.Eat();
            Instance.ScreenShake.Shake(0.1f, 6);
        }
    }

    private void FixedUpdate()
    {
        if (_fishes.All(x => x.Dead))
        {
            Instance.SetGameState(GameState.Won);
        }

        // Axis values are truncated to int, so only a fully pushed axis counts as movement.
        var direction = new Vector2((int)_player.GetAxisRaw("Move Horizontal"), (int)_player.GetAxisRaw("Move Vertical"));

        if (direction.magnitude > 0)
        {
            _snd.PlaySound("move", true);
        }
        else
        {
            _snd.StopSound("move");
        }
    }
}
