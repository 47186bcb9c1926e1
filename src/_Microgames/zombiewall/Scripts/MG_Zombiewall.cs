/*
 * Runs a shooter game in which the gunner slides along a line and fires straight down at zombies
 * rising from below. A coroutine spawns random zombie prefabs and keeps fewer than five alive
 * before it spawns again. FixedUpdate turns horizontal input into damped velocity, walk sound,
 * lean and sway. Update starts a shot on the down input, and the shot coroutine casts a ray, calls
 * Shoot on any zombie it hits and freezes movement for 0.1 s.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;

public class MG_Zombiewall : MonoBehaviour
{
    [SerializeField] SoundManagerScript _snd;

    [SerializeField] Transform _gunner;
    [SerializeField] float _speed, _width;
    [SerializeField] GameObject _flash;
    [SerializeField] float _dampen;
    [SerializeField] Transform _bodyPivot;
    [SerializeField] SwayScript _sway;

    [SerializeField] GameObject[] _zombies;
    [SerializeField] LayerMask _layer;

    float _vel;
    bool _canMove = true;
    /// <summary>
    /// Non-null while a shot is in progress; Update checks it so that shots never overlap.
    /// </summary>
    Coroutine _shootCor;
    Player _player;

    List<GameObject> _spawnedZombies = new List<GameObject>();


    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
    }

    private void Start()
    {
        StartCoroutine(ZombieCor());
    }

    /// <summary>
    /// Passing true keeps each spawned zombie's world position while parenting it to this object.
    /// Destroyed zombies compare equal to null under Unity's operator, so the filter counts only
    /// live ones. The pause is 1 s after the first spawn and 2 s after every later one. When the
    /// game stops being busy the loop ends and the walk sound is cut.
    /// </summary>
    IEnumerator ZombieCor()
    {
        yield return new WaitForMicroGameSeconds(1);
        bool once = false;
        while (MicrogameController.Instance.IsGameBusy())
        {
            _spawnedZombies.Add(Instantiate(_zombies.Shuffle().First(), transform, true));
            yield return new WaitUntil(() => _spawnedZombies.Where(x=> x!=null).ToArray().Length < 5);
            yield return new WaitForMicroGameSeconds(once ? 2 : 1);
            once = true;
        }
        _snd.StopSound("walk");
    }

    void FixedUpdate()
    {
        if (MicrogameController.Instance.IsGameBusy())
        {
            // Input adds to velocity and does not set it, and it is ignored during the short shot
            // freeze. The Lerp below then decays the velocity toward zero.
            if (_canMove)
                _vel += _player.GetAxisRaw("Move Horizontal") * _speed * MicrogameController.deltaTime;

            _vel = Mathf.Lerp(_vel, 0, _dampen * Time.deltaTime);

            // The int cast truncates, so the walk sound plays only when the raw axis reaches ±1.
            // For example, (int)0.9 is 0.
            if ((int)_player.GetAxisRaw("Move Horizontal") != 0)
            {
                _snd.PlaySound("walk", true);
            }
            else
            {
                _snd.StopSound("walk");
            }
            
            var p = _gunner.position;
            p += Vector3.right * _vel  * MicrogameController.deltaTime;

            // The magnitude is clamped to [0, width] and the sign is then restored. For example,
            // with x = -7 and width 5 this gives 5 × -1 = -5.
            p.x = Mathf.Clamp(Mathf.Abs(p.x), -_width, _width) * Mathf.Sign(p.x);

            _gunner.position = p;

            _bodyPivot.localRotation = Quaternion.Lerp(_bodyPivot.localRotation, Quaternion.Euler(Vector3.forward * _player.GetAxisRaw("Move Horizontal") * 5), 20 * Time.deltaTime);
            _bodyPivot.localPosition = Vector3.Lerp(_bodyPivot.localPosition, Vector3.zero, 12 * MicrogameController.deltaTime);
           
            // Sway follows speed as a fraction of one frame's acceleration, clamped to 0..1, so
            // the gunner sways fully at speed and settles when still.
            _sway.TotalScale = Mathf.Lerp(_sway.TotalScale, Mathf.Clamp01(Mathf.Abs(_vel) / (_speed * MicrogameController.deltaTime)), 10 * MicrogameController.deltaTime);
        }
        else
        { 
            _snd.StopSound("walk");
        }
    }

    void Update()
    {
        if (MicrogameController.Instance.IsGameBusy())
        {
            if (_player.GetNegativeButtonDown("Move Vertical") && _shootCor == null)
            {
                _shootCor = StartCoroutine(ShootCor());
            }
        }
    }

    IEnumerator ShootCor()
    {        
        _snd.PlaySound("shoot");
        _flash.SetActive(true);
        _canMove = false;
        _bodyPivot.localEulerAngles += Vector3.forward * 20;
        _bodyPivot.localPosition += Vector3.up * 0.2f;

        // The ray starts 0.25 right of the gunner and runs 300 units down on _layer only;
        // OnDrawGizmos draws the same line. Only the first collider hit is used.
        var col = Physics2D.Raycast(_gunner.position + (Vector3.right * 0.25f), Vector2.down, 300, _layer).collider;

        if (col)
        {
            var zom = col.GetComponentInParent<MG_Zombiewall_Zombie>();
            zom?.Shoot();
        }
        yield return new WaitForMicroGameSeconds(0.1f);
        _flash.SetActive(false);
        _canMove = true;
        _shootCor = null;
    }


    void OnDrawGizmos()
    {
        Gizmos.DrawLine(_gunner.position + (Vector3.right * 0.25f), _gunner.position + (Vector3.right *0.25f) + (Vector3.down * 300));
    }
}
