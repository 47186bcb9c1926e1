/*
 * Steps through _eventNodes in order, one per press of _continueButton. An Event node invokes its
 * UnityEvent. A Dialogue node starts its dialogue collection and, when WaitForDialogue is set,
 * holds until that finishes. After each node the loop waits for the key to be released, so one
 * held press never advances several nodes.
 */
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using MyBox;

public class EventDirector : MonoBehaviour
{
    [SerializeField] EventNode[] _eventNodes;
    [SerializeField, SearchableEnum] KeyCode _continueButton;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DirectorCor());
    }
    IEnumerator DirectorCor()
    {
        foreach (EventNode node in _eventNodes)
        {
            // GetKeyDown is true only on the frame of the press, so each node needs a fresh press.
            yield return new WaitUntil(() => Input.GetKeyDown(_continueButton));

            switch (node.EventNodeType)
            {
                case EventNode.EventType.Event:
                    node.Event.Invoke();
                    break;

                case EventNode.EventType.Dialogue:
                    // Yielding the returned value runs the dialogue inline; without the wait, the
                    // next press can advance while the dialogue is still running.
                    if (node.WaitForDialogue)
                        yield return DialogueScript.Instance.DoDialogueCollection(node.Dialogue);
                    else DialogueScript.Instance.DoDialogueCollection(node.Dialogue);
                    break;
            }


            yield return new WaitUntil(() => !Input.GetKey(_continueButton));
        }
    }

    /// <summary>
    /// ConditionalField only hides fields in the inspector, so all three payload fields are
    /// serialized whatever the type. WaitForDialogue defaults to true.
    /// </summary>
    [System.Serializable]
    private class EventNode
    {
        public enum EventType { Event, Dialogue }
        public EventType EventNodeType;

        [ConditionalField("EventNodeType", false, EventType.Event)]
        public UnityEvent Event;
        [ConditionalField("EventNodeType", false, EventType.Dialogue)]
        public DialogueChunkCollection Dialogue;
        [ConditionalField("EventNodeType", false, EventType.Dialogue)]
        public bool WaitForDialogue = true;
    }
}
