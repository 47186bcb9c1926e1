/*
 * Keeps the lighting of one active LightingGroup in RenderSettings, in the editor as well as in
 * play mode. Enabling a group deactivates the root objects of every other group. Each group saves
 * the RenderSettings ambient light, sun and subtractive shadow colour when it is disabled, and
 * restores them when it is enabled again.
 */
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class LightingGroup : MonoBehaviour
{
    private bool _hasSettings = false;

    private Color _ambientLight;
    private Light _sun;
    private Color _shadowColor;

    void OnEnable()
    {
        //This is dumb as hell but it works
        FindObjectsOfType<LightingGroup>().Where(x => x != this).ForEach(x =>
            x.gameObject.transform.root.gameObject.SetActive(false));
        // Runs after the other roots are deactivated, so their OnDisable has already saved the
        // current RenderSettings before this group overwrites them. On a group's first enable
        // nothing is restored, because only OnDisable sets _hasSettings.
        LoadLightingSettings();

    }

    void LoadLightingSettings()
    {
        if (_hasSettings)
        {
            RenderSettings.ambientLight = _ambientLight;
            RenderSettings.sun = _sun;
            RenderSettings.subtractiveShadowColor = _shadowColor;

        }
    }


    void OnDisable()
    {
        SaveLightingSettings();
    }

    void SaveLightingSettings()
    {
        _hasSettings = true;
        _ambientLight = RenderSettings.ambientLight;
        _sun = RenderSettings.sun;
        _shadowColor = RenderSettings.subtractiveShadowColor;
    }
}
