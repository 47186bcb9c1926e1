/*
 * Moves a fist pivot to a left or right hit point, tilted by ±_hitAngle, while the matching drum
 * button is held, and eases it back to rest when neither button is held.
 */
using UnityEngine;
using Rewired;

public class KarateFist : MonoBehaviour
{
    [SerializeField] Transform _pivot;
    [SerializeField] Transform _leftHit;
    [SerializeField] Transform _rightHit;
    [SerializeField] float _hitAngle;
    [Space]
    [SerializeField] float _punchSpeed;
    Vector3 _originalPos;
    Vector3 _targetPos;
    float _targetAngle;
    Player _player;

    void Start() {
        _player = ReInput.players.GetPlayer(0);
        _originalPos = _pivot.position;
        _targetPos = _originalPos;
        _targetAngle = 0;
    }

    // Update is called once per frame
    void Update() {
        if (_player.GetButtonDown("Drum Left")) {
            _targetPos = _leftHit.position;
            _targetAngle = _hitAngle;
        } else if (_player.GetButtonDown("Drum Right")) {
            _targetPos = _rightHit.position;
            _targetAngle = -_hitAngle;
        }
        // When both buttons are held, the side pressed most recently wins; only releasing both
        // restores the rest pose.
        if (!_player.GetButton("Drum Left") && !_player.GetButton("Drum Right")) {
            _targetPos = _originalPos;
            _targetAngle = 0;
        }
    }

    private void FixedUpdate() {
        // Each physics step covers a fraction of the remaining distance, using the microgame's
        // time step rather than Unity's.
        _pivot.position = Vector3.Lerp(_pivot.position, _targetPos, _punchSpeed * MicrogameController.deltaTime);
        _pivot.rotation = Quaternion.Lerp(_pivot.rotation, Quaternion.Euler(new Vector3(0, 0, _targetAngle)), _punchSpeed * MicrogameController.deltaTime);
    }
}
