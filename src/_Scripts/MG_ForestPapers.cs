/*
 * Runs a trunk-clearing minigame: each trunk is spawned at a random spawn point, and the trunk
 * reports back through CompletedTrunk. The count of cleared trunks decides between setting the
 * game to Won and spawning the next trunk, so only one trunk is active at a time.
 */
using MyBox;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_ForestPapers : MonoBehaviour {

	[SerializeField] private List<Transform> _treeSpawnPositions = new List<Transform>();
	[SerializeField] private SoundManagerScript _snd;

	[Space]
	[SerializeField] private int _trunksToClear;

	[Space]
	[SerializeField] private GameObject _trunkPrefab;
	[SerializeField] private List<Sprite> _noteDesigns = new List<Sprite>();

	private int _clearedTrunks;

	private void Start() {
		// Shuffling once at start and then always taking index 0 gives each trunk a different
		// design, with no repeats.
		_noteDesigns = _noteDesigns.Shuffle().ToList();
		SpawnTrunk();
	}

	public void SpawnTrunk() {
		_snd.PlaySoundSimple("tree");
		// The int overload's upper bound is exclusive, so any spawn point can be chosen.
		int rng = Random.Range(0, _treeSpawnPositions.Count);
		GameObject trunk = Instantiate(_trunkPrefab, _treeSpawnPositions[rng]);
		trunk.GetComponent<MG_ForestPapers_Trunk>().Init(this, _noteDesigns[0]);
		// Removing the used design moves the next one to the front for the following spawn.
		_noteDesigns.RemoveAt(0);
	}

	public void CompletedTrunk() {
		_snd.PlaySoundSimple("page");
		_clearedTrunks++;
		if (!CheckCompletedtrunks()) {
			SpawnTrunk();
		}
	}

	private bool CheckCompletedtrunks() {
		if (_clearedTrunks >= _trunksToClear) {
			MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
			return true;
		}
		return false;
	}

}
