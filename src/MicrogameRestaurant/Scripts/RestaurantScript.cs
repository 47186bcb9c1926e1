/*
 * Plays one-time dialogues on arriving at the restaurant, tracked by string flags in
 * FileBasedPrefs. On Start, the post-cutscene dialogue for level 1 or level 2 runs when that level
 * is "done" and its first-time flag is still "false". Both can start together if both conditions
 * hold. Each flag is written before the dialogue begins. DolvlZeroEnter plays the entry dialogue
 * once per scene name, and only when this object is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestaurantScript : MonoBehaviour
{
    [SerializeField] DialogueChunkCollection _lvl0EnterDialogue;
    [SerializeField] DialogueChunkCollection _lvl1EnterPostCutsceneDialogue, _lvl2EnterPostCutsceneDialogue;
    [SerializeField] PlayerGroupScript _playerGroup;
    [SerializeField] Transform _playerGroupTargetPosLvl1;

    void Start()
    {
        if (FileBasedPrefs.GetString("lvl1", "init") == "done" && FileBasedPrefs.GetString("lvl1_firstTime", "false") == "false")
        {
            Debug.Log(FileBasedPrefs.GetString("lvl1", "not") + " STARTING COR");
            StartCoroutine(LvlOneCor());
        }
        if (FileBasedPrefs.GetString("lvl2", "init") == "done" && FileBasedPrefs.GetString("lvl2_firstTime", "false") == "false")
        {
            StartCoroutine(LvlTwoCor());
        }
    }

    public void DolvlZeroEnter()
    {
        // The active check matters because StartCoroutine cannot run on an inactive object.
        if (gameObject.activeSelf)
            if (FileBasedPrefs.GetString("DidArriveDialogueIn_" + SceneManager.GetActiveScene().name, "false") == "false")
                StartCoroutine(lvlZeroCor());
    }

    IEnumerator lvlZeroCor()
    {
        // The flag is keyed on the active scene's name, so each scene using this script gets its
        // own entry dialogue.
        FileBasedPrefs.SetString("DidArriveDialogueIn_" + SceneManager.GetActiveScene().name, "true");
        yield return DialogueScript.Instance.DoDialogueCollection(_lvl0EnterDialogue);
    }

    IEnumerator LvlOneCor()
    {
        Debug.Log("entering lvlonecor");
        // Set before the dialogue runs, so it will not repeat even if it is interrupted.
        FileBasedPrefs.SetString("lvl1_firstTime", "true");
        yield return DialogueScript.Instance.DoDialogueCollection(_lvl1EnterPostCutsceneDialogue);
    }

    IEnumerator LvlTwoCor()
    {
        FileBasedPrefs.SetString("lvl2_firstTime", "true");
        yield return DialogueScript.Instance.DoDialogueCollection(_lvl2EnterPostCutsceneDialogue);
    }
}
