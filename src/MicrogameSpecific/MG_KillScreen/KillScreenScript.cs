/*
 * Fills up to three slots with microgames from the last played collection, then plays the intro
 * dialogue. Start takes the games that are not killed, keeps the three with the most losses and
 * shuffles them into the slots. IntroCor waits, plays a sound and starts the intro dialogue with a
 * custom talk sway for Death. ExitDialogue and ExitLevel are public entry points for the exit
 * dialogue and for leaving the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KillScreenScript : MonoBehaviour
{
    [SerializeField] private DialogueChunkCollection _introDialogue;
    [SerializeField] private DialogueChunkCollection _exitDialogue;
    [SerializeField] private CameraTarget _exitTarget;
    // Start is called before the first frame update
    void Start()
    {
        string lastGameCollection = FileBasedPrefs.GetString("LastPlayedCollection");
        // Example: if the remaining games have loss counts 4, 2, 7, 1 and 3, Take(3) keeps 7, 4
        // and 3, and Shuffle then reorders them. With fewer than three eligible games, fewer slots
        // are filled.
        MicroGame[] games = MainCameraScript.Instance.GameInfo.GetMicrogameCollection(lastGameCollection).microGames
            .Where(x => !x.IsKilled())
            .OrderByDescending(x => x.GetStateCount(MicrogameController.GameState.Lost)).Take(3).Shuffle().ToArray();

        for (int i = 0; i < games.Length; i++)
        {
            // Indexes _slots by game position, so _slots needs at least as many entries as games
            // holds (up to three).
            _slots[i].SetMicrogame(games[i]);
        }

        StartCoroutine(IntroCor());


    }

    [SerializeField] private KIllScreen_MicrogameSlot[] _slots;
    [SerializeField] private SwayScript _talkSway;

    private IEnumerator IntroCor()
    {
        yield return new WaitForSeconds(3);
        SoundManagerScript.Instance.PlaySound("death enter");
        yield return new WaitForSeconds(1);

        // The sway is set before the dialogue starts so that Death's lines use it.
        DialogueScript.Instance.SetCustomTalkSway(Actor.Death, _talkSway);
        DialogueScript.Instance.DoDialogueCollection(_introDialogue);
    }

    public void ExitLevel()
    {
        MainCameraScript.Instance.MoveToTarget(_exitTarget, .5f,.5f);
        
        // Loads the scene saved under ContinueFromScene, or "InitialMicroGames" when no value is
        // stored.
        MainCameraScript.Instance.LoadLevelWithDefaultExitTransition(FileBasedPrefs.GetString("ContinueFromScene", "InitialMicroGames"));
    }

    public void ExitDialogue()
    {
        DialogueScript.Instance.DoDialogueCollection(_exitDialogue);
    }

}
