/*
 * Runs a rhythm section in which a computer pair of sticks plays a phrase and the player repeats
 * it on their own pair. Start fetches player 0, starts the track and turns every beat into a note.
 * Named empty beats make the computer sticks strike or swap which pair is on screen. They also
 * flip _showPlayer, which Update reads each frame to choose whether notes can fail and whether
 * drum input strikes the player's sticks.
 */
using Rewired;
using UnityEngine;

public class MG_Xylophone : MonoBehaviour
{
    [SerializeField] MG_Xylophone_Sticks _leftStick, _rightStick, _cpuLeftStick, _cpuRightStick;

    Player _player;

    /// <summary>
    /// Starts false, so the computer has the turn and player input is ignored until a "showplayer"
    /// beat fires.
    /// </summary>
    bool _showPlayer;

    void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        RhythmSection.Instance.PlayTrack();
        InitXylophoneBeats();
    }

    /// <summary>
    /// Empty beats carry no player input and act only through their callback, matched by emptyName;
    /// names other than the five listed create no note. Left and Right beats make one note each,
    /// and Both makes one note per side, so the player must hit both drums.
    /// </summary>
    private void InitXylophoneBeats()
    {
        foreach (var item in RhythmSection.Instance._beats)
        {
            if (item.type == RhythmSection.BeatType.Empty)
            {
                if (item.emptyName == "cpuleft")
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Empty, x => { _cpuLeftStick.HitStick(); });
                if (item.emptyName == "cpuright")
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Empty, x => { _cpuRightStick.HitStick(); });
                if (item.emptyName == "cpuboth")
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Empty, x => { _cpuRightStick.HitStick(); _cpuLeftStick.HitStick(); });

                if (item.emptyName == "showcpu")
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Empty, x => { _cpuRightStick.Visible = true; _cpuLeftStick.Visible = true; _leftStick.Visible = false; _rightStick.Visible = false; _showPlayer = false; });
                if (item.emptyName == "showplayer")
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Empty, x => { _cpuRightStick.Visible = false; _cpuLeftStick.Visible = false; _leftStick.Visible = true; _rightStick.Visible = true; _showPlayer = true; });
            }
            else
            {
                if (item.type == RhythmSection.BeatType.Left)
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Left);
                
                if (item.type == RhythmSection.BeatType.Right)
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Right);

                if (item.type == RhythmSection.BeatType.Both)
                {
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Left);
                    RhythmNote.CreateDefaultNote(item, RhythmSection.BeatType.Right);
                }                
                    
            }
        }
    }

    void Update()
    {
        // While the computer has the turn, notes cannot be failed.
        RhythmNote.CantFail = !_showPlayer;

        // Strikes are purely visual and audible here; hit judging belongs to the notes made in
        // InitXylophoneBeats.
        if (_showPlayer)
        {
            if (_player.GetButtonDown("Drum Left"))
            {
                _leftStick.HitStick();
            }
            if (_player.GetButtonDown("Drum Right"))
            {
                _rightStick.HitStick();
            }
        }
        
        
    }
}
