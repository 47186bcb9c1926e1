/*
 * Picks one configured puzzle at random on start. It copies which of that puzzle's pieces are
 * active onto the matching _pieces objects by index, then keeps only the active pieces as the set
 * to check. CheckCompletion sets the game to Won once every piece in that set reports a correct
 * placement.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_Puzzle : MonoBehaviour
{
    public static MG_Puzzle Instance;

    [Space]
    [SerializeField]
    private List<GameObject> _puzzles = new List<GameObject>();

    [SerializeField]
    private List<GameObject> _pieces = new List<GameObject>();

    [SerializeField]
    private SoundManagerScript _snd;
    /// <summary>
    /// First filled with all pieces, inactive ones included, for the index mirror. It is then
    /// replaced with only the active ones.
    /// </summary>
    private List<PuzzlePiece> _chosenPuzzle = new List<PuzzlePiece>();

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        StartCoroutine(ChoosePuzzle());
    }

    private IEnumerator ChoosePuzzle()
    {
        int choice = Random.Range(0, _puzzles.Count);

        _puzzles[choice].SetActive(true);
        _chosenPuzzle.AddRange(_puzzles[choice].GetComponentsInChildren<PuzzlePiece>(true));

        // The chosen puzzle must have at least _pieces.Count PuzzlePiece children, because
        // _pieces[i] is paired with child i.
        for (int i = 0; i < _pieces.Count; i++)
        {
            _pieces[i].SetActive(_chosenPuzzle[i].gameObject.activeSelf);
        }
        
        _chosenPuzzle.Clear();
        _chosenPuzzle.AddRange(_puzzles[choice].GetComponentsInChildren<PuzzlePiece>());

        yield return new WaitForSeconds(1.5f);
    }

    public void CheckCompletion()
    {
        int correct = 0;

        // Plays "correct" once for every placed piece on each call, not only for newly placed
        // ones.
        foreach (var p in _chosenPuzzle)
        {
            if (p.CorrectPiecePlaced)
            {
                _snd.PlaySoundSimple("correct");
                correct++;
            }
        }

        // If the chosen puzzle has no active pieces, 0 >= 0 holds and the game is won at once.
        if (correct >= _chosenPuzzle.Count)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }
    }
}
