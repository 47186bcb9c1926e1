/*
 * Runs a pairs game: polaroids go to random distinct positions, and each one passed to CheckMatch
 * fills one of two slots. When both slots are full their types are compared, both polaroids are
 * told the result and the slots are cleared; four correct pairs win.
 */
using Rewired;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_Memory : MonoBehaviour
{
    public static MG_Memory Instance;
    [SerializeField] private SoundManagerScript _snd;

    [SerializeField] private List<Transform> _polaroidPositions = new List<Transform>();
    [SerializeField] private List<Polaroid> _polaroids = new List<Polaroid>();

    private int _matchesNeeded = 4;
    private int _currentMatches;

    private List<Transform> _tempPositions = new List<Transform>();

    private Polaroid _pol1;
    private Polaroid _pol2;
    void Awake()
    {
        // Static reference, replaced by whichever instance wakes last.
        Instance = this;
    }


    void Start()
    {
        // Assigns the same list, not a copy, so each RemoveAt also shrinks _polaroidPositions;
        // removing used spots keeps polaroids apart and needs at least as many positions as
        // polaroids.
        _tempPositions = _polaroidPositions;
        foreach (Polaroid pol in _polaroids)
        {
            int r = Random.Range(0, _tempPositions.Count);
            pol.transform.position = _tempPositions[r].position;
            _tempPositions.RemoveAt(r);
        }
    }

    public void Match()
    {
        _currentMatches++;
        _snd.PlaySoundSimple("match");
        // _matchesNeeded is fixed at 4, so the fourth correct pair wins.
        if (_currentMatches >= _matchesNeeded)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 1f, 0f);
        }
    }

    public void CheckMatch(Polaroid pol)
    {
        if (_pol1 == null)
            _pol1 = pol;
        else if (_pol2 == null)
            _pol2 = pol;
        // Both slots are cleared after the comparison whatever the outcome, so the next report
        // starts a new pair.
        if (_pol1 != null && _pol2 != null)
        {
            if (_pol1.Type == _pol2.Type)
            {
                _pol1.CorrectMatch();
                _pol2.CorrectMatch();
                
                Match();
            }
            else
            {
                _snd.PlaySoundSimple("nomatch");
                _pol1.FalseMatch();
                _pol2.FalseMatch();
            }
            _pol1 = null; _pol2 = null;
        }
    }
}
