/*
 * Collects combo keys into a fixed-length field shown on _inputRends. Keys come from any combo
 * action pressed while the microgame is busy, or from DoInput and DoInputWithKeyCap. Each key
 * reveals the next slot with a keyboard or console sprite and fires _onDoInput. _onCompleteField
 * receives the whole array once every slot is filled, and sprites are redrawn when the active
 * controller type changes.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Rewired;
using MyBox;


[System.Serializable]
public class ComboKeyArrayEvent : UnityEvent<KeyCombo.ComboKey[]> {}

public class KeyCapInputDisplay : MonoBehaviour
{
    [SerializeField] UnityEvent _onDoInput;
    [SerializeField] ComboKeyArrayEvent _onCompleteField;
    List<KeyCombo.ComboKey> _input = new List<KeyCombo.ComboKey>();
    [SerializeField] SpriteRenderer[] _inputRends;
    [Header("References"), SerializeField] Sprite[] _keySprites;
    [SerializeField] Sprite[] _consoleKeySprites;

    Player _player;
    ControllerType _lastInputType;
    string[] _cachedActionStrings;
    string _inputtedAction;

    [SerializeField] bool _canInputAnyKey = true;

    // Start is called before the first frame update
    void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        _lastInputType = ReInput.controllers.GetLastActiveControllerType();
        _inputRends.ForEach(x => x.gameObject.SetActive(false));
        _cachedActionStrings = KeyCombo.GetAllActionStrings();
    }

    public void DoInputWithKeyCap(KeyCap cap) {
        DoInput(cap.Key);
    }

    public void DoInput(KeyCombo.ComboKey key) {
        // Keys beyond the slot count are dropped; the list is never cleared here, so a full field
        // stays full.
        if (_input.Count < _inputRends.Length) {
            _input.Add(key);
            _onDoInput.Invoke();
            // Completion fires before the last slot's sprite is shown. E.g. with 4 slots, the
            // fourth key raises it with all four keys.
            if (_input.Count == _inputRends.Length) {
                _onCompleteField.Invoke(_input.ToArray());
            }
            _inputRends[_input.Count - 1].gameObject.SetActive(true);
            _inputRends[_input.Count - 1].sprite = ReInput.controllers.GetLastActiveControllerType() != ControllerType.Joystick ? _keySprites[(int)_input[_input.Count - 1] - 1] : _consoleKeySprites[(int)_input[_input.Count - 1] - 1];
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_lastInputType != ReInput.controllers.GetLastActiveControllerType()) {
            UpdateControllerVisuals();
        }

        if (MicrogameController.Instance.IsGameBusy()) {
            // Takes the first action pressed this frame in cached order; other simultaneous
            // presses are ignored.
            _inputtedAction = _cachedActionStrings.FirstOrDefault(x => _player.GetButtonDown(x));
            if (_inputtedAction != null && _inputtedAction != "") {
                DoInput(KeyCombo.ActionStringToComboKey(_inputtedAction));
            }
        }
    }

    void UpdateControllerVisuals() {
        // With no input yet, the stored type is not updated, so Update repeats this check every
        // frame until a key is entered.
        if (_input.Count > 0) {
            _lastInputType = ReInput.controllers.GetLastActiveControllerType();
            for (int i = 0; i < _inputRends.Length && i < _input.Count; i++) {
                var rend = _inputRends[i];
                if (_lastInputType != ControllerType.Joystick) {
                    rend.sprite = _keySprites[(int)_input[i] - 1];
                } else {
                    rend.sprite = _consoleKeySprites[(int)_input[i] - 1];
                }
            }
        }
    }
}
