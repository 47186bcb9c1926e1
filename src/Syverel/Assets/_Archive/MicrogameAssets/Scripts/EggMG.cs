/*
 * Runs an egg-cracking round. The horizontal axis tilts a pan. Pressing vertical bumps the pan,
 * and while the egg is in range it also launches the egg along the pan's up direction and advances
 * the crack sprite. Range triggers call OnEggInRange and OnEggOutOfRange, and OutOfRange loses.
 * Reaching the last crack sprite wins and shows the yolk.
 */
using UnityEngine;
using Rewired;
using MyBox;

public class MG_Egg : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;

    [Space]
    [SerializeField] private float _force;
    [SerializeField] private float _panUp;
    [SerializeField] private float _panDampen;
    [SerializeField] private Transform _panPivot;
    [SerializeField] private Transform _panRend;
    [SerializeField] private float _angle;
    [SerializeField] private Rigidbody2D _egg;
    [SerializeField] private Vector2 _torqueRange;
    [SerializeField] private SpriteRenderer _rend;
    [SerializeField] private Sprite[] _crackSprites;
    [SerializeField] private Squishy3D _eggSquish;
    [SerializeField] private Transform _yolk;
    [SerializeField] private float _destabilizeValue;

    [SerializeField] private AudioSource _rollLoop;

    private Player _player;

    private bool _eggInRange;

    private int _eggSpriteIndex;

    private bool _playedLandSound;

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        _snd.PlaySound("roll", true);
        _rollLoop.volume = 0f;
    }

    private void FixedUpdate()
    {
        if(_yolk.gameObject.activeSelf) _yolk.transform.localScale = Vector3.Lerp(_yolk.transform.localScale, Vector3.one, 6f * Time.deltaTime);
        // Full right input tilts the pan to -_angle degrees around z; releasing the axis eases it
        // back to level.
        _panPivot.localRotation = Quaternion.Lerp(_panPivot.localRotation, Quaternion.Euler(Vector3.forward * -(_player.GetAxisRaw("Move Horizontal") * _angle)), 5f * MicrogameController.deltaTime);
        _panRend.localPosition = Vector3.Lerp(_panRend.localPosition, Vector3.zero, _panDampen * MicrogameController.deltaTime);

        // Volume is one hundredth of the absolute angular velocity, clamped to 0 to 1. For
        // example, 50 degrees per second gives 0.5 and 100 or more gives 1. It fades out while the
        // egg is out of range.
        _rollLoop.volume = Mathf.Lerp(_rollLoop.volume, (_eggInRange) ? Mathf.Clamp01(Mathf.Abs(_egg.angularVelocity) * 0.01f) : 0f, 10f * Time.deltaTime);
    }

    private void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        if (_player.GetButtonDown("Move Vertical"))
        {
            if(_eggInRange)
            {
                _eggSpriteIndex++;
                _snd.PlaySound("crack");

                // With four sprites, the third in-range press reaches index 3 and wins; the index
                // is then held at the last sprite.
                if (_eggSpriteIndex >= (_crackSprites.Length - 1))
                {
                    MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 1f, 0f);
                    _eggSpriteIndex = _crackSprites.Length - 1;
                    _yolk.gameObject.SetActive(true);
                    _eggSquish.Squish(0.6f,15f, 3f);
                    _snd.PlaySound("land");
                }
                else
                {
                    _snd.PlaySound("jump");
                    _eggSquish.Squish();
                }

                _rend.sprite = _crackSprites[_eggSpriteIndex];
                // Cleared so each landing allows only one crack; the egg must re-enter range
                // before the next one.
                _eggInRange = false;

                if(_eggSpriteIndex == 1 && _player.GetAxisRaw("Move Horizontal") == 0f)
                {
                    // Only after the first crack with no horizontal input. Pushes the egg toward x
                    // = 0 in proportion to its distance and adds spin. Example: at x = 2 it pushes
                    // left by 2 times _destabilizeValue.
                    _egg.AddForce(Vector3.right * -_egg.transform.position.x * _destabilizeValue, ForceMode2D.Impulse);
                    _egg.AddTorque(-10f, ForceMode2D.Impulse);
                }

                _playedLandSound = false;

                _egg.AddForce(_panRend.transform.up * _force, ForceMode2D.Impulse);
            }

            // The pan bumps up on every press, in range or not, and FixedUpdate eases it back
            // down.
            _panRend.localPosition = _panUp * Vector2.up;
        }
    }

    public void OnEggInRange()
    {
        _eggInRange = true;
    }

    public void OnEggOutOfRange()
    {
        _eggInRange = false;
    }

    public void OutOfRange()
    {
        if(MicrogameController.Instance.IsGameBusy())
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost, false, 0f, 1f);
        }
    }
}
