/*
 * Runs the intro scene: a TV drops onto the set, then the player orbits and zooms around it with
 * the move axes. Once the view is fully zoomed in and facing the screen, a microgame starts on the
 * TV. IntroCor stages the fall and hands over control. FixedUpdate turns input into _angleZoom,
 * drives the drone volume and movement sounds, and checks the start condition. PlayCor plays the
 * microgame, replays it after a first-attempt loss until it is won, records the intro as played
 * and loads the title screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;


public class IntroTVScript : MonoBehaviour {
    [SerializeField] float _minForceToSquish;
    [SerializeField] Squishy3D _squish;
    [SerializeField] Rigidbody _rb;
    [SerializeField] Transform _orbit;
    [SerializeField] Vector2 _speed;
    [SerializeField] Transform _orbitCenter;
    [SerializeField] float _orbitYPos;
    [SerializeField] Vector2 _orbitLimits;
    [SerializeField] CameraTarget _orbitCamTarget;
    [SerializeField] CameraTarget _camTarget;
    [SerializeField] MeshRenderer _tvRend;
    [SerializeField] Material _gameMat;
    [SerializeField] MicroGame _microGame;
    [SerializeField] SpriteRenderer[] _controlsRend;
    [SerializeField] GameObject _lights;
    Vector2 _vel;
    Player _player;
    [SerializeField] Transform _tvForward;
    [SerializeField] Transform _camForward;
    [SerializeField] CameraTarget _zoomOutTarget;
    [SerializeField] SoundManagerScript _snd;
    [SerializeField] AudioSource _drone;
    float _startDroneVolume;
    [SerializeField] GameObject _whiteNoise;
    /// <summary>
    /// x is the yaw of the orbit pivot in degrees; y is its uniform scale, starting at 1 and
    /// clamped to 1 ± _orbitLimits.y.
    /// </summary>
    Vector2 _angleZoom;
    bool _play;
    bool _canControl;
    Vector2 _input;
    void Start() {
        _player = ReInput.players.GetPlayer(0);
        // The scene's drone volume is kept as the loudest target, and the drone starts silent.
        _startDroneVolume = _drone.volume;
        _drone.volume = 0;
        _angleZoom = new Vector2(0, 1);

        StartCoroutine(IntroCor());
    }

    IEnumerator IntroCor() {
        _lights.SetActive(false);
        // Control icons start fully transparent; FixedUpdate fades them in once _canControl is
        // set.
        _controlsRend.ForEach(x => x.color = new Color(1, 1, 1, 0));
        // The TV is held still for a second, then the rigidbody is released so it falls; impacts
        // may squish it via OnCollisionEnter.
        _rb.isKinematic = true;
        yield return new WaitForSeconds(1);
        _lights.SetActive(true);
        _rb.isKinematic = false;
        _snd.PlaySound("tv fall");
        yield return new WaitForSeconds(1);
        MainCameraScript.Instance.MoveToTarget(_orbitCamTarget, 0, 0);
        yield return new WaitForSeconds(1);
        MainCameraScript.Instance.MoveToTarget(_orbitCamTarget, 40, 40);
        _canControl = true;
        _whiteNoise.gameObject.SetActive(true);
    }

    void FixedUpdate() {
        if (_canControl) {
            Vector2 startInput = _angleZoom;
            Vector2 prevInput = _input;
            _input = _player.GetAxis2DRaw("Move Horizontal", "Move Vertical");
            // Velocity gains input scaled per axis by _speed, then decays toward zero at rate 10
            // per second, so motion eases out after the stick is released.
            _vel += Vector2.Scale(_speed, _input) * Time.deltaTime;
            _vel = Vector2.Lerp(_vel, Vector2.zero, 10 * Time.deltaTime);
            _angleZoom += _vel * Time.deltaTime;
            _angleZoom.x = Mathf.Clamp(_angleZoom.x, -_orbitLimits.x, _orbitLimits.x);
            // Example: with _orbitLimits = (60, 0.5), yaw stays within ±60 and scale within
            // 0.5..1.5.
            _angleZoom.y = Mathf.Clamp(_angleZoom.y, 1 - _orbitLimits.y, 1 + _orbitLimits.y);

            // The drone is loudest at the smallest scale and falls to 0.02 at the largest.
            // Example: with limits y = 0.5 and scale 1, InverseLerp gives 0.5, so the target is
            // halfway between 0.02 and the starting volume.
            float targetDroneVolume = Mathf.Lerp((0.02f), _startDroneVolume, 1 - Mathf.InverseLerp(1 - _orbitLimits.y, 1 + _orbitLimits.y, _angleZoom.y));
            _drone.volume = Mathf.Lerp(_drone.volume, targetDroneVolume, 5 * Time.deltaTime);


            // Movement sounds play only when input is held and actually changed the orbit, so
            // pushing against a clamp stops the loop. A one-shot plays whenever the input vector
            // changes, using the horizontal sound when there is no vertical component.
            if (startInput != _angleZoom && _input != Vector2.zero) {
                if (prevInput != _input) {
                    _snd.PlaySound(_input.y == 0 ? "move hor" : "move ver");
                }
                _snd.PlaySound("move loop", true);
            } else {
                _snd.StopSound("move loop");
            }

            _orbit.localEulerAngles = new Vector3(0, _angleZoom.x, 0);
            _orbit.localScale = Vector3.one * _angleZoom.y;
        } else {
            _drone.volume = Mathf.Lerp(_drone.volume, 0, 10 * Time.deltaTime);
        }

        // Runs whether or not the player has control, so the pivot keeps easing toward the orbit
        // center at a fixed height.
        _orbit.position = Vector3.Lerp(_orbit.position, new Vector3(_orbitCenter.position.x, _orbitYPos, _orbitCenter.position.z), 6 * Time.deltaTime);
        _controlsRend.ForEach(x => x.color = Color.Lerp(x.color, _canControl ? Color.white : new Color(1, 1, 1, 0), 10 * Time.deltaTime));

        // Starts play once the scale is at its minimum and the TV and camera forwards, flattened
        // onto the ground plane, are within 20 degrees; _play keeps this from firing again.
        if (_angleZoom.y <= 1 - _orbitLimits.y && !_play
            && Vector3.Angle(Vector3.Scale(_tvForward.forward, new Vector3(1, 0, 1)), Vector3.Scale(_camForward.forward, new Vector3(1, 0, 1))) < 20) {
            _play = true;
            StartCoroutine(PlayCor());
        }
    }
    IEnumerator PlayCor() {
        MainCameraScript.Instance.MoveToTarget(_camTarget, 10, 10);
        _canControl = false;
        _snd.StopSound("move loop");
        _whiteNoise.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        // The TV's current material is kept so it can be restored on each loss.
        var original = _tvRend.material;
        _tvRend.material = _gameMat;
        yield return MicrogameController.PlayMicroGame(_microGame, this);

        // Only a loss on the first attempt enters the retry loop. Each pass restores the TV
        // material, unloads the microgame, shakes the camera, moves back to the TV and replays,
        // until the state is Won.
        if (MicrogameController.Instance.CurrentGameState == MicrogameController.GameState.Lost) {
            do {
                _tvRend.material = original;
                yield return MicrogameController.UnLoadScene(this);
                MainCameraScript.Instance.MoveToTarget(_orbitCamTarget, 5, 5);
                MainCameraScript.Instance.ScreenShake.Shake(0.2f, 5);
                yield return new WaitForSeconds(1);
                MainCameraScript.Instance.MoveToTarget(_camTarget, 10, 10);
                yield return new WaitForSeconds(0.5f);
                _tvRend.material = _gameMat;
                yield return MicrogameController.PlayMicroGame(_microGame, this);
            } while (MicrogameController.Instance.CurrentGameState != MicrogameController.GameState.Won);
        }

        MainCameraScript.Instance.MoveToTarget(_zoomOutTarget, 1, 1);
        yield return MainCameraScript.Instance.DoTransition(3, 0, 1, 0.002f, false);

        yield return MicrogameController.UnLoadScene(this);

        // Records in the file-based prefs that the intro has been played, before the title screen
        // loads.
        FileBasedPrefs.SetString("HasPlayedIntro", "true");
        SceneManager.LoadScene("TitleScreen");
    }

    private void OnCollisionEnter(Collision collision) {
        // Squishes only on impacts where the TV moves at least _minForceToSquish; the comparison
        // uses speed, not force.
        if (_rb.velocity.magnitude >= _minForceToSquish) {
            _squish.Squish();
        }
    }
}
