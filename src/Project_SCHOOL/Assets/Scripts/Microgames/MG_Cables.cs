/*
 * At start it hides every level and shows one chosen at random. When the key combo input finishes,
 * it compares the entered keys with that level's solution and sets Won or Lost.
 */
using System.Linq;
using UnityEngine;


public class MG_Cables : MonoBehaviour
{
	[System.Serializable]
	class CablesLevel
    {
		/// <summary>
		/// The key order here is the order the player must enter.
		/// </summary>
		public KeyCap[] _solution;
        public GameObject levelObject;
    }

	[SerializeField] CablesLevel[] _levels;
    CablesLevel _currentLevel;
	void Start()
	{
		_levels.ForEach(x => x.levelObject.SetActive(false));
		_currentLevel = _levels.Shuffle().First();
		_currentLevel.levelObject.SetActive(true);
	}


    public void OnCompleteInput(KeyCombo.ComboKey[] sequence)
	{
		// SequenceEqual needs the same length and the same order, so a solution of A, B, C entered
		// as A, C, B loses.
		if (sequence.SequenceEqual(_currentLevel._solution.Select(x => x.Key)))
        {
			MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }
		else
        {
			MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        }
    }
}
