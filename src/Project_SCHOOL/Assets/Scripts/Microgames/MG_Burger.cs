/*
 * Burger-stacking microgame. At start it builds a random expected stack (bottom bun, random
 * fillings, top bun), draws it as a preview, and slides in a clipboard after one microgame second.
 * Each MG_Burger_Piece click calls UpdateBurger, which compares the new piece with the expected
 * piece at the same index. A mismatch loses at once. A match draws that piece on the player's
 * stack, and matching the full length wins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_Burger : MonoBehaviour
{


    /// <summary>
    /// The order of these values matters. Values 2 to 4 are the fillings that PreviewBurger picks,
    /// and each value is used as an index into _burgerPieceSprite and _specificIngredientOffset, so
    /// both lists need one entry per value in this order.
    /// </summary>
    public enum BurgerPiece
    {
        Top,
        Bottom,
        Lettuce,
        Meat,
        Tomato,
    }

    [Space]
    [SerializeField] private int _minBurgerSize;
    [SerializeField] private int _maxBurgerSize;
    [Space]
    [SerializeField] private List<Sprite> _burgerPieceSprite = new List<Sprite>();
    /// <summary>
    /// A vertical step for each piece type, multiplied by the piece's index in the stack to get its
    /// height.
    /// </summary>
    [SerializeField] private List<float> _specificIngredientOffset = new List<float>();

    [Space]
    [SerializeField] private Transform _previewLocation;
    [SerializeField] private GameObject _previewSpriteGO;
    [SerializeField] private float _ingredientOffset;
    
    [Space]
    [SerializeField] private Transform _burgerLocation;
    [SerializeField] private GameObject _burgerSpriteGO;

    [Space]
    [SerializeField] private TransformLerper _clipboardLerper;

    private bool _updatePos;
    /// <summary>
    /// The index of the most recently added piece, which DisplayPlayerBurger uses as its stack
    /// position.
    /// </summary>
    private int _addedBurgerPieces;

    List<BurgerPiece> _expectedBurger = new List<BurgerPiece>();
    List<BurgerPiece> _currentBurger = new List<BurgerPiece>();
    List<Transform> _tempTransform = new List<Transform>();

    // Start is called before the first frame update
    private void Start()
    {
        PreviewBurger();
        StartCoroutine(ShowClipboard());
        
    }
    private IEnumerator ShowClipboard()
    {
        yield return new WaitForMicroGameSeconds(1);
        _clipboardLerper.MoveToNode("dest",0.01f);
    }

    private void PreviewBurger()
    {
        _expectedBurger.Add(BurgerPiece.Bottom);
        // For example, with a minimum of 2 and a maximum of 3 this gives 2 or 3 fillings, so 4 or
        // 5 pieces in total.
        int burgersize = Random.Range(_minBurgerSize, _maxBurgerSize + 1);
        for (int i = 0; i < burgersize; i++)
        {
            // The integer Range excludes 5, so this yields 2, 3 or 4: Lettuce, Meat or Tomato.
            int burgers = Random.Range(2, 5);
            _expectedBurger.Add((BurgerPiece)burgers);
        }
        _expectedBurger.Add(BurgerPiece.Top);

        DisplayBurger();
    }

    private void DisplayBurger()
    {
        for (int i = 0; i < _expectedBurger.Count; i++)
        {
            // Indexes 0 and 1 both use a multiplier of 1. With a bottom offset of 0.2 and a scale
            // x of 1, the bun sits 0.2 up; a filling at index 3 with an offset of 0.15 sits 0.45
            // up.
            int tempMockOffset = i == 0 ? 1 : i;

            var testThing = Instantiate(_previewSpriteGO, _previewLocation);
            testThing.transform.position = _previewLocation.position + new Vector3(0, _previewLocation.localScale.x * (tempMockOffset * _specificIngredientOffset[(int)_expectedBurger[i]]), 0);
            
            SpriteRenderer sr = testThing.GetComponent<SpriteRenderer>();
            sr.sprite = _burgerPieceSprite[(int)_expectedBurger[i]];
            // Higher pieces get lower sorting orders, so each piece draws behind the ones below it
            // and the bottom bun draws in front.
            sr.sortingOrder = -i;
        }

    }

    private void DisplayPlayerBurger()
    {
        var testThing = Instantiate(_burgerSpriteGO, _burgerLocation);
        // Only called after a match, so the expected piece equals the added one. Unlike the
        // preview, index 0 is not raised to 1, so the first piece sits exactly at _burgerLocation.
        testThing.transform.position = _burgerLocation.position + new Vector3(0, _burgerLocation.localScale.x * (_addedBurgerPieces * _specificIngredientOffset[(int)_expectedBurger[_addedBurgerPieces]]), 0);

        SpriteRenderer sr = testThing.GetComponent<SpriteRenderer>();
        sr.sprite = _burgerPieceSprite[(int)_expectedBurger[_addedBurgerPieces]];
        sr.sortingOrder = -_addedBurgerPieces;

        // The player piece prefab must carry a Squishy3D component, or this call fails.
        var squish = testThing.GetComponent<Squishy3D>();
        squish.Squish();
    }

    public void UpdateBurger(BurgerPiece piece)
    {
        _currentBurger.Add(piece);
        // The list only grows, so this is the index the new piece must match in _expectedBurger.
        _addedBurgerPieces = _currentBurger.Count - 1;

        if (_currentBurger[_addedBurgerPieces] == _expectedBurger[_addedBurgerPieces])
        {
            Debug.Log("added correct burgerpiece");
            DisplayPlayerBurger();
            // Any mismatch loses straight away, so reaching the expected count means every piece
            // matched.
            if (_currentBurger.Count >= _expectedBurger.Count)
            {
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won); 
            }

        }
        else
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        }
    }

    /// <summary>
    /// Returns the preview height multiplier for index i before scaling by the preview location:
    /// that piece's offset times i, with index 0 counted as 1.
    /// </summary>
    private float GetBurgerPosition(int i)
    {
        if (i == 0) return _specificIngredientOffset[(int)_expectedBurger[i]];

        return (i == 0 ? 1 : i) * _specificIngredientOffset[(int)_expectedBurger[i]];
    }


}
