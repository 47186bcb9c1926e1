/*
 * Declares a bool UnityEvent type and a component that holds either an event or a dialogue
 * collection, chosen by doEventInstead; the inspector shows only the matching field.
 */
using UnityEngine.Events;
using UnityEngine;
using TMPro;
using MyBox;

[System.Serializable] public class BoolEvent : UnityEvent<bool> {}

public class ExtraDialogue : MonoBehaviour
{
    public bool doEventInstead;
    [ConditionalField("doEventInstead", false)] public UnityEvent onEvent;
    [ConditionalField("doEventInstead", true)] public DialogueChunkCollection Dialogue;
}
