using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

/// <summary>
/// Handles KeyCombo.
/// Has its own OnCompleted event which is invoked when the key press sequence is successfully completed. Raised from within Update()
/// </summary>
[Serializable]
public class KeyCombo : MonoBehaviour
{
    /// <summary>
    /// Only one combo takes input at a time. It is claimed by the first combo whose first key is
    /// pressed.
    /// </summary>
    public static KeyCombo CurrentActiveCombo;
    [SerializeField] private TextAlignment _alignment = TextAlignment.Center;

    /// <summary>
    /// Serialized key combo
    /// </summary>
    [SerializeField]
    private ComboKey[] _combo;
    [MyBox.FoldoutAttribute("References", true)][SerializeField] private GameObject _keyPrefab;
    [SerializeField] private UnityEngine.Transform _keyContainer;
    [SerializeField]  public float KeyOffset;
    [SerializeField] public int _orderInLayer;
    [SerializeField]
    private UnityEvent _onCompleted;
    [SerializeField]
    private UnityEvent _onCorrectInput;
    [SerializeField]
    private UnityEvent _onMistake;

    
    /// <summary>
    /// For cleanly placing keycaps in Uppercase letters (non-japanese/cyrillic)
    /// </summary>
    public Material SpriteMaterial;

    /// <summary>
    ///Enum representing all available key codes
    /// </summary>
    [Serializable]
    public enum ComboKey
    {
        RANDOM,
        D,
        R,
        F,
        T,
        G,
        Y,
        H,
        U,
        J,
        K
    }

    public Color DefaultColor;
    public Color ReadyHighlightColor;

    /// <summary>
    /// Used as a list of keys which have already been used by another key combo at least once, so they don't double up
    /// </summary>
    public static HashSet<ComboKey> UsedFirstKeys = new HashSet<ComboKey>();

    /// <summary>
    /// All available key cap base sprites used.
    /// </summary>
    public Sprite[] SpriteSet;

    List<KeyCap> _keys= new List<KeyCap>();
    
    Player _player;

    /// <summary>
    /// Array containing each possible "action string" for players to input. e.g Key_D
    /// </summary>
    string[] _enumArray;
    private ComboKey _firstKey;

    /// <summary>
    /// Start this instance. Sets up _player, _enumArray and creates KeyCaps
    /// </summary>
    void Start()
    {
        //puts all action strings into the string array
        _enumArray = Enum.GetValues(typeof(ComboKey)).Cast<ComboKey>().Skip(1).Select(x => "Key_" + x.ToString()).ToArray();
        _player = ReInput.players.GetPlayer(0);
        CreateKeys();

    }

    /// <summary>
    /// Update is called once per frame.
    /// Handles any input from the player and invokes events accordingly
    /// </summary>
    void Update()
    {
        // Input is ignored once the game is no longer busy or no keys remain.
        if (!MicrogameController.Instance.IsGameBusy() ||_keys.Count==0)
        {
            return;
        }

        
        if (CurrentActiveCombo == null && _player.GetButtonDown(_keys[0].GetActionName()))
        {
            // Claiming the combo already consumes the first key. The return stops that same press
            // from being read again below in this frame.
            CurrentActiveCombo = this;
            _keys.ForEach(x=>x.Highlight());
            _keys[0].OnPress();
            _keys[0].ReadyHighlight();

            _onCorrectInput.Invoke();
                return;

        }

        if (CurrentActiveCombo == this)
        {
            if (_player.GetButtonDown(_keys[0].GetActionName()))
            {
                // The key is captured before the press, because the count check below relies on
                // the pressed key having left _keys.
                KeyCap lastKey = _keys[0];
                _keys[0].OnPress();
                _onCorrectInput.Invoke();
                if (_keys.Count == 0)
                {
                    _onCompleted.Invoke();
                    // Frees this first key for other combos.
                    UsedFirstKeys.Remove(_firstKey);
                    StartCoroutine(DestroyCor(lastKey)); // we do this because there's an animation attached to button destruction.
                }
                else
                {
                    _keys[0].ReadyHighlight();
                }
            }
            else if (AnyKeyDown())
            {
                _onMistake.Invoke();
                _keys[0].OnMistake();
                MicrogameController.Instance.RemoveHealth();
            }
        }

    }

