/*
 * Plays a traffic-light rhythm game. Start loads the track, wires three callbacks to the non-empty
 * notes (drive, deer, green light), and links named empty beats to the signs and to the red and
 * orange lights. The callbacks only set targets and flags such as _signTargetPos and _zoom.
 * FixedUpdate then eases the sign, deer, background zoom and speed lines toward those targets
 * every step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MG_StopLight : MonoBehaviour
{
  [SerializeField] private GameObject[] _stopLights;
  [SerializeField] private Transform _bgPivot;
  [SerializeField] private SwayScript[] _carSway;
  [SerializeField] private SpriteRenderer _speedLines;

  [SerializeField] private GameObject _signParent;
  [SerializeField] private GameObject _leftSign;
  [SerializeField] private GameObject _rightSign;

  [SerializeField] private Transform _deer;

  /// <summary>
  /// Local position the sign parent eases toward: zero shows it, and five units down hides it.
  /// </summary>
  private Vector3 _signTargetPos;

  private bool _zoom;

  void Start()
  {
    SetStopLight(0);
    RhythmSection.Instance.PlayTrack();

    // The three delegates are passed in order: drive, show the deer, and switch to the green
    // light.
    RhythmNote.QuickAssignNonEmptyNotes(delegate (RhythmSection.Beat x)
    {
      StartCoroutine(DriveCor());
    },
    delegate (RhythmSection.Beat x)
    {
      ShowDeer();
    },
    delegate (RhythmSection.Beat x)
    {
      SetStopLight(2);
    });

    var emptiesy = RhythmSection.Instance.GetFilteredBeats(RhythmSection.BeatType.Empty);
    foreach (RhythmSection.Beat beat in emptiesy)
    {
      //Show signs
      if (beat.emptyName == "sign left")
      {
        RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
        {
          ShowSign(false);
        });
      }
      if (beat.emptyName == "sign right")
      {
        RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
        {
          ShowSign(true);
        });
      }
      if (beat.emptyName == "red")
      {
        RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
        {
          SetStopLight(0);
        }); 
      }
      if (beat.emptyName == "orange")
      {
        RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
        {
          SetStopLight(1);
        }); 
      }
    }
    
    // Starts the sign below and targets it there, so it only rises once a sign beat fires.
    _signParent.transform.localPosition = Vector3.down * 5f;
    _signTargetPos = Vector3.down * 5f;
  }

  IEnumerator DriveCor()
  {
    SetStopLight(2);
    _zoom = true;
    _signTargetPos = Vector3.down * 5f;

    SoundManagerScript.Instance.PlaySound("drive");

    MicrogameController.Instance.ScreenShake.Shake(0.2f, 3f);
    // Counts real seconds, not microgame time: the zoom and lights stay on for 0.6 s before all
    // lights go dark.
    yield return new WaitForSeconds(0.6f);

    _stopLights.ForEach(x => x.SetActive(false));

    _zoom = false;
  }

  void ShowDeer()
  {
    _deer.gameObject.SetActive(true);
  }

  void ShowSign(bool right)
  {
    _signTargetPos = Vector3.zero;
    // Turning the parent off and on again re-enables it even when it is already showing.
    _signParent.SetActive(false);
    _signParent.SetActive(true);

    _leftSign.gameObject.SetActive(!right);
    _rightSign.gameObject.SetActive(right);
  }

  /// <summary>
  /// Shows exactly one light: all are disabled, then the one at index is enabled. Index 2 also
  /// sends any sign back down.
  /// </summary>
  public void SetStopLight(int index)
  {
    _stopLights.ForEach(x => x.gameObject.SetActive(false));
    _stopLights[index].gameObject.SetActive(true);

    if (index == 2)
    {
        _signTargetPos = Vector3.down * 5f;
    }
  }

  void FixedUpdate()
  {
    _signParent.transform.localPosition = Vector3.Lerp(_signParent.transform.localPosition, _signTargetPos, 10f * Time.deltaTime);

    // Once shown, the deer slides toward the world origin.
    if (_deer.gameObject.activeSelf)
        _deer.transform.position = Vector3.Lerp(_deer.transform.position, Vector3.zero, 10f * Time.deltaTime);

    // Zoom pushes the background toward 2.6x scale and the speed-line alpha toward 1, then both
    // ease back to 1x and 0 afterwards.
    _bgPivot.localScale = Vector3.Lerp(_bgPivot.localScale, Vector3.one * (_zoom ? 2.6f : 1f), 6f * Time.deltaTime);
    _speedLines.color = Color.Lerp(_speedLines.color, new Color(1, 1, 1, _zoom ? 1 : 0) , 10f * Time.deltaTime);
  }
}
