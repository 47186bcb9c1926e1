/*
 * Runs an inspection game in which the player drag-rotates a model until a clue sparkle faces the
 * camera near the model's centre. The clue is the one whose message matches the controller's
 * current message. Update eases a 0..1 zoom value from how visible and central the sparkle is.
 * That value drives the magnifier, sparkle scale, camera push and sway, and a win is declared when
 * it passes _accuracy. FixedUpdate fades a looping zoom sound in while dragging changes the zoom
 * quickly.
 */
using Rewired;
using UnityEngine;
using System.Linq;

public class MG_Inspect : MonoBehaviour {
    [System.Serializable] class InspectClue {
        public string message;
        public GameObject model;
        public Transform sparklePivot;
    }

    [SerializeField] InspectClue[] _inspectClues;

    [SerializeField][Space] Transform _modelPivot;
    [SerializeField] float _rotateSpeed;

    [SerializeField] Transform _sparkle;

    [SerializeField] LayerMask _microgameLayer;
    [SerializeField] Transform _cam;
    [SerializeField] MeshRenderer _magnifyRend;

    [SerializeField] float _maxDistance;
    [SerializeField][Range(0,1)] float _accuracy;

    [SerializeField] SwayScript _sparkleSway;
    [SerializeField] SpriteRenderer _sparkleRend;
    [SerializeField] Squishy3D _sparkleSquish;

    [SerializeField] float _soundCutoff;

    InspectClue _currentClue;
    Player _player;
    Material _mat;

    bool _drag;

    float _zoomValue, _prevValue;

    AudioSource _zoomLoop;
    float _defaultVolume;

    private void Start() {
        // First throws if no clue's message matches the current microgame message.
        _currentClue = _inspectClues.First(x => x.message == MicrogameController.MicroGameMessage);
        _currentClue.model.SetActive(true);

        _sparkle.transform.position = _currentClue.sparklePivot.position;

        _player = ReInput.players.GetPlayer(0);

        // Working on a copy of the material keeps magnification changes off the shared material.
        _mat = new Material(_magnifyRend.material);
        _magnifyRend.material = _mat;

        _zoomLoop = SoundManagerScript.Instance.GetSourceWithName("zoom").First();
        _defaultVolume = _zoomLoop.volume;
        // The loop starts muted and is only faded in by FixedUpdate while dragging changes the
        // zoom.
        _zoomLoop.volume = 0;
        SoundManagerScript.Instance.PlaySound("zoom", true);
    }


    private void Update() {
        _sparkle.transform.position = _currentClue.sparklePivot.position;

        if (MicrogameController.Instance.IsGameBusy()) {
            // Dragging starts only when the cursor is over no target.
            if (MicrogameController.Instance.Cursor.CurrentTarget == null && _player.GetButtonDown("Mouse Click")) {
                Debug.Log("Mouse Clicked");
                _drag = true;
            }
            if (_drag) {
                if (_player.GetButtonUp("Mouse Click")) {
                    Debug.Log("Mouse Unclicked");
                    _drag = false;
                }
                else if (_player.GetAxisRaw("Mouse Vertical") != 0 || _player.GetAxisRaw("Mouse Horizontal") != 0) {
                    _modelPivot.Rotate(new Vector3(_player.GetAxisRaw("Mouse Vertical"), -_player.GetAxisRaw("Mouse Horizontal")) * _rotateSpeed);
                }
                else {
                    // While dragging with no mouse movement, the movement axes rotate the model
                    // instead.
                    _modelPivot.Rotate(new Vector3(_player.GetAxisRaw("Move Vertical"), -_player.GetAxisRaw("Move Horizontal")) * _rotateSpeed);
                }
            }

            // The target is 0 when a ray from the sparkle toward the camera hits the microgame
            // layer. Otherwise it is 1 minus the sparkle's 2D distance from the model pivot over
            // _maxDistance, clamped to 0..1, so distance 0.5 with max 2 gives 0.75.
            _zoomValue = Mathf.Lerp(_zoomValue, Physics.Raycast(_sparkle.transform.position, _cam.position - _sparkle.transform.position, 99, _microgameLayer) ? 0 : 1 - Mathf.Clamp(Vector2.Distance(_sparkle.transform.position, _modelPivot.transform.position) / _maxDistance, 0, 1), 10f * Time.deltaTime);            

            // The second test demands the sparkle be nearer the camera than the model pivot, so a
            // sparkle on the far side can't win.
            if (_zoomValue > _accuracy && Vector3.Distance(_cam.transform.position,_sparkle.transform.position) < Vector3.Distance(_cam.transform.position, _modelPivot.transform.position)) {
                _sparkleRend.color = Color.blue;

                _sparkleSquish.Squish();
                SoundManagerScript.Instance.PlaySoundSimple("rightangle");

                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0, 1f, "");
                // Setting 2 makes the unclamped lerps below overshoot: magnification 1.7, sparkle
                // scale 3.8, camera push 4 and sway 5.5. Once the game stops, FixedUpdate eases
                // the value back toward 1.
                _zoomValue = 2f;
            }           
        }

        // These run every frame, busy or not, so the end-of-game easing of _zoomValue is still
        // shown.
        _mat.SetFloat("_Magnification", Mathf.LerpUnclamped(1.1f, 1.4f, _zoomValue));
        _sparkle.transform.localScale = Vector3.one * Mathf.LerpUnclamped(0.2f, 2f, _zoomValue);

        _cam.localPosition = Vector3.forward * Mathf.LerpUnclamped(0, 2f, _zoomValue);

        _sparkleSway.TotalScale = Mathf.LerpUnclamped(0.5f, 3f, _zoomValue);
    }

    private void FixedUpdate() {
        if(!MicrogameController.Instance.IsGameBusy()) {
            _zoomValue = Mathf.Lerp(_zoomValue, 1f, 5f * Time.deltaTime);
            _sparkleRend.color = Color.Lerp(_sparkleRend.color, Color.white, 2f * Time.deltaTime);
            SoundManagerScript.Instance.StopSound("zoom");
            return;
        }

        bool dif = false;
        // The sound only swells when the zoom changed by more than _soundCutoff since the last
        // fixed step while dragging.
        if(_drag && Mathf.Abs(_zoomValue - _prevValue) > _soundCutoff) {
            dif = true;
        }
        _zoomLoop.volume = Mathf.Lerp(_zoomLoop.volume, dif ? _defaultVolume : 0, 6f * Time.deltaTime);

        _prevValue = _zoomValue;
    }

}
