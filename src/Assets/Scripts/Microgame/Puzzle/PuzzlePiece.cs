using UnityEngine;

// A spot of the puzzle picture: its piece, let go close enough, snaps into it and stays.
public class PuzzlePiece : MonoBehaviour
{
    public bool CorrectPiecePlaced { get; private set; }

    [SerializeField] private CursorObject _piece;
    [SerializeField] private float _snapDistance = 0.5f;

    private void Update()
    {
        if (!CorrectPiecePlaced && !_piece.Dragging && Vector2.Distance(_piece.transform.position, transform.position) < _snapDistance)
        {
            CorrectPiecePlaced = true;
            _piece.transform.position = transform.position;
            _piece.IsClickable = false;
            MG_Puzzle.Instance.CheckCompletion();
        }
    }
}
