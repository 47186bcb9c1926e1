/*
 * Counts how many of six recipe keys are saved as learned. When that count equals three exactly,
 * it marks the level sequence as ready and reports the quest as completed through the sibling
 * component.
 */
using UnityEngine;

public class CheckCollectedRecipes : MonoBehaviour
{
	private string[] _recipeStrings = new string[6] { "garlic", "rat", "grater", "octopus", "meatgrinder", "eyeskewer" };

	private int _minCollectedRecipes = 3;

	private int _learnedRecipes;

	private EventOnQuestCompleted _qc;

	private void Start()
	{
		_qc = GetComponent<EventOnQuestCompleted>();
	}

	public void CheckRecipesCollected()
	{
		_learnedRecipes = 0;
		for (int i = 0; i < _recipeStrings.Length; i++)
		{
			if (FileBasedPrefs.GetString("recipe_" + _recipeStrings[i]) == "learned")
			{
				_learnedRecipes++;
			}
		}
		if (_learnedRecipes == _minCollectedRecipes)
		{
			FileBasedPrefs.SetString("lvl1_sequence", "ready");
			_qc.OnQuestCompleted();
		}
	}
}
