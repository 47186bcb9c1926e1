/*
 * Runs a call-and-response drum game on the shared rhythm track. At startup every beat becomes a
 * note, and named empty beats drive the CPU spider's legs and switch turns. The showcpu and
 * showplayer notes flip _showPlayer. Update reads that flag each frame to decide whether player
 * drum presses animate the legs and play sounds, and whether RhythmNote.CantFail is set.
 */
using UnityEngine;
using MyBox;
using Rewired;

public class MG_SpiderDrums : MonoBehaviour
{
  [SerializeField] private AnimatedScript _leftLeg;
  [SerializeField] private AnimatedScript _rightLeg;
  [SerializeField] private AnimatedScript _cpuLeftLeg;
  [SerializeField] private AnimatedScript _cpuRightLeg;

  private Player _player;
  /// <summary>
  /// True during the player's turn. It stays false from the start until a showplayer beat fires.
  /// </summary>
  private bool _showPlayer;

  void Start()
  {
    _player = ReInput.players.GetPlayer(0);
    RhythmSection.Instance.PlayTrack();
    InitXylophoneBeats();
  }

  /// <summary>
  /// Each emptyName is checked separately, so a name matches at most one block. Empty beats with
  /// any other name get no note.
  /// </summary>
  void InitXylophoneBeats()
  {
    foreach (RhythmSection.Beat beat in RhythmSection.Instance._beats)
    {
      if (beat.type == RhythmSection.BeatType.Empty)
      {
        if (beat.emptyName == "cpuleft")
        {
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
          {
            _cpuLeftLeg.PlayAnimation("hit");
          });
        }
        if (beat.emptyName == "cpuright")
        {
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
          {
            _cpuRightLeg.PlayAnimation("hit");
          });
        }
        if (beat.emptyName == "cpuboth")
        {
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
          {
            _cpuRightLeg.PlayAnimation("hit");
            _cpuLeftLeg.PlayAnimation("hit");
          });
        }
        // Hands the turn to the CPU: its legs get ready and the player's legs go idle.
        if (beat.emptyName == "showcpu")
        {
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
          {
            _cpuLeftLeg.PlayAnimation("ready");
            _cpuRightLeg.PlayAnimation("ready");

            _leftLeg.PlayAnimation("idle");
            _rightLeg.PlayAnimation("idle");

            _showPlayer = false;
          });
        }
        // Hands the turn to the player: the CPU legs go idle, the player's legs get ready, and
        // drum input becomes live in Update.
        if (beat.emptyName == "showplayer")
        {
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, delegate (RhythmSection.Beat x)
          {
            _cpuLeftLeg.PlayAnimation("idle");
            _cpuRightLeg.PlayAnimation("idle");

            _leftLeg.PlayAnimation("ready");
            _rightLeg.PlayAnimation("ready");

            _showPlayer = true;
          });
        }
      }
      else
      {
        if (beat.type == RhythmSection.BeatType.Left)
        {
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Left);
        }
        if (beat.type == RhythmSection.BeatType.Right)
        {
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Right);
        }

        // A Both beat becomes two notes on the same beat, one Left and one Right.
        if (beat.type == RhythmSection.BeatType.Both)
        {
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Left);
          RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Right);
        }
      }
    }
  }

  private void Update()
  {
    // Set every frame, so CantFail is true throughout the CPU's turn and false during the
    // player's.
    RhythmNote.CantFail = !_showPlayer;
    // Outside the player's turn, drum presses do nothing here.
    if (_showPlayer)
    {
      if (_player.GetButtonDown("Drum Left")) 
      {
        _leftLeg.PlayAnimation("hit");
        
        SoundManagerScript.Instance.PlaySound("left");
      }
      if (_player.GetButtonDown("Drum Right")) 
      {
        _rightLeg.PlayAnimation("hit");
        
        SoundManagerScript.Instance.PlaySound("right");
      }
    }
  }
}
