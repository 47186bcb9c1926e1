/*
 * An alarm-clock microgame. The alarm rings and shakes for one second, then stays quiet for one,
 * looping until it is stopped. While the game is running, the player steers a hand with the move
 * axes using damped velocity. Touching the alarm during play stops the ring loop and wins.
 */
using System.Collections;
using Rewired;
using UnityEngine;

public class MG_IntroAlarm : MonoBehaviour {
    [SerializeField] private ShakeScript _alarm;
    [SerializeField] private SwayScript _hand;
    [SerializeField] private float _speed;
    [SerializeField] private float _dampen;
    [SerializeField] private Squishy3D[] _squishes;
    
    [SerializeField] private SoundManagerScript _snd;

    private Coroutine _alarmCor;

    private Vector3 _vel;
    private Player _player;
    
    private void Awake() {
        _player = Rewired.ReInput.players.GetPlayer(0);
    }

    private void Start() {
        _alarmCor = StartCoroutine(AlarmCor());
    }

    private IEnumerator AlarmCor() {
        while (true) {
            _alarm.Shake(-1, -1);
            _snd.PlaySound("ring");
            yield return new WaitForMicroGameSeconds(1f);
            _snd.StopSound("ring");
            _alarm.Shake(0, -1);
            yield return new WaitForMicroGameSeconds(1f);
        }
    }

    private void FixedUpdate() {
        if (MicrogameController.Instance.IsGameBusy()) {
            // Normalizing keeps diagonals from being faster. TotalScale becomes 1 while steering
            // and 0 at rest.
            Vector3 input = new Vector3(_player.GetAxisRaw("Move Horizontal"), _player.GetAxisRaw("Move Vertical")).normalized;
            _vel += input * (_speed * MicrogameController.deltaTime);
            // Damping is applied after the push each step, so the velocity decays toward zero when
            // there is no input.
            _vel = Vector3.Lerp(_vel, Vector3.zero, _dampen * MicrogameController.deltaTime);
            _hand.transform.parent.position += _vel * MicrogameController.deltaTime;
            _hand.TotalScale = input.magnitude;
        }
    }

    public void OnTouchAlarm() {
        // The busy check keeps a touch after the game has ended from counting as a win.
        if (MicrogameController.Instance.IsGameBusy()) {
            StopCoroutine(_alarmCor);
            _squishes.ForEach((x) => x.Squish());
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
            _snd.PlaySound("halt");
            _snd.StopSound("ring");
        }
    }
}
