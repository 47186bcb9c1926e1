using UnityEngine;

public class LightingControllerScript : MonoBehaviour
{
    [SerializeField] private LightingSetup[] _lightingSetups;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    [System.Serializable]
    class LightingSetup
    {
        public GameObject[] _lightsToEnable;
        public Color _ambientColor;
    }
}