    internal static ComboKey ActionStringToComboKey(string actionString)
    {
        // Relies on every enum name being a single letter. For example, "Key_D" gives 'D' and then
        // ComboKey.D. An unknown letter makes Enum.Parse throw.
        char lastChar = actionString.Last();
        return (KeyCombo.ComboKey) Enum.Parse(typeof(KeyCombo.ComboKey), lastChar.ToString());
    }

    private IEnumerator DestroyCor(KeyCap lastKey)
    {
        // Waits for the last key cap to be destroyed, which Unity reports as null, before
        // destroying the combo.
        yield return new WaitUntil(() => lastKey == null);
        Destroy(gameObject);

    }

    /// <summary>
    /// Checks whether any of the combo keys was pressed this frame.
    /// </summary>
    /// <returns>True if any action in _enumArray was pressed</returns>
    bool AnyKeyDown()
    {
        foreach (var key in _enumArray)
        {
            if (_player.GetButtonDown(key))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// For Editor use.
    /// Just a glorified "refresh now" button.
    /// </summary>
    [ButtonMethod]
    void PreviewKeysInEditor()
    {
        if (Application.isPlaying) { return; }
        CreateKeys();
    }
/// <summary>
/// Destroy any exist keys objects, and creates one per item in _combo[] array. 
/// </summary>
    void CreateKeys()
    {
        ClearKeys();

        for (int i = 0; i < _combo.Length; i++)
        {
            ComboKey key = CreateKey(_combo[i]);
            // Only recorded in play mode, so editor previews do not fill the static set. The value
            // stored is whatever Init returned.
            if (i == 0 && Application.isPlaying)
            {
                _firstKey = key;
                UsedFirstKeys.Add(key);
            }
        }

        UpdateKeyCapPositions(true);

    }

    /// <summary>
    /// Realign the key caps to their intended position (due to deactivating a key).
    /// </summary>
    /// <param name="isInit"></param>
    private void UpdateKeyCapPositions(bool isInit)
    {
        for (int i = 0; i < _keys.Count; i++)
        {
            _keys[i].SetPosition(i, _alignment, _keys.Count, isInit);
        }
    }

    /// <summary>
    /// Best effort way of destroying all existing KeyCaps
    /// </summary>
    void ClearKeys()
    {
        // The children are copied first, because destroying them while iterating the transform
        // changes the child list. DestroyImmediate lets this also run from the edit-mode preview.
        foreach (Transform child in _keyContainer.Cast<Transform>().ToArray())
        {
            DestroyImmediate(child.gameObject);
        }
        _keys.Clear();
    }

    /// <summary>
    /// Create an instance of a KeyCap,
    /// Initializes sprite, size and position (based on local child object "container")
    /// </summary>
    /// <param name="key"></param>
    /// <returns>Parsed enum key pressed</returns>
    ComboKey CreateKey(ComboKey key)
    {
        KeyCap instance = Instantiate(_keyPrefab, gameObject.transform.Find("container")).GetComponent<KeyCap>();
        _keys.Add(instance);
        return instance.Init(key,this,_orderInLayer);
    }

    internal void RemoveKey(KeyCap keyCap)
    {
        _keys.Remove(keyCap);
        UpdateKeyCapPositions(false);
    }

    /// <summary>
    /// Gets the action strings of all keys in the enum. 
    /// </summary>
    /// <returns>e.g. "Key_D"</returns>
    internal static string[] GetAllActionStrings()
    {
        // Unlike _enumArray, this includes RANDOM as "Key_RANDOM".
        return Enum.GetValues(typeof(ComboKey)).Cast<ComboKey>().Select(x => "Key_" + x.ToString()).ToArray();
    }
}
