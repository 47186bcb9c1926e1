/*
 * Sends this option's index among the DialogueOptionScripts under its parent to DialogueScript.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class DialogueOptionScript : MonoBehaviour
{
    public void OnSelect()
    {
        DialogueScript.Instance.OptionSelected(Array.IndexOf(transform.parent.GetComponentsInChildren<DialogueOptionScript>(), this));
    }
}
