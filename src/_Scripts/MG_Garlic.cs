/*
 * Runs a block-the-vampire minigame as a cycle of coroutines. Each cycle walks the figure out at a
 * random speed to _pauseDistance, pauses, then runs to _targetDistance, which loses the game.
 * OnGarlicCol interrupts this during an approach. It freezes movement for 0.4 s and then restarts
 * the cycle, which first walks back to the start. FixedUpdate does all the moving toward
 * _targetPos, while the coroutines only change the target and the speed.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MG_Garlic : MonoBehaviour {

	[Header("references")]
	[SerializeField] private SwayScript _nosSway;
	[SerializeField] private ShakeScript _nosShake;

	[SerializeField] private Transform _pivot;
	[SerializeField] private Transform _nosferatu;
	[SerializeField] private Squishy3D _trophySquish;
	[SerializeField] private Squishy3D _garlicSquish;

	[SerializeField] private SoundManagerScript _snd;

	[Space]
	[SerializeField] private Vector2 _speedRange;
	[SerializeField] private float _pause;
	[SerializeField] private float _pauseDistance;
	[SerializeField] private float _targetDistance;

	[Space]
	[SerializeField] private Vector2 _angleRange;
	[SerializeField] private float _returnSpeed;

	[Space]
	[SerializeField] private float _runSpeed;
	[SerializeField] private Vector2 _stepOffsetRange;

	/// <summary>
	/// Each refill adds one 1 and one -1, so every pair of approaches mirrors the pivot once each
	/// way.
	/// </summary>
	private Queue<float> _signQueue = new Queue<float>();

	private Vector3 _startPos;
	private Coroutine _nosCor;
	private float _speed;
	private Vector3 _targetPos;
	/// <summary>
	/// While this is non-null, FixedUpdate stops moving the figure and zeroes its sway.
	/// </summary>
	private Coroutine _returnCol;
	/// <summary>
	/// This is true only while an approach is running, so garlic hits before the first approach or
	/// after a loss are ignored.
	/// </summary>
	private bool _canStop;
	private Coroutine _stepCor;

	void Start () {
		_startPos = _nosferatu.localPosition;
		_targetPos = _startPos;
		StartCoroutine(IntroCor());
	}

	IEnumerator IntroCor() {
		yield return new WaitForMicroGameSeconds(1);
		_nosCor = StartCoroutine(NosferatuCor());
	}


	IEnumerator NosferatuCor() {
		_targetPos = _startPos;
		// On the first cycle _speed is still 0, but the figure already sits at the start, so this
		// passes at once. After a block, _returnSpeed carries the figure back here first.
		yield return new WaitUntil(() => _nosferatu.localPosition == _targetPos);
		_canStop = true;
		_speed = Random.Range(_speedRange.x, _speedRange.y);

		_targetPos = Vector3.right * _pauseDistance;
		// Resetting the position here is possible because the wait above has already brought the
		// figure to _startPos.
		_nosferatu.localPosition = _startPos;
		_pivot.localEulerAngles = Vector3.forward * Random.Range(_angleRange.x, _angleRange.y);
		if (_signQueue.Count == 0) {
			_signQueue.Enqueue(1);
			_signQueue.Enqueue(-1);
			_signQueue.Shuffle();
		}
		_pivot.localScale = new Vector3(_signQueue.Dequeue(), 1, 1);
		PlayNosferatuStepSound();
		yield return new WaitUntil(() => _nosferatu.localPosition == _targetPos);
		StopNosferatuStepSound();
		yield return new WaitForMicroGameSeconds(_pause);
		_targetPos = Vector3.right * _targetDistance;
		_speed = _runSpeed;
		PlayNosferatuStepSound();
		yield return new WaitUntil(() => _nosferatu.localPosition == _targetPos);
		StopNosferatuStepSound();
		_trophySquish.Squish();
		MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
		_garlicSquish.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
		_nosCor = null;
		_canStop = false;
	}

	private void PlayNosferatuStepSound() {
		_stepCor = StartCoroutine(StepCor());
	}

	private void StopNosferatuStepSound() {
		if (_stepCor != null) {
			StopCoroutine(_stepCor);
			_stepCor = null;
		}
	}

	IEnumerator StepCor() {
		while (true) {
			// The step offset scales with the speed ratio. At _runSpeed the ratio is 1 and the
			// offset is -_stepOffsetRange.y. Mathf.Lerp clamps the ratio, so faster speeds give
			// the same offset.
			yield return _snd.PlaySound("approach", delay: Random.Range(-0.02f, 0.02f), startPos: -Mathf.Lerp(_stepOffsetRange.x, _stepOffsetRange.y, _speed / _runSpeed));
		}
	}

	public void OnGarlicCol() {
		if (_canStop) {
			_snd.PlaySound("block");
			_garlicSquish.Squish();
			_canStop = false;
			// Stopping the approach before starting ReturnCor stops its pending loss, and the new
			// cycle begins from the return.
			StopCoroutine(_nosCor);
			_nosCor = null;
			_returnCol = StartCoroutine(ReturnCor());
			StopNosferatuStepSound();
		}
	}

	IEnumerator ReturnCor() {
		_nosShake.Shake(-1, -1);
		yield return new WaitForMicroGameSeconds(0.4f);
		_speed = _returnSpeed;
		_nosCor = StartCoroutine(NosferatuCor());
		_returnCol = null;
	}

	private void FixedUpdate() {
		if (_returnCol == null) _nosferatu.localPosition = Vector3.MoveTowards(_nosferatu.localPosition, _targetPos, _speed * MicrogameController.deltaTime);
		// While moving, sway approaches _speed / 6, for example 0.5 at speed 3. It goes to 0 once
		// the target is reached.
		if (_returnCol != null) _nosSway.TotalScale = 0;
		else _nosSway.TotalScale = Mathf.Lerp(_nosSway.TotalScale, _nosferatu.localPosition != _targetPos ? _speed / 6 : 0, 10 * Time.deltaTime);
	}

	private void Update() {
		// Step sounds are cut as soon as the game leaves the Found state, whichever coroutine
		// started them.
		if (MicrogameController.Instance.CurrentGameState != MicrogameController.GameState.Found) {
			StopNosferatuStepSound();
		}
	}

}
