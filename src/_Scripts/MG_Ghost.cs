/*
 * Runs a grid-hopping chase. Each fresh directional press moves a target point by one hop, and the
 * pawn eases toward it. After 1.5 s the ghost begins chasing, steering at a limited turn rate
 * toward one of the three target transforms nearest the pawn, with its speed ramping up.
 * OnTouchGhost ends the game as Lost.
 */
using MyBox;
using System.Collections;
using System.Linq;
using UnityEngine;
using Rewired;

public class MG_Ghost : MonoBehaviour {

	[Header("Settings")]
	[SerializeField] private Vector2 _timeBetweenChangeDirectionRange;
	[SerializeField] private float _ghostSpeed;
	[SerializeField] private float _ghostTurnSpeed;
	[SerializeField] private float _speedIncrease;

	[Header("References")]
	[SerializeField] private Transform _pawn;
	[SerializeField] private Transform _ghost;
	[SerializeField] private Vector2 _edges;
	[SerializeField] private Vector2 _center;
	[SerializeField] private float _distancePerHop;
	[SerializeField] private Squishy3D _squish;
	[SerializeField] private BouncerScript _bounce;
	[SerializeField] private Transform _anglePivot;
	[SerializeField] private Transform[] _ghostTargets;
	[SerializeField] private Transform _flipPivot;
	[SerializeField] private ShakeScript[] _shakes;

	[Space]
	[SerializeField] private SoundManagerScript _snd;

	private Vector3 _targetPos;
	private bool _heldDown;

	private Vector3 _ghostTargetPos;
	private Vector2 _ghostDir;
	private bool _moveGhost;

	private float _ghostVel;

	private Player _player;
	private void Awake() {
		_player = ReInput.players.GetPlayer(0);
	}

	private void Start() {
		_targetPos = _pawn.transform.position;
		StartCoroutine(GhostCor());
		StartCoroutine(GhostSoundCor());
	}

	IEnumerator GhostSoundCor() {
		while (MicrogameController.Instance.IsGameBusy()) {
			// This uses WaitForSeconds, not the minigame wait, so the boo interval runs on Unity's
			// scaled time.
			yield return new WaitForSeconds(Random.Range(2f, 3f));
			if (MicrogameController.Instance.IsGameBusy()) {
				_snd.PlaySound("boo");
			}
		}
	}

	IEnumerator GhostCor() {
		yield return new WaitForMicroGameSeconds(1.5f);
		_moveGhost = true;
		while (MicrogameController.Instance.IsGameBusy()) {
			// Picking at random among the three nearest targets keeps the ghost near the pawn
			// without chasing it exactly.
			_ghostTargetPos = _ghostTargets.OrderBy(x => Vector2.Distance(_pawn.transform.position, x.position)).Take(3).Shuffle().First().transform.position;
			float timer = Random.Range(_timeBetweenChangeDirectionRange.x, _timeBetweenChangeDirectionRange.y);
			// A new target is chosen once the ghost is within 1 unit of the current one or the
			// random timer runs out, whichever comes first.
			while (Vector2.Distance(_ghost.transform.position, _ghostTargetPos) > 1 && timer > 0) {
				timer -= MicrogameController.deltaTime;
				yield return new WaitForFixedUpdate();
			}
		}
	}

	private void FixedUpdate() {
		if (MicrogameController.Instance.IsGameBusy()) {
			MovePawnTarget();
			_pawn.transform.localPosition = Vector3.Lerp(_pawn.transform.localPosition, _targetPos, 15 * MicrogameController.deltaTime);
			_anglePivot.localRotation = Quaternion.Lerp(_anglePivot.localRotation, Quaternion.identity, 10 * MicrogameController.deltaTime);

			if (_moveGhost) {
				// The speed ramps toward _ghostSpeed at _speedIncrease per second, so the ghost
				// starts slow.
				_ghostVel = Mathf.MoveTowards(_ghostVel, _ghostSpeed, _speedIncrease * MicrogameController.deltaTime);
				_ghost.transform.position += (Vector3)(_ghostDir.normalized * _ghostVel * MicrogameController.deltaTime);
				// The direction moves toward the desired unit vector by at most _ghostTurnSpeed
				// per second and is then renormalized, which limits how sharply the ghost can
				// turn.
				_ghostDir = Vector2.MoveTowards(_ghostDir, (_ghostTargetPos - _ghost.transform.position).normalized, _ghostTurnSpeed * MicrogameController.deltaTime).normalized;
				// Mathf.Sign returns 1 for 0, so a purely vertical heading keeps the unflipped
				// scale.
				_flipPivot.transform.localScale = new Vector3(Mathf.Sign(_ghostDir.x), 1);
			}
		}
	}

	private void MovePawnTarget() {
		// Casting to int truncates, so only a fully pushed axis of ±1 counts as a press. A value
		// such as 0.7 becomes 0.
		Vector3 inputDir = new Vector2((int)_player.GetAxisRaw("Move Horizontal"), (int)_player.GetAxisRaw("Move Vertical"));
		// The _heldDown latch allows one hop per press. It is released only when both axes read
		// zero.
		if (inputDir != Vector3.zero && !_heldDown) {
			_heldDown = true;
			Vector2 prevPos = _targetPos;
			// Horizontal wins only when it is strictly larger. A diagonal of (1, 1) therefore hops
			// vertically.
			if (inputDir.x != 0 && Mathf.Abs(inputDir.x) > Mathf.Abs(inputDir.y)) {
				_targetPos += Vector3.right * inputDir.x * _distancePerHop;
			}
			else if (inputDir.y != 0) {
				_targetPos += Vector3.up * inputDir.y * _distancePerHop;
			}
			// A hop that leaves the box is undone. For example, with _center (0, 0), _edges (3, 2)
			// and a hop of 1, x = 3 is allowed but x = 4 reverts.
			if (Mathf.Abs(_center.x - _targetPos.x) > _edges.x || Mathf.Abs(_center.y - _targetPos.y) > _edges.y) {
				_targetPos = prevPos;
			}
			else {
				_snd.PlaySound("move", delay: Random.Range(-0.1f, 0.1f));
				_bounce.Bounce();
				_squish.Squish();
				// A vertical hop always tilts the pawn -40 degrees, and a horizontal hop tilts it
				// ±40 degrees by direction. FixedUpdate eases the tilt back to upright.
				_anglePivot.localEulerAngles = inputDir.x == 0 ? Vector3.forward * -40 : Vector3.forward * inputDir.x * 40;
			}
		}
		if (inputDir == Vector3.zero) {
			_heldDown = false;
		}
	}

	public void OnTouchGhost() {
		_shakes.ForEach(x => x.Shake());
		MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
		_snd.StopSound("boo");
		_snd.PlaySound("captured");
	}

}
