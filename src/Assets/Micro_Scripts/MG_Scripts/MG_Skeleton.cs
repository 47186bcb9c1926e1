/*
 * Runs a skeleton-assembly microgame. Start takes the first three pieces in Shuffle order, or
 * fewer if _pieces is shorter, swaps their positions among themselves and prepares them. GameCor
 * then highlights one piece at a time and waits for it to be fitted before moving on. Each fit
 * plays the assembly sound with a pitch argument that rises by _pitchIncrease. Once all the chosen
 * pieces are fitted, the game is won. FixedUpdate loops the move sound while a direction is held.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Rewired;
using static MicrogameController;

public class MG_Skeleton : MonoBehaviour
{
    private Player _player;

    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private MG_Skeleton_Piece[] _pieces;

    [SerializeField]
    private float _pitchIncrease = 0.2f;

    MG_Skeleton_Piece[] _selection;
    Vector3[] _selectionPositions;

    float _pitchChange;

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
        _pitchChange = _pitchIncrease;
    }

    private void Start()
    {
        _selection = _pieces.Shuffle().Take(3).ToArray();

        // Positions are collected in a second Shuffle order and written back by index, so the
        // chosen pieces swap places with one another.
        _selectionPositions = _selection.Shuffle().Select(x => x.transform.position).ToArray();

        for (int i = 0; i < _selectionPositions.Length; i++)
        {
            _selection[i].transform.position = _selectionPositions[i];
        }

        _selection.ForEach(x => x.Prepare());

        StartCoroutine(GameCor());
    }

    IEnumerator GameCor()
    {
        foreach (var piece in _selection)
        {
            piece.Highlight();           
            yield return new WaitUntil(() => piece.Fitted);
            // The first fit passes _pitchIncrease, then twice and three times that; with the
            // default, 0.2, 0.4 and 0.6.
            _snd.PlaySound("assembly", false, 1, 0, _pitchChange);
            _pitchChange += _pitchIncrease;
        }

        Instance.SetGameState(GameState.Won, false, 0, 1);
    }

    private void FixedUpdate()
    {
        // Axis values are truncated to int, so only a fully pushed axis counts as movement.
        var direction = new Vector2((int)_player.GetAxisRaw("Move Horizontal"), (int)_player.GetAxisRaw("Move Vertical"));

        if (direction.magnitude > 0)
        {
            _snd.PlaySound("move", true);
        }
        else
        {
            _snd.StopSound("move");
        }
    }
}
