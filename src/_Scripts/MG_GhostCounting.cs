/*
 * Runs a counting minigame. Ghosts spawn on a circle and are aimed at roughly the opposite side,
 * while ChangeTotal adjusts the player's guess. Spawning stops with 1.5 s left. IsTimeTrial starts
 * false and is set true only when the guess matches the count in the final half second.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MG_GhostCounting : MonoBehaviour {

	[SerializeField] private GameObject _ghostPrefab;

	[Space]
	[SerializeField] private float _radius;

	[Space]
	[SerializeField] private TextMeshProUGUI _numberText;

	[Space]
	[SerializeField] private float _minGhostSpawnTime;
	[SerializeField] private float _maxGhostSpawnTime;

	private int _playerGuess;

	private int _ghostAmount;

	private float _minRemainingTime = 1.5f;

	private void Start() {
		MicrogameController.Instance.CurrentMicroGame.IsTimeTrial = false;
		StartCoroutine(GhostSpawner());
	}

	private void Update() {
		if (!MicrogameController.Instance.IsGameBusy()) return;
		// The check repeats every frame while the game is busy, so the guess only has to match at
		// some point after the remaining time drops below 0.5 s.
		if (MicrogameController.Instance.GetRemainingTime() < 0.5f && _ghostAmount == _playerGuess) {
			MicrogameController.Instance.CurrentMicroGame.IsTimeTrial = true;
		}
		// The guess is zero-padded to four digits, so 7 is shown as "0007".
		_numberText.text = new string('0', (4 - _playerGuess.ToString().Length)) + _playerGuess.ToString();
	}

	IEnumerator GhostSpawner() {
		yield return new WaitForMicroGameSeconds(1.5f);
		while (MicrogameController.Instance.GetRemainingTime() > _minRemainingTime) {
			SpawnGhost();
			yield return new WaitForMicroGameSeconds(Random.Range(_minGhostSpawnTime, _maxGhostSpawnTime));
		}
	}

	private void SpawnGhost() {
		_ghostAmount++;
		// Sin drives x and Cos drives y, so an angle of 0 places a ghost straight above the centre
		// at (0, _radius).
		float angle = Random.Range(0, Mathf.PI * 2);
		Vector2 offset = new Vector2(Mathf.Sin(angle) * _radius, Mathf.Cos(angle) * _radius);
		GameObject g = Instantiate(_ghostPrefab, new Vector3(offset.x, offset.y, 0), Quaternion.identity);
		g.transform.parent = transform;
		// The target lies half a turn away, give or take 0.2π. A ghost spawned at the top
		// therefore heads for a point near (0, -_radius).
		float targetAngle = angle + Mathf.PI + Random.Range(-0.2f * Mathf.PI, 0.2f * Mathf.PI);
		g.GetComponent<MovingGhost>().Target = new Vector3(Mathf.Sin(targetAngle) * _radius, Mathf.Cos(targetAngle) * _radius, 0);
	}

	public void ChangeTotal(int num) {
		_playerGuess += num;
		// The guess is clamped at zero, so extra decrements leave it at 0.
		if (_playerGuess < 0) _playerGuess = 0;
	}
}
