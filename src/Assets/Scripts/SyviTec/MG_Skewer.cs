/*
 * Moves a skewer sideways with player input, thrusts it down on a down press, and counts the
 * eyeballs it touches, winning at three. Update runs only while the microgame is busy. Movement
 * handles the drift and the vertical ease, and MovingDown briefly swaps the vertical target. Each
 * trigger hit raises the eyeball count and fills the sprite stack that UpdateSkewer shifts.
 */
using System.Collections;
using UnityEngine;
using Rewired;
using System.Collections.Generic;

public class MG_Skewer : MonoBehaviour {
    [SerializeField] private SoundManagerScript _snd;
    [Space]
    [SerializeField] private float _speed;
    [SerializeField] private float _dampen;
    [SerializeField] private SwayScript _sway;
    [SerializeField] private float _swayLerp = 12;
    [SerializeField] private Squishy3D _squish;

    [SerializeField] private float _clampX;

    [Space]
    [SerializeField] private float _downY;
    [SerializeField] private float _skewSpeed;

    [Space]
    [SerializeField] private List<GameObject> _eyeballSprites = new List<GameObject>();
    
    /// <summary>
    /// Horizontal velocity. It keeps drifting after input stops until damping wears it down.
    /// </summary>
    private Vector3 _vel;

    /// <summary>
    /// Height that Movement eases toward. MovingDown sets it to _downY and then back to _yOrigin.
    /// </summary>
    private float _yTarget;
    private float _yOrigin;

    private Player _player;

    private int _totalEyeballs = 0;

    private bool _down;

    void Start() {
        _player = ReInput.players.GetPlayer(0);
        _yTarget = transform.position.y;
        _yOrigin = _yTarget;
    }
    void Update() {
        if (!MicrogameController.Instance.IsGameBusy()) return;

        Movement();
        if (_player.GetNegativeButtonDown("Move Vertical")) StartCoroutine(MovingDown());

        if (_totalEyeballs >= 3) MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
    }

    private void Movement() {
        if (!_down) {
            Vector3 move = new Vector3(_player.GetAxisRaw("Move Horizontal"), 0).normalized;
            _vel += move * _speed * MicrogameController.deltaTime;
            // Acts as friction: a Lerp to zero keeps (1 - _dampen*dt) of the speed, so _dampen 5
            // at dt 0.02 leaves 90% each frame.
            _vel = Vector3.Lerp(_vel, Vector3.zero, _dampen * MicrogameController.deltaTime);
        
            transform.position += _vel * MicrogameController.deltaTime;

            // move is normalized, so the sway eases toward 1 while a direction is held and toward
            // 0 otherwise.
            _sway.TotalScale = Mathf.Lerp(_sway.TotalScale, move.magnitude, _swayLerp * MicrogameController.deltaTime);
        }

        // Runs even while down, so the thrust and return still animate and x stays within
        // ±_clampX.
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, -_clampX, _clampX), 
        Mathf.Lerp(transform.position.y, _yTarget, _skewSpeed * MicrogameController.deltaTime));
    }

    private IEnumerator MovingDown() {
        _squish.Squish();
        _down = true;
        _yTarget = _downY;
        // The thrust lasts 0.1 microgame seconds, and _down locks horizontal control for that
        // time.
        yield return new WaitForMicroGameSeconds(0.1f);
        _yTarget = _yOrigin;
        _down = false;
        _squish.Squish();
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.name.Contains("eyeball")) {
            _totalEyeballs++;
            collision.gameObject.SetActive(false);

            _snd.PlaySoundSimple("skew");
            _snd.PlaySound("skew", false, 1, 0, Random.Range(-0.2f, 0.2f));

            UpdateSkewer(collision.transform);
        }
    }

    /******************************
    * Shifts the eyeball sprites along the skewer.
    *******************************/
    private void UpdateSkewer(Transform eyeballTransform) {
        // Walks from the newest slot down so each sprite copies its neighbour's rotation before
        // that neighbour is overwritten. With two eyeballs, slot 1 takes slot 0's rotation, then
        // slot 0 takes the new eyeball's.
        for (int i = _totalEyeballs-1; i >= 0; i--) {
            if (i > 0) {
                _eyeballSprites[i].transform.rotation = _eyeballSprites[i-1].transform.rotation;
                _eyeballSprites[i].SetActive(true);
            }
            else if (i == 0) {
                _eyeballSprites[i].transform.rotation = eyeballTransform.rotation;
                _eyeballSprites[i].SetActive(true);
            }
        }
    }
}
