/*
 * Plays a cutting game in which the player pushes scissors along a path with horizontal input. An
 * intro coroutine first slides the scissors to a stab point and then starts the game. After that,
 * each fixed step integrates a damped velocity into the scissor progress. _progress holds the
 * furthest point cut so far. Moving past it counts as cutting, which adds extra drag that grows
 * the longer the cutting timer has run, spawns droplets and plays a cut loop. All other scissor
 * objects follow _progress, and the game is won once the scissors pass 0.9.
 */
using Rewired;
using System.Collections;
using UnityEngine;

public class MG_HotDog : MonoBehaviour {
    /// <summary>
    /// A moving piece with its waypoints; Init must run before the game loop so startPos holds its
    /// resting position.
    /// </summary>
    [System.Serializable] class ScissorObject {
        public Transform transf;
        public Transform[] positions;
        [HideInInspector] public Vector3 startPos;

        public void Init() {
            startPos = transf.position;
        }
    }

    [SerializeField] float _speed, _dampen;

    [SerializeField] Vector2 _cutDampenRange;
    [SerializeField] float _maxTimePerCut;

    [Header("ref")]
    [SerializeField] SoundManagerScript _snd;
    [SerializeField] ScissorObject _scissor;
    [SerializeField] ScissorObject[] _scissorObjects;
    [SerializeField] Transform _lacMask, _lacMaskTarget, _scissorTarget;
    [SerializeField] SwayScript _scissorSway;
    [SerializeField] SpriteRenderer _scissorRend;
    [SerializeField] Sprite _scissorBloody;

    [SerializeField] int _dropletFreq;

    [SerializeField] float _dropletRange;
    [SerializeField] GameObject _dropletPrefab;
    [SerializeField] Transform _dropletSpawn;

    bool _startGame, _stab, _wound;
    float _scissorProgress;

    Player _player;
    float _vel;

    float _progress;

    float _cuttingTimer;

    int _timer;
    bool _playingCutLoop;

    private void Start() {
        _player = ReInput.players.GetPlayer(0);
        _scissorObjects.ForEach(x => x.Init());

        StartCoroutine(IntroCor());
    }

    /// <summary>
    /// The game is held until the stab has played out, since FixedUpdate only drives progress once
    /// _startGame is set.
    /// </summary>
    IEnumerator IntroCor() {
        yield return new WaitForSeconds(1f);
        _stab = true;

        yield return new WaitForSeconds(0.3f);

        _scissorRend.sprite = _scissorBloody;
        MicrogameController.Instance.ScreenShake.Shake(0.2f, 12f);
        // Starts the cut mark slightly above zero so the other pieces begin a little way along
        // their motion.
        _progress = 0.1f;
        _startGame = true;
        _snd.PlaySound("hit");

        yield return new WaitForSeconds(0.2f);

    }

    private void FixedUpdate() {
        if (!MicrogameController.Instance.IsGameBusy())
            return;

        if(_startGame) {
            MoveScissorProgress();

            _scissor.transf.position = GetLerpedIndexPos(_scissor.positions, _scissorProgress);

            foreach (var item in _scissorObjects) {
                if (item.positions.Length > 1) {
                    item.transf.position = GetLerpedIndexPos(item.positions, _progress);
                }
                else {
                    item.transf.position = Vector3.Lerp(item.startPos, item.positions[0].position, _progress);
                }
            }
        }
        else {
            // Before the game starts the scissors ease toward the stab target each step, and the
            // mask follows once _wound is set.
            if(_stab) {
                _scissor.transf.transform.position = Vector3.Lerp(_scissor.transf.position, _scissorTarget.position, 6f * Time.deltaTime);
            }
            if(_wound) {
                _lacMask.transform.position = Vector3.Lerp(_lacMask.transform.position, _scissorTarget.position, 10f * Time.deltaTime);
            }
        }
    }

    void MoveScissorProgress() {
        _vel += _player.GetAxisRaw("Move Horizontal") * _speed * MicrogameController.deltaTime;
        _vel = Mathf.Lerp(_vel, 0f, _dampen * MicrogameController.deltaTime);

        // Predicts this step's progress so the cutting checks below can react before the position
        // is committed.
        float check = _scissorProgress + _vel * MicrogameController.deltaTime;

        // The timer rises while cutting up to _maxTimePerCut and otherwise falls three times as
        // fast.
        if (check >= _progress && _cuttingTimer < _maxTimePerCut) {
            _cuttingTimer += Time.deltaTime;
        } 
        else if(_cuttingTimer > 0) {
            _cuttingTimer -= Time.deltaTime * 3;
        }
        if (check <= _progress) {
            _snd.StopSound("cutloop");
            _playingCutLoop = false;
        }

        if (check >= _progress) {
            // While cutting, the drag moves from the x toward the y of _cutDampenRange as the
            // timer fills.
            _vel = Mathf.Lerp(_vel, 0f, Mathf.Lerp(_cutDampenRange.x, _cutDampenRange.y, _cuttingTimer / _maxTimePerCut) * MicrogameController.deltaTime);
        }

        _scissorProgress += _vel * MicrogameController.deltaTime;

        if(_scissorProgress >= 1f) {
            _scissorProgress = 1f;
            _vel = 0f;
        }
        
        if(_scissorProgress < 0f) {
            _scissorProgress = 0f;
            _vel = 0f;
        }

        if (_scissorProgress > 0.9f) {
            _snd.StopSound("cutloop");
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0f, 1f, "");
        }   

        // The sway fades out when the scissors are behind the cut or the stick is not pushed
        // right, and otherwise shrinks from 1 toward 0.2 as the cutting timer fills.
        _scissorSway.TotalScale = Mathf.Lerp(_scissorSway.TotalScale, _scissorProgress < _progress || _player.GetAxisRaw("Move Horizontal") <= 0 ? 0 : Mathf.Lerp(1, 0.2f, _cuttingTimer / _maxTimePerCut), 6f * Time.deltaTime);

        _timer++;

        // Only moving beyond the furthest cut raises the cut mark. Droplets and the cut loop play
        // only while the timer is more than one second below its limit. _timer counts fixed steps,
        // so droplets appear every _dropletFreq steps.
        if (_scissorProgress > _progress) {
            if (_cuttingTimer < _maxTimePerCut - 1) {
                if (_timer % _dropletFreq == 0) {
                    Instantiate(_dropletPrefab, _dropletSpawn.position + new Vector3(Random.Range(-_dropletRange, _dropletRange), Random.Range(-_dropletRange, _dropletRange)), Quaternion.identity, transform);
                    _snd.PlaySound("drop");
                }
                if (!_playingCutLoop) {
                    _snd.PlaySound("cutloop");
                }
                _playingCutLoop = true;
            }

            _progress = _scissorProgress;
        }
    }

    Vector3 GetLerpedIndexPos(Transform[] positions, float progress) {
        // Spreads progress over Length segments: with 4 points and progress 0.6, prog is 2.4, so
        // the result lies between points 2 and 3 at 0.4. With progress 0.8 there is no next point
        // and point 3 is returned.
        float prog = progress * positions.Length;
        if((int)prog + 1 < positions.Length) {
            return Vector3.Lerp(positions[(int)prog].position, positions[(int)prog + 1].position, prog % 1);
        }
        else {
            return positions[(int)prog].position;
        }
    }

}
