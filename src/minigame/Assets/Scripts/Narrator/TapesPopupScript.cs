/*
 * Shows the new-tapes popup if the saved UnlockedNewTapes flag is set (unset counts as false), and
 * otherwise loads the map scene straight away.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TapesPopupScript : MonoBehaviour
{
    [SerializeField] private GameObject _popup;

    void Start()
    {
        if(FileBasedPrefs.GetBool("UnlockedNewTapes",false))
            _popup.SetActive(true);
        else
            SceneManager.LoadScene("MapScreen");
    }
}
