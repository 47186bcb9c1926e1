using System;
using Melnero.MicroGames;
using UnityEngine.Events;

// The optional extras of a dialogue chunk: events, a box shake, a talk target, and a microgame to play after the text with its follow-up dialogues.
[Serializable]
public struct ExtraOptions
{
    public bool shakeBox;
    public UnityEvent onDialogue;
    public UnityEvent onDialogueEnded;

    public InteractableScript CustomTalkTarget;
    public bool ForceCustomTalkTarget;

    public MicroGame doMicrogameAfterText;
    public string MicroGameMessage;
    public float bgmVolume;
    public bool needToWin;
    public ExtraDialogue dialogueOnWin;
    public ExtraDialogue dialogueOnLose;
    public ExtraDialogue dialogueOnExit;
}
