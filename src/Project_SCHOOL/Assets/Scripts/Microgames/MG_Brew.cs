using UnityEngine;

public class MG_Brew : MonoBehaviour
{

    // Start is called before the first frame update
    private void Start()
    {
        // Starts the shared rhythm track when this microgame begins.
        RhythmSection.Instance.PlayTrack();
    }

}
