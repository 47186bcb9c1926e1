/*
 * Remembers the scene name last passed to SaveWarpInfo. On Start it points the interactable's warp
 * at that scene and enables the left toilet if the name contains "Left", otherwise the right one.
 */
using System.Linq;
using UnityEngine;

public class ToiletScript : MonoBehaviour
{
    [SerializeField] InteractableScript _interactInfo;
    [SerializeField] GameObject _leftToilet;
    [SerializeField] GameObject _rightToilet;
    string fpp;

    private void Start()
    {
        fpp = FileBasedPrefs.GetString("lastBathroomScene", "");

        // With no saved scene, neither toilet is enabled and the warp is left unchanged.
        if (fpp == "") return;

        _interactInfo.SetWarpLocation(fpp);


        if (fpp.Contains("Left"))
        {
            _leftToilet.SetActive(true);
        }
        else
        {
            _rightToilet.SetActive(true);
        }
        
    }
    public void SaveWarpInfo(string scene)
    {
        FileBasedPrefs.SetString("lastBathroomScene", scene);
    }

}
