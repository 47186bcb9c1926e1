/*
 * Drives the concert camera and lights from marker beats. Start initialises the rhythm section
 * from the marker file and schedules a note for each empty beat whose name starts with "light" or
 * "cam". When a note fires, its callback passes the beat name to SetLight or SetCam, which split
 * the name on underscores. SetLight toggles light objects directly. SetCam only picks a target;
 * FixedUpdate then eases the camera toward it each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_BossConcert : MonoBehaviour
{
    [SerializeField] private RhythmSection _rhythmSection;
    [SerializeField] private TextAsset _markerFile;

    [SerializeField] private Transform[] _camMarkers;
    [SerializeField] private GameObject[] _lightMarkers;

    [SerializeField] private Transform _cam;
    
    private Transform _currentCamTarget;
    // Start is called before the first frame update
    void Start()
    {
        _rhythmSection.Init(new RhythmSection.TrackInfo(null,_markerFile));
        InitCameraLightsMarkers();
    }
    private void InitCameraLightsMarkers()
    {
        
        List<RhythmSection.Beat> beats = new List<RhythmSection.Beat>(_rhythmSection.GetFilteredBeats(RhythmSection.BeatType.Empty));
        foreach (var beat in beats)
        {
            // Light beat names are split into a second part naming a light object (or "all") and a
            // third part that is "on" or anything else. For example, "light_spot1_on" splits into
            // "light", "spot1" and "on".
            if (beat.emptyName.StartsWith("light"))
            {
                RhythmNote.CreateDefaultNote(beat,RhythmSection.BeatType.Empty,x=>SetLight(x.emptyName));
            }

            if (beat.emptyName.StartsWith("cam"))
            {
                RhythmNote.CreateDefaultNote(beat,RhythmSection.BeatType.Empty,x=>SetCam(x.emptyName));
            }
        }
    }

    private void SetCam(string emptyName)
    {
        var split = emptyName.Split('_');
        // Example: "cam_front" selects the marker whose GameObject is named "front".
        _currentCamTarget = _camMarkers.FirstOrDefault(x => x.gameObject.name == split[1]);
            

        
       

        // When no marker matches, the target is null, so FixedUpdate stops moving the camera until
        // a valid cam beat arrives.
        if (!_currentCamTarget)
        {
            Debug.Log("Invalid cam command: " + emptyName);
            return;
        }
    }
    private void SetLight(string emptyName)
    {
        var split = emptyName.Split('_');
            
            // An "all" name first switches every light marker off.
            if (split[1] == "all")
            {
                _lightMarkers.ForEach(x=>x.SetActive(false));
                
            }
            var targetLight=_lightMarkers.FirstOrDefault(x => x.gameObject.name == split[1]);
            

            if (!targetLight)
            {
                Debug.Log("Invalid light command: " + emptyName);
                return;
            }

            // Only a third part of exactly "on" activates the light; any other value deactivates
            // it.
            targetLight.SetActive(split[2]=="on");
        
    }

    private void FixedUpdate()
    {
        if (_currentCamTarget)
        {
            // A factor of 5 times the delta (10% of the remaining gap at a delta of 0.02) makes
            // the camera ease in rather than snap.
            _cam.transform.position = Vector3.Lerp(_cam.transform.position,_currentCamTarget.transform.position,5*Time.deltaTime);
            _cam.transform.rotation = Quaternion.Lerp(_cam.transform.rotation,_currentCamTarget.transform.rotation,5*Time.deltaTime);
        }
        
    }
}
