/*
 * Keeps a saved count of completed chapters that the shown code only ever raises. On start it
 * rebuilds the count from other saved progress: a won chapter 1 boss gives 1, a saved flag gives 2
 * and a won chapter 3 boss gives 3. The larger of that and the stored value is written back.
 */
using UnityEngine;

public class ChapterCompletionUpdate : MonoBehaviour
{
	[SerializeField]
	private MicroGame _ch1Boss;

	[SerializeField]
	private MicroGame _ch3Boss;

	private int _completedChapters;

	private void Start()
	{
		CheckChapterUnlocksSafety();
	}

	public void CompleteChapter(int chapter)
	{
		if (FileBasedPrefs.GetInt("CompletedChapters", 0) < chapter)
		{
			FileBasedPrefs.SetInt("CompletedChapters", chapter);
		}
	}

	public void CheckChapterUnlocksSafety()
	{
		// Skipped once three chapters are stored or when no chapter 1 boss is assigned.
		if (_ch1Boss == null || FileBasedPrefs.GetInt("CompletedChapters", 0) >= 3)
		{
			return;
		}
		if (_ch1Boss.GetStateCount(MicrogameController.GameState.Won) > 0)
		{
			_completedChapters = 1;
		}
		if (FileBasedPrefs.GetString("mrblue", "init") == "done")
		{
			_completedChapters = 2;
		}
		if (_ch3Boss.GetStateCount(MicrogameController.GameState.Won) > 0)
		{
			_completedChapters = 3;
		}
		int val = Mathf.Max(FileBasedPrefs.GetInt("CompletedChapters", 0), _completedChapters);
		Debug.Log(val);
		FileBasedPrefs.SetInt("CompletedChapters", val);
	}
}
