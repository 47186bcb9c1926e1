/*
 * Drives one spawned trunk. Init is called straight after it is instantiated, and Start then picks
 * a random flip and a random destination. FixedUpdate eases the trunk toward that destination.
 * Completed reports to the owning minigame, hides the note, and starts shrinking or growing the
 * trunk toward its final scale.
 */
using MyBox;
using UnityEngine;

public class MG_ForestPapers_Trunk : MonoBehaviour {

	[SerializeField] private SpriteRenderer _trunkSprite;
	[SerializeField] private SpriteRenderer _noteSprite;

	[SerializeField] private float _moveSpeed;
	[SerializeField] private float _spawnEdgeX;
	[SerializeField] private Vector2 _spawnEdgeY;
	
	[Space]
	[SerializeField] private Transform _trunkPivot;
	[SerializeField] private float _scaleSpeed;
	[SerializeField] private float _adjustedScale;

	[Space]
	[SerializeField] private Transform _notePivot;
	[SerializeField] private SpriteRenderer _noteDesignSprite;

	private MG_ForestPapers _mg;

	private Sprite _note;

	private float _xDestination;
	private Vector3 _destination;

	private bool _done;

	void Start() {
		_trunkSprite.flipX = Random.Range(0, 2) == 1;
		// The destination's x is mirrored around zero, its y comes from the serialized range, and
		// its z is kept as spawned.
		_xDestination = Random.Range(-_spawnEdgeX, _spawnEdgeX);
		float yDestination = Random.Range(_spawnEdgeY.x, _spawnEdgeY.y);
		_destination = new Vector3(_xDestination, yDestination, transform.position.z);
	}

	void Update() {
		
	}

	private void FixedUpdate() {
		// Lerping from the current position each step covers a fixed fraction of the remaining
		// distance, so the trunk slows as it nears the destination.
		transform.position = Vector3.Lerp(transform.position, _destination, MicrogameController.deltaTime * _moveSpeed);
		if (_done) _trunkPivot.localScale = Vector3.Lerp(_trunkPivot.localScale, Vector3.one * _adjustedScale, MicrogameController.deltaTime * _scaleSpeed);
	}

	public void Completed() {
		Debug.Log("completed");
		// The minigame is notified before the note sprites are hidden, so the next trunk may
		// already be spawned at this point.
		_mg.CompletedTrunk();
		_noteSprite.enabled = false;
		_noteDesignSprite.enabled = false;
		_done = true;
	}

	public void Init(MG_ForestPapers mg, Sprite note) {
		_mg = mg;
		_noteDesignSprite.sprite = note;
	}

}
