/*
 * Plays _completedDialogue the first time OnQuestCompleted runs, using the FileBasedPrefs value
 * under _playerPrefKey, where 0 or missing means not yet done and 1 means done. ResetKey, an
 * inspector button, sets it back to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;

public class EventOnQuestCompleted : MonoBehaviour
{
    [SerializeField] string _playerPrefKey;
    [SerializeField] DialogueChunkCollection _completedDialogue;

    [ButtonMethod]
    public void ResetKey()
    {
        FileBasedPrefs.SetInt(_playerPrefKey, 0);
    }

    public void OnQuestCompleted()
    {
        if(FileBasedPrefs.GetInt(_playerPrefKey, 0) == 0)
        {
            // The key is written before the coroutine starts, so a second call, even in the same
            // frame, finds 1 and does nothing.
            FileBasedPrefs.SetInt(_playerPrefKey, 1);
            StartCoroutine(CompletedCor());
        }
    }

    IEnumerator CompletedCor()
    {
        // If dialogue is already showing, the coroutine waits for it to end so the completion
        // dialogue does not overlap it.
        if (DialogueScript.Instance.IsDisplayingDialogue())
            yield return new WaitUntil(() => !DialogueScript.Instance.IsDisplayingDialogue());

        DialogueScript.Instance.DoDialogueCollection(_completedDialogue);
    }
}
