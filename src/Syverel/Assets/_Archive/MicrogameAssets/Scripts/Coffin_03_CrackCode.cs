/*
 * Builds a three-digit code puzzle. Three distinct values from 0 to 8 are drawn, and post-its at
 * those location indexes show number sprites that give their order. Nine key buttons are shuffled
 * onto the button locations. The expected key sequence is read from the shuffled buttons, and
 * CheckPassword compares entered keys against it, winning or losing at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MG_CrackCode : MonoBehaviour
{
    /// <summary>
    /// Indexed by password digit, so it needs at least nine entries to cover digits up to 8.
    /// </summary>
    [SerializeField] private List<Transform> _postItLocations = new();

    [SerializeField] private List<Sprite> _numberSprites = new();

    [Space]
    [SerializeField] private GameObject _buttonPrefab;
    [SerializeField] private List<Transform> _buttonLocations = new();

    [Space]
    [SerializeField] private ShakeScript _phoneShake;
    [SerializeField] private TransformLerper _phoneLerper;
    [SerializeField] private Squishy3D _safeSquish;

    private List<int> _password = new();

    private int _maxInt = 9;
    private List<int> _possibleNumbers = new();
    private List<GameObject> _possibleButtons = new();

    private List<KeyCombo.ComboKey> _keyPassword = new();

    private void Start()
    {
        CreatePassword();
        SetPostitLocation();
        RandomizeButtonLocations();
    }

    private void CreatePassword()
    {
        for (int i = 0; i < _maxInt; i++)
        {
            _possibleNumbers.Add(i);
        }

        _possibleNumbers = _possibleNumbers.Shuffle().ToList();
        // The first three of the shuffled 0 to 8 list are always distinct, e.g. 5, 0, 7.
        _password.AddRange(_possibleNumbers.GetRange(0, 3));
    }

    private void SetPostitLocation()
    {
        for (int i = 0; i < _password.Count; i++)
        {
            // Example: if 5 is the first digit, the post-it at location 5 shows sprite 0, marking
            // that spot as first.
            _postItLocations[_password[i]].GetComponent<SpriteRenderer>().sprite = _numberSprites[i];
        }
    }

    private void RandomizeButtonLocations()
    {
        for (int i = 0; i < _maxInt; i++)
        {
            var button = Instantiate(_buttonPrefab, transform);
            // Button i gets key value i + 1, so keys run 1 to 9 before shuffling.
            button.GetComponentInChildren<KeyCap>().Key = (KeyCombo.ComboKey)(i + 1);
            _possibleButtons.Add(button);
        }

        _possibleButtons = _possibleButtons.Shuffle().ToList();
        // Must run after the shuffle and before placement. Digit d picks the button that will sit
        // at button location d, the same index as its post-it.
        CreateKeyPassword();

        for (int i = 0; i < _buttonLocations.Count; i++)
        {
            _possibleButtons[i].transform.parent = _buttonLocations[i];
            _possibleButtons[i].transform.localPosition = Vector3.zero;
        }
    }

    private void CreateKeyPassword()
    {
        for (int i = 0; i < _password.Count; i++)
        {
            _keyPassword.Add(_possibleButtons[_password[i]].GetComponentInChildren<KeyCap>().Key);
        }
    }

    public void CheckPassword(KeyCombo.ComboKey[] input)
    {
        Debug.Log(input.Length.ToString());
        // Needs the exact keys in the same order and the same length; any other input loses.
        if (input.SequenceEqual(_keyPassword))
        {
            _phoneLerper.MoveToNode("dest", 0.01f);
            _safeSquish.Squish();
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0.5f, 1f);
        }
        else
        {
            _phoneShake.ShakeSimple();
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost, false, 0.5f, 1f);
        }
    }
}
