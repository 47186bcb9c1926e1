/*
 * Runs a cooking microgame. On Awake it builds a random recipe and places one numbered text line
 * for each step. After that it tracks what the player does against that recipe. Ingredients report
 * where they are dropped through SetChopIngredient, UnSetChopIngredient and TryAddToSoup, and Chop
 * acts on whatever ingredient currently sits on the board. Soup only accepts ingredients once
 * FixedUpdate has moved the water level into place while the faucet runs. StirSoup ends the game
 * by comparing the added ingredients and seasoning flags with the recipe, then sets Won or Lost on
 * MicrogameController.
 */
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MG_BossRecipe : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance wins; ingredient scripts reach the
    /// game only through this field.
    /// </summary>
    public static MG_BossRecipe Instance;

    /// <summary>
    /// Distance per second that the soup content pivot moves toward its local origin while the
    /// stream is active.
    /// </summary>
    [SerializeField] private float _fillSpeed;

    [SerializeField] private Transform _knifePivot, _knifeTarget, _chopPosition , _soupContentPivot;
    [SerializeField] private GameObject _water, _stream;
    [SerializeField] private GameObject[] _smokeParts;
    [SerializeField] private Transform _dial, _dialTarget;
    [SerializeField] private MG_BossRecipe_Ingredient[] _ingredients;

    [SerializeField] private GameObject _instructionPrefab;
    [SerializeField] private Transform _instructionContainer;

    /// <summary>
    /// The ingredient currently on the chopping board, or null when the board is empty.
    /// </summary>
    private MG_BossRecipe_Ingredient _chopIngredient;
    private bool _waterFilled;
    /// <summary>
    /// Makes sure the water object is switched on by the first faucet toggle only, while later
    /// toggles just start and stop the stream.
    /// </summary>
    private bool _hasActivatedWater;
    /// <summary>
    /// Once true, FixedUpdate keeps turning the dial toward its target rotation.
    /// </summary>
    private bool _stove;

    private Recipe _recipe;
    /// <summary>
    /// Set by AddSalt and AddPepper and never cleared, so adding a seasoning once counts for the
    /// rest of the game.
    /// </summary>
    private bool _pepper,_salt;

    [Serializable]
    private struct Recipe
    {
        public bool salt;
        public bool pepper;
        public RecipeIngredient[] ingredients;
    }
    [Serializable]
    private struct RecipeIngredient
    {
        public string ingredientName;
        public bool chopped;
    }

    /// <summary>
    /// Filled by TryAddToSoup in the order ingredients go in; compared by value with the recipe, so
    /// both the name and the chopped flag must match.
    /// </summary>
    List<RecipeIngredient> _addedIngredients = new List<RecipeIngredient>();
    
    private void Awake()
    {
        Instance = this;
        // MakeRecipe must run first, because SetInstructions reads _recipe.
        MakeRecipe();
        SetInstructions();
    }

    private void SetInstructions()
    {
        int inst = 1;
        MakeInstruction(inst.ToString() + ". ADD WATER AND SET TO A BOIL");
        inst++;
        foreach (RecipeIngredient ing in _recipe.ingredients)
        {
            // For example, a recipe entry that is chopped produces a line like "2. ADD CHOPPED "
            // followed by the upper-cased name.
            MakeInstruction(inst.ToString()  + ". ADD " + (ing.chopped?"CHOPPED":"WHOLE") + " " + ing.ingredientName.ToUpper());
            inst++;
        }

        // No "no seasoning" case is needed, because MakeRecipe forces salt on whenever pepper is
        // off, so the final else always means salt only.
        if (_recipe.salt && _recipe.pepper)
        {
            MakeInstruction(inst.ToString() + ". ADD SALT AND PEPPER");
        }
        else if (_recipe.pepper)
        {
            MakeInstruction(inst.ToString() + ". ADD PEPPER");
        }
        else
        {
            MakeInstruction(inst.ToString() + ". ADD SALT");
        }
        inst++;


        MakeInstruction(inst.ToString() + ". STIR SOUP AND TASTE");

        Canvas.ForceUpdateCanvases();
        // fix for not updating on mid gmae
        VerticalLayoutGroup VLG = _instructionContainer.GetComponent<VerticalLayoutGroup>();
        // Turning the layout group off and back on makes it lay out the instruction lines that
        // were just instantiated.
        VLG.enabled = false;
        VLG.enabled = true;
    }

    private void MakeInstruction(string v)
    {
       // The instruction prefab needs a world-space TextMeshPro component; without one,
       // GetComponent returns null and setting the text fails.
       TextMeshPro TMPro = Instantiate(_instructionPrefab, _instructionContainer).GetComponent<TextMeshPro>();
        TMPro.text = v;
    }

    private void MakeRecipe()
    {
        // Random.Range with ints excludes its maximum, so the recipe takes between 2 and all of
        // the ingredients; with 4 ingredients it takes 2, 3 or 4. Names come from GameObject
        // names, which TryAddToSoup records the same way.
        var shuff = _ingredients.Shuffle();
        var takenIngr = shuff.Take(UnityEngine.Random.Range(2, _ingredients.Length+1));

        RecipeIngredient[] ingredients = takenIngr.ToArray().Select(x => {
            // Each chosen ingredient is marked chopped with a chance of about 70%.
            return new RecipeIngredient() { ingredientName = x.name, chopped = UnityEngine.Random.value >= 0.3f };
        }).ToArray();

        _recipe = new Recipe() { ingredients = ingredients, pepper = UnityEngine.Random.value > 0.3f, salt = UnityEngine.Random.value > 0.3f };
        _recipe.salt |= !_recipe.pepper; // the instructions call for salt when there is no pepper

    }

    private void FixedUpdate()
    {
        // Chop snaps the knife to its target rotation, and this eases it back to rest on each
        // fixed step.
        _knifePivot.localRotation = Quaternion.Lerp(_knifePivot.localRotation, Quaternion.identity, 10 * Time.deltaTime);

        // The water only rises while the stream is on, so closing the faucet pauses filling; once
        // the pivot reaches zero, _waterFilled stays true.
        if (!_waterFilled && _stream.gameObject.activeSelf)
        {
            _soupContentPivot.localPosition = Vector3.MoveTowards(_soupContentPivot.localPosition, Vector3.zero, _fillSpeed * Time.deltaTime);
            // An exact comparison works here because MoveTowards returns the target itself once it
            // is within one step.
            if (_soupContentPivot.localPosition == Vector3.zero)
            {
                _waterFilled = true;
            }
        }
        if (_stove)
        {
            _dial.localRotation = Quaternion.Lerp(_dial.localRotation, _dialTarget.localRotation, 10 * Time.deltaTime);

        }
    }

    public void SetChopIngredient(MG_BossRecipe_Ingredient ingr)
    {
        // The previous ingredient is moved to the spot the new one was picked up from, so the two
        // swap places.
        if (_chopIngredient)
        {
            _chopIngredient.transform.position = ingr.GetStartPos();
        }
        _chopIngredient = ingr;
        _chopIngredient.transform.position = _chopPosition.position;
    }

    public void Chop()
    {

        _chopIngredient?.Chop();
        // The knife snaps to its swing pose even when no ingredient is on the board.
        _knifePivot.localRotation = _knifeTarget.localRotation;
    }

    public bool TryAddToSoup(MG_BossRecipe_Ingredient ingr)
    {
        // Before the water is filled this returns false, and the ingredient then falls back to its
        // own safe-area check.
        if (_waterFilled)
        {
            ingr.gameObject.SetActive(false);
            ingr.AddToSoup();

            // Stores the chopped state as it is at the moment of adding, so chopping has to happen
            // before the drop.
            _addedIngredients.Add(new RecipeIngredient() { ingredientName = ingr.name, chopped = ingr.IsChopped() });

            return true;
        }
        return false;
    }

    public void ToggleFaucet()
    {
        // Each call flips the stream on or off.
        _stream.gameObject.SetActive(!_stream.gameObject.activeSelf);
        if (!_hasActivatedWater)
        {
            _hasActivatedWater = true;
            _water.gameObject.SetActive(true);
        }
    }

    public void PlayAnimation(Animation animation)
    {
        animation.Play();
    }

    public void EnableStove()
    {
        _stove = true;
        StartCoroutine(SmokeCor());
    }

    /// <summary>
    /// Waits for the water to be filled. Then, while the game is busy, it turns on one randomly
    /// chosen inactive smoke part each second, pausing whenever every part is already active.
    /// </summary>
    IEnumerator SmokeCor()
    {
        yield return new WaitUntil(() => _waterFilled);
        while (MicrogameController.Instance.IsGameBusy())
        {
            yield return new WaitUntil(() => _smokeParts.Any(x => !x.activeSelf));
            _smokeParts.Where(x => !x.activeSelf).ToArray().Shuffle().First().SetActive(true);
            yield return new WaitForSeconds(1);
        }
    }

    public void AddSalt()
    {
        _salt = true;
    }
    public void AddPepper()
    {
        _pepper = true;
    }
    public void StirSoup()
    {
        // All three parts must match, so adding a seasoning the recipe does not ask for also
        // loses.
        if (GotIngredientsRight() && _recipe.salt ==_salt && _recipe.pepper == _pepper)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
            return;
        }
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);

    }

    private bool GotIngredientsRight()
    {
        // Order does not matter. For a recipe of a chopped carrot and a whole onion, adding the
        // whole onion and then the chopped carrot passes, while adding a whole carrot fails the
        // Contains check.
        return _addedIngredients.All(x => _recipe.ingredients.Contains(x)) && _addedIngredients.Count == _recipe.ingredients.Length;
    }

    public void UnSetChopIngredient(MG_BossRecipe_Ingredient ingr)
    {
        // Only clears the board when this ingredient is the one on it, so dragging some other
        // ingredient elsewhere leaves the board as it is.
        if (ingr == _chopIngredient)
        {
            _chopIngredient = null;
        }
    }

}
