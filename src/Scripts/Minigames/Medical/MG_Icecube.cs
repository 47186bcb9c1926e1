/*
 * Moves a pivot left and right under horizontal input with damped velocity. A coroutine waits for
 * a down press and then releases the ice cube as a dynamic body. The release gives it an impulse
 * taken from the pivot's current velocity.
 */
using Rewired;
using System.Collections;
using UnityEngine;

public class MG_Icecube : MonoBehaviour {
    [SerializeField] float _swayLerp = 12f;
    [SerializeField] Vector2 _movementAxis = Vector2.one;

    [SerializeField] Transform _pivot;
    [SerializeField] float _speed, _dampen;
    [SerializeField] SwayScript _sway;

    [Space]
    [SerializeField] Rigidbody2D _iceRB;
    [SerializeField] float _velIncrease;

    [SerializeField] SoundManagerScript _snd;
    [SerializeField] Squishy3D _squish;

    Vector3 _vel;
    Player _player;

    private void Start() {
        _player = ReInput.players.GetPlayer(0);

        StartCoroutine(IcecubeCor());
    }

    private void Update() {
        if (!MicrogameController.Instance.IsGameBusy())
            return;
    }

    private void FixedUpdate() {
        if (!MicrogameController.Instance.IsGameBusy())
            return;

        // Normalizing drops the stick's magnitude, so any horizontal input gives full acceleration
        // in one direction.
        Vector3 accel = new Vector3(_movementAxis.x * _player.GetAxisRaw("Move Horizontal"), 0).normalized;
        _vel += accel * _speed * MicrogameController.deltaTime;
        _vel = Vector3.Lerp(_vel, Vector3.zero, _dampen * MicrogameController.deltaTime);

        _pivot.position += _vel * MicrogameController.deltaTime;
    }

    IEnumerator IcecubeCor() {
        yield return new WaitUntil(() => MicrogameController.Instance.IsGameBusy());
        while(MicrogameController.Instance.IsGameBusy()) {
            // Only waits for the down press while the ice is not already dynamic. Once released it
            // stays dynamic in the code shown, so the loop does not fire again.
            yield return new WaitUntil(()=> _player.GetNegativeButtonDown("Move Vertical") && _iceRB.bodyType != RigidbodyType2D.Dynamic);

            // Reparenting to this object detaches the ice from wherever it hung, before the
            // physics body is turned on.
            _iceRB.transform.parent = transform;
            _iceRB.bodyType = RigidbodyType2D.Dynamic;

            // The throw carries the pivot's current velocity, scaled by _velIncrease.
            _iceRB.AddForce(_vel * _velIncrease, ForceMode2D.Impulse);

            _snd.PlaySound("drop");
            _squish.Squish();
        }
    }
}
