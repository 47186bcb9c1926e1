// What choosing a dialogue option does.
public enum DialogueOptionType
{
    NONE,
    Event,
    Dialogue,
    ExternalDialogue,
    Warp,
}
