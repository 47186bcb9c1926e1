/*
 * Serializable dialogue data: chunks hold text, speaker, title, portrait and options. Each
 * option's type decides which of its fields the inspector shows. WarpSettings.ExecuteWarp runs a
 * coroutine on the given MonoBehaviour that stops player movement, fires onWarp, waits, then loads
 * the scene and moves the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyBox;
using UnityEngine.Events;

[System.Serializable]
public class DialogueChunkCollection : CollectionWrapper<DialogueChunk>
{

}

[System.Serializable]
public class DialogueChunk
{
    [TextArea()] public string text;
    public Actor skelebro;
    public string customTitle;

    public string portrait;

    public DialogueOptionCollection dialogueOptions;
    public ExtraOptions extraOptions;
}

[System.Serializable]
public class DialogueOptionCollection: CollectionWrapper<DialogueOption>
{

}

[System.Serializable]
public class DialogueOption
{
    public string name;
    public DialogueOptionType type;
    /// <summary>
    /// ConditionalField only hides fields in the inspector; fields for other types are still
    /// serialized.
    /// </summary>
    [ConditionalField("type", false, DialogueOptionType.Event)] public UnityEvent onSelected;
    [ConditionalField("type", false, DialogueOptionType.Dialogue)] public DialogueChunkCollection dialogue;
    [ConditionalField("type", false, DialogueOptionType.ExternalDialogue)] public ExtraDialogue externalDialogue;
    [ConditionalField("type", false, DialogueOptionType.Warp)] public WarpSettings warp;
}

[System.Serializable]
public class WarpSettings
{
    public string sceneName;
    public float delayPlayerMove;
    public Transform playerTarget;
    public Texture2D transitionEffect;

    public string warpMessage;

    public UnityEvent onWarp;

    public void ExecuteWarp(MonoBehaviour from)
    {
        // The coroutine belongs to the caller, so it stops if that MonoBehaviour's GameObject is
        // disabled or destroyed.
        from.StartCoroutine(ExecuteWarpWithDelayCor());
    }

    private IEnumerator ExecuteWarpWithDelayCor()
    {
        PlayerScript.CanMove = false;
        onWarp.Invoke();
        yield return new WaitForSeconds(delayPlayerMove);
        // Scene loading starts first, and the player move and warp message follow in the same
        // frame.
        MainCameraScript.Instance.LoadLevelWithDefaultExitTransition(sceneName, null, 1, transitionEffect, 5);
        if (playerTarget)
        {
            PlayerScript.Instance.MoveToPosition(playerTarget.position);
        }

        MainCameraScript.LastWarpMessage = warpMessage;

        // Camera tracking is turned off only when a follow camera instance exists.
        if (FollowPlayerCamScript.Instance)
        {
            FollowPlayerCamScript.Instance.Tracking = false;
        }
    }
}
