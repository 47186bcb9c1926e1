using UnityEngine;

// Where it is in a scene, Midi's talking sounds are pitched to the key of that scene's music.
public class MidiKeyChange : MonoBehaviour
{
    public static MidiKeyChange Instance;

    [SerializeField] private float _pitchChange;

    private void Awake()
    {
        Instance = this;
    }

    public float GetPitchChange()
    {
        return _pitchChange;
    }
}
