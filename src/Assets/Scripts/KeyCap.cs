/*
 * Shows one key of a key combo as a sprite. A standalone cap (no KeyCombo) reads its own Rewired
 * action and shows a press color. A cap owned by a KeyCombo takes its material, colors, spacing
 * and sprite overrides from it and tells it when the key is removed. Init resolves RANDOM to a
 * concrete key, applies overrides by sprite name, and picks a keyboard or console sprite from the
 * last active controller; Update swaps the sprite when that controller type changes. OnPress
 * squishes the cap, flashes it white and fires _onPress; a combo cap is then destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using MyBox;
using Rewired;

public class KeyCap : MonoBehaviour {
    [SerializeField, ConditionalField("_keyCombo", true)] Color _pressColor;
    [ConditionalField("_keyCombo", true)] public KeyCombo.ComboKey Key;
    [ConditionalField("_keyCombo", true)] public bool CanPress = true;
    [SerializeField, ConditionalField("_keyCombo", true)] bool _deleteOnPress;
    [SerializeField, ConditionalField("_keyCombo", true)] UnityEvent _onPress;
    [Header("References"), SerializeField] Sprite[] _sprites;
    [SerializeField] Sprite[] _consoleSprites;
    [SerializeField] SpriteRenderer _rend;
    [SerializeField] GameObject _highlight;
    [SerializeField] ShakeScript _shake;
    [SerializeField] Squishy3D _squish;
    Vector3 _targetLocalPosition;
    /// <summary>
    /// Null for a standalone cap. Start sets _startColor and _player only while this is still null,
    /// so a combo cap depends on its owner calling Init before Start.
    /// </summary>
    KeyCombo _keyCombo;
    ControllerType _lastInputMode;
    Coroutine _mistakeCor;
    Player _player;
    Color _startColor;
    string _actionNameString;

    void Start() {
        if (_keyCombo == null) {
            _startColor = _rend.color;
            _player = ReInput.players.GetPlayer(0);
            Init(Key, null, _rend.sortingOrder);
        }
    }

    public KeyCombo.ComboKey Init(KeyCombo.ComboKey key, KeyCombo keyCombo, int orderInLayer) {
        if (key == KeyCombo.ComboKey.RANDOM) {
            // Skip(1) drops the first enum value. The values not in KeyCombo.UsedFirstKeys are
            // shuffled and the first is taken; First throws if none remain.
            key = Enum.GetValues(typeof(KeyCombo.ComboKey)).Cast<KeyCombo.ComboKey>().Skip(1).Where(x => !KeyCombo.UsedFirstKeys.Contains(x)).Shuffle<KeyCombo.ComboKey>().First();
        }
        Key = key;
        _keyCombo = keyCombo;
        _actionNameString = "Key_" + Key;

        // Each sprite in the combo's SpriteSet replaces the keyboard sprite with the same name;
        // console sprites are searched only when no keyboard sprite matches.
        if (_keyCombo && _keyCombo.SpriteSet.Length > 0) {
            foreach (var set in _keyCombo.SpriteSet) {
                bool gtfo = false;
                for (int i = 0; i < _sprites.Length; i++) {
                    if (_sprites[i].name == set.name) {
                        _sprites[i] = set;
                        gtfo = true;
                        break;
                    }
                }
                if (gtfo) {
                    continue;
                }
                for (int i = 0; i < _consoleSprites.Length; i++) {
                    if (_consoleSprites[i].name == set.name) {
                        _consoleSprites[i] = set;
                        break;
                    }
                }
            }
        }

        UpdateControllerVisuals();
        _rend.sortingOrder = orderInLayer;

        if (_keyCombo) {
            // Each cap gets its own material instance built from the combo's material.
            _rend.material = new Material(_keyCombo.SpriteMaterial);
            _rend.color = _keyCombo.DefaultColor;
        }

        return key;
    }

    void UpdateControllerVisuals() {
        // Outside play mode, such as in the inspector preview, the cached controller type is used
        // instead of querying Rewired.
        if (Application.isPlaying) {
            _lastInputMode = ReInput.controllers.GetLastActiveControllerType();
        }
        if (_lastInputMode != ControllerType.Joystick) {
            // The index is the enum value minus one, so element 0 holds the sprite for enum value
            // 1; any controller type other than Joystick uses the keyboard set.
            _rend.sprite = _sprites[(int)Key - 1];
            return;
        }
        _rend.sprite = _consoleSprites[(int)Key - 1];
    }

    // Update is called once per frame
    void Update() {
        // A cap that cannot be pressed also stops refreshing its sprite on controller changes.
        if (!CanPress) {
            return;
        }
        if (_lastInputMode != ReInput.controllers.GetLastActiveControllerType()) {
            UpdateControllerVisuals();
        }
        // Only standalone caps read input here; combo caps are pressed from outside through
        // OnPress.
        if (!_keyCombo) {
            if (_player.GetButtonDown(GetActionName())) {
                OnPress();
            }
            _rend.color = _player.GetButton(GetActionName()) ? _pressColor : _startColor;
        }
    }

    internal void SetPosition(int i, TextAlignment alignment, int count, bool isInit) {
        switch (alignment) {
            case TextAlignment.Left:
                _targetLocalPosition = Vector3.right * i * _keyCombo.KeyOffset;
                break;
            case TextAlignment.Center:
                // Center shifts every key left by half the total span. Example: count 3 and offset
                // 1 give x = -1, 0, 1 for i = 0, 1, 2.
                _targetLocalPosition = Vector3.right * (i * _keyCombo.KeyOffset - _keyCombo.KeyOffset * (count - 1) / 2);
                break;
            case TextAlignment.Right:
                // Right alignment puts the last key at x = 0 and the earlier keys to its left.
                _targetLocalPosition = Vector3.right * (i * _keyCombo.KeyOffset - _keyCombo.KeyOffset * (count - 1));
                break;
        }
        // On init the cap snaps into place; otherwise FixedUpdate eases it there.
        if (isInit) {
            transform.localPosition = _targetLocalPosition;
        }
    }

    internal void ReadyHighlight() {
        _squish.Squish();
        _rend.color = _keyCombo.ReadyHighlightColor;
    }

    internal void OnMistake() {
        _shake.Shake(-1, -1);
        _mistakeCor = StartCoroutine(MistakeCor());
    }
    /// <summary>
    /// Flashes red for 0.1 s, then returns to the ready highlight color; FlashCor stops this if the
    /// key is pressed in the meantime.
    /// </summary>
    IEnumerator MistakeCor() {
        _rend.color = Color.red;
        yield return new WaitForSeconds(0.1f);
        _rend.color = _keyCombo.ReadyHighlightColor;
    }

    internal void Highlight() {
        _highlight.SetActive(true);
    }

    internal string GetActionName() {
        return _actionNameString;
    }

    internal KeyCombo.ComboKey ResetRandoms() {
        return Init(KeyCombo.ComboKey.RANDOM, _keyCombo, _rend.sortingOrder);
    }

    void FixedUpdate() {
        if (_keyCombo) {
            transform.localPosition = Vector3.Lerp(transform.localPosition, _targetLocalPosition, 10 * MicrogameController.deltaTime);
        }
    }

    [ButtonMethod(ButtonMethodDrawOrder.BeforeInspector)]
    public void PreviewKey() {
        if (Key == KeyCombo.ComboKey.RANDOM) {
            // A RANDOM key previews a shuffled keyboard sprite.
            _rend.sprite = _sprites.Shuffle<Sprite>().First();
        } else {
            UpdateControllerVisuals();
        }
    }

    public void OnPress() {
        _squish.Squish();
        // Restarting the flash keeps only one flash running when presses repeat.
        if (_flashCor != null) {
            StopCoroutine(_flashCor);
        }
        _flashCor = StartCoroutine(FlashCor());
        _onPress.Invoke();
    }

    Coroutine _flashCor;
    IEnumerator FlashCor() {
        if (_mistakeCor != null) {
            StopCoroutine(_mistakeCor);
        }
        // The combo is told before the 0.05 s white flash; afterwards a combo cap is destroyed and
        // a standalone cap returns to its start color.
        _keyCombo?.RemoveKey(this);
        _rend.color = Color.white;
        yield return new WaitForSeconds(0.05f);
        if (_keyCombo) {
            Destroy(gameObject);
        } else {
            _rend.color = _startColor;
        }

        _flashCor = null;
    }
}
