/*
 * Picks a random number of difference pieces between the min and max, inclusive, and shows those.
 * Every other piece is told to ignore its difference. FoundDifference removes each found chosen
 * piece and wins when none remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class MG_Differences : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;

    [SerializeField] private List<DifferencePiece> _differences = new();

    [Space]
    [SerializeField] private int _minDifferences;
    [Space]
    [SerializeField] private int _maxDifferences;

    private List<DifferencePiece> _chosenPieces = new();

    private void Start()
    {
        var desiredDifferenceCount = Random.Range(_minDifferences, _maxDifferences + 1);
        // This is the same list object as _differences, not a copy. The removals below shrink the
        // serialized list, leaving it with only the unchosen pieces.
        var diffClone = _differences;

        for(int i = 0; i < desiredDifferenceCount; i++)
        {
            var randIndex = Random.Range(0, diffClone.Count);
            _chosenPieces.Add(diffClone[randIndex]);
            diffClone.RemoveAt(randIndex);
        }

        foreach(var piece in _chosenPieces)
        {
            piece.ShowDifference();
        }

        foreach(var piece in diffClone)
        {
            piece.IgnoreDifference();
        }
    }

    public void FoundDifference(DifferencePiece piece)
    {
        if (_chosenPieces.Contains(piece))
        {
            _snd.PlaySoundSimple("found");
            _chosenPieces.Remove(piece);
        }

        // Checked on every call, even when the piece passed in wasn't chosen.
        if (_chosenPieces.Count == 0)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0f, 1f);
        }
    }
}
