/*
 * Flappy-style control for a crow. Each vertical press sets an upward velocity, gravity lowers
 * that velocity every frame, and each physics step adds it to the position. Touching an object
 * whose name contains "Lady" loses; touching the one named "Pomegranate" wins.
 */
using UnityEngine;

public class MG_TempleSour_Crow : MonoBehaviour
{
    [SerializeField] SoundManagerScript _snd;
    [SerializeField] Squishy3D _squish;
    [SerializeField] AnimatedScript _anim;
    [Space]
    [SerializeField] Squishy3D _fruitSquish;
    [Space]
    [SerializeField] float _velAdd;
    [SerializeField] float _fallSpeed;

    Rewired.Player _player;
    float _yVel;

    private void Start()
    {
        _player = Rewired.ReInput.players.GetPlayer(0);
        MoveCrowUp();
        // Overrides the velocity that MoveCrowUp just set, so the opening lift is twice a normal
        // flap.
        _yVel = _velAdd * 2f;
        _anim.PlayAnimation("idle", true);
    }

    private void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        if (_player.GetButtonUp("Move Vertical"))
        {
            _anim.PlayAnimation("idle", true);
        }

        if(_player.GetButtonDown("Move Vertical"))
        {
            MoveCrowUp();
            // Returning here skips gravity on the flap frame, so that frame keeps exactly _velAdd.
            return;
        }

        _yVel -= MicrogameController.deltaTime * _fallSpeed;
    }
    void MoveCrowUp()
    {
        Debug.Log("moving crow up");
        _yVel = _velAdd;
        _squish.Squish();
        _anim.PlayAnimation("move", true);
        _snd.PlaySoundSimple("fly");
    }

    private void FixedUpdate()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        // _yVel is added raw, not scaled by time, so it acts as a distance per physics step.
        transform.position += new Vector3(0f, _yVel);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        // Every trigger squishes the crow, including triggers that match neither name.
        _squish.Squish(0.4f, 15f, 2f);
        if (collision.name.Contains("Lady"))
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
            _snd.PlaySoundSimple("loss");
        }
        else if(collision.name == "Pomegranate")
        {
            _snd.PlaySoundSimple("win");
            _fruitSquish.Squish();
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }
    }
}
