/*
 * Drives the classroom sequence through a saved school progress value. Falling asleep saves that
 * value, calls the music crossfader with no track, runs a transition and loads the dream scene.
 * When the classroom starts again with that value set, the wake-up dialogue plays and the sitting
 * boys are swapped for the player group. The first entry plays dialogue, waits until SittingDown
 * is set from outside, then plays the sitting dialogue.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClassRoom1AScript : MonoBehaviour
{
    [SerializeField]
    private DialogueChunkCollection _dialogue;

    [SerializeField]
    private DialogueChunkCollection _sittingDownDialogue;

    [SerializeField]
    private DialogueChunkCollection _wakeUpDialogue;

    [SerializeField]
    private GameObject _playerGroupWakeUp;

    [SerializeField]
    private GameObject _sittingBoys;

    public bool SittingDown { get; set; }

    private void Start()
    {
        if (FileBasedPrefs.GetString("schoolprogress") == "gotogym")
        {
            StartCoroutine(WakeUpCor());
        }
    }

    private IEnumerator WakeUpCor()
    {
        yield return new WaitForSeconds(1f);
        yield return DialogueScript.Instance.DoDialogueCollection(_wakeUpDialogue);
        yield return new WaitForSeconds(0.5f);
        _playerGroupWakeUp.gameObject.SetActive(true);
        _sittingBoys.SetActive(false);
    }

    public void DoEnterFirstTime()
    {
        // Unity does not start coroutines on an inactive object, so the entry sequence is skipped
        // while this object is disabled.
        if (base.gameObject.activeSelf)
        {
            StartCoroutine(EnterFirstTimeCor());
        }
    }

    private IEnumerator EnterFirstTimeCor()
    {
        yield return DialogueScript.Instance.DoDialogueCollection(_dialogue);
        yield return new WaitUntil(() => SittingDown);
        yield return new WaitForSeconds(0.5f);
        yield return DialogueScript.Instance.DoDialogueCollection(_sittingDownDialogue);
    }

    public void FallAsleep()
    {
        StartCoroutine(FallAsleepCor());
    }

    private IEnumerator FallAsleepCor()
    {
        FileBasedPrefs.SetString("schoolprogress", "gotogym");
        BGMCrossFadeScript.Instance.FadeTo(null);
        yield return MainCameraScript.Instance.DoTransition(3f, 0f, 1f, 0.002f, false);
        yield return new WaitForSeconds(2f);
        SceneManager.LoadScene("ClassroomDream");
    }
}
