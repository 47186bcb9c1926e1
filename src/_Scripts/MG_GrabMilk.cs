/*
 * Runs a food-line minigame. It builds a row of slots that are all food except one milk slot, and
 * spawns them evenly left to right with rising sort order. It keeps the milk's transform for
 * GetMilkTransform, and MilkCollision sets the game to Won.
 */
using MyBox;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_GrabMilk : MonoBehaviour {

	[SerializeField] private GameObject _milk;
	[SerializeField] private List<GameObject> _foods = new List<GameObject>();
	[SerializeField] private SoundManagerScript _snd;

	[Space]
	[SerializeField] private float _foodSpawnHeight;
	[SerializeField] private float _spawnEdge;
	[SerializeField] private int _piecesToSpawn;

	public enum GrabTypes {
		Food,
		Milk,
	}

	private List<GrabTypes> _grabTypes = new List<GrabTypes>();

	private Transform _milkTransform;
	private AudioSource _craneLoop;
	
	void Start() {
		CreateFoodList();
		SpawnFood();
	}

	private void CreateFoodList() {
		for (int i = 0; i < _piecesToSpawn; i++) {
			_grabTypes.Add(GrabTypes.Food);
		}
		// The exclusive upper bound puts the milk between index 3 and _piecesToSpawn - 4. With 10
		// pieces, that is index 3 to 6.
		int random = Random.Range(3, _piecesToSpawn - 3);
		_grabTypes[random] = GrabTypes.Milk;
	}

	private void SpawnFood() {
		for (int i = 0; i < _grabTypes.Count; i++) {
			switch (_grabTypes[i]) {
				case GrabTypes.Food:
					// A random food prefab is picked for each slot, so the same food can repeat.
					GameObject food = _foods.Shuffle().First();
					Spawn(food, i);
					break;
				case GrabTypes.Milk:
					_milkTransform = Spawn(_milk, i);
					break;

			}
		}
	}

	private Transform Spawn(GameObject chosenFood, int pos) {
		// Slot x is -edge + 2·edge·pos/_piecesToSpawn. With an edge of 5 and 10 pieces, slot 0
		// sits at -5 and slot 9 at 4, not at +5.
		Transform t = Instantiate(chosenFood, new Vector3(-_spawnEdge + (_spawnEdge + _spawnEdge) * ((float)pos / _piecesToSpawn), _foodSpawnHeight), Quaternion.identity).transform;
		t.parent = transform;
		// The sort order equals the slot index, so pieces further right draw on top.
		t.gameObject.GetComponentInChildren<SpriteRenderer>().sortingOrder = pos;
		return t;
	}

	public void MilkCollision() {
		Debug.Log("Collision");
		MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0.3f);
	}

	public Transform GetMilkTransform() {
		// This is null until Start has spawned the milk.
		return _milkTransform;
	}
}
