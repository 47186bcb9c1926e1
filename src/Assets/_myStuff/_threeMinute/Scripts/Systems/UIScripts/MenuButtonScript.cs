/*
 * A menu entry that acts as a plain button, an ON/OFF toggle, or a stepped integer slider whose
 * value is stored in FileBasedPrefs under PlayerPrefValue. A menu controller drives it through
 * OnHover, OnHoverEnd, OnSelected and OnLowerValue, and each call fires the matching inspector
 * event. Awake captures the label's original text as the value tag. OnEnable then reloads the
 * stored value and rewrites the label as "tag: value". Every Update eases the text and image
 * colours toward the unselectable, hover or normal colour. Selectability has the highest priority
 * in that choice.
 */
using Melnero.MicroGames;
using MyBox;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;

public class MenuButtonScript : MenuSelectable
{
    public enum ValueType
    {
        Button,
        Toggle,
        Slider,
    }

    [SerializeField]
    private UnityEvent _onSelected;
    [SerializeField]
    private UnityEvent _onHover;
    [SerializeField]
    private UnityEvent _onHoverEnd;
    [SerializeField]
    private UnityEvent _onInit;
    /// <summary>
    /// With MyBox's ConditionalField, these text options appear in the inspector only when _text is
    /// assigned.
    /// </summary>
    [SerializeField, ConditionalField(nameof(_text))] private Color _hoverCol = Color.white;
    [SerializeField, ConditionalField(nameof(_text))] private Color _nonSelectableColor = Color.grey;
    [SerializeField, ConditionalField(nameof(_text))] private float _colSpeed = 10f;
    [Space, SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField, ConditionalField(nameof(_text))] private string _hoverPrefix;
    [SerializeField, ConditionalField(nameof(_text))] private string _hoverAffix;
    [SerializeField, ConditionalField(nameof(_text))] private UnityEngine.UI.Image[] _imagesToColorAsText;
    [SerializeField, ConditionalField(nameof(_image))] private Color _imageHoverCol = Color.white;
    [SerializeField, ConditionalField(nameof(_image))] private Color _imageNonSelectableColor = Color.grey;
    [SerializeField, ConditionalField(nameof(_image))] private float _imageColSpeed = 10f;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private ValueType _valueType;
    /// <summary>
    /// FileBasedPrefs key, shown only for Toggle and Slider. An empty key makes
    /// UpdatePlayerPrefValue return early, so the label is never rewritten with a value.
    /// </summary>
    [ConditionalField(nameof(_valueType), true, ValueType.Button)] public string PlayerPrefValue;
    [SerializeField, ConditionalField(nameof(_valueType), false, ValueType.Toggle)] private bool _defaultOn;
    [SerializeField, ConditionalField(nameof(_valueType), false, ValueType.Slider)] private int _defaultValue;
    [SerializeField, ConditionalField(nameof(_valueType), false, ValueType.Slider)] private int _minValue;
    [SerializeField, ConditionalField(nameof(_valueType), false, ValueType.Slider)] private int _maxValue;
    [SerializeField, ConditionalField(nameof(_valueType), false, ValueType.Slider)] private int _incrementValue;
    /// <summary>
    /// When set, GetSliderNormalisedValue returns a decibel-style value instead of 0 to 1.
    /// </summary>
    [SerializeField, ConditionalField(nameof(_valueType), false, ValueType.Slider)] private bool _isLogSlider;
    /// <summary>
    /// Fired through OnLowerValue, which the menu controller calls on a left press while a slider
    /// entry is current.
    /// </summary>
    [SerializeField, ConditionalField(nameof(_valueType), false, ValueType.Slider)] private UnityEvent _onLowerValue;

    // the following are public as accessed by MenuControllerScrivpt
    public bool IsHovering { get; private set; }

    public Transform CursorPivot;

    /// <summary>
    /// The label without hover decoration; hovering wraps it in _hoverPrefix and _hoverAffix.
    /// </summary>
    private string _startText;
    private Color _startColor;
    /// <summary>
    /// The original label text, captured once in Awake, so repeated SetText calls build "tag:
    /// value" from it instead of stacking values.
    /// </summary>
    private string _valueTag;
    private Color _startImageColor;
    /// <summary>
    /// Cached copy of the stored value. The change methods modify this copy and then write it back.
    /// </summary>
    private int _currentValue;


    /// <summary>
    /// Awake runs before OnEnable, so _valueTag is set before the first UpdatePlayerPrefValue
    /// builds a label from it.
    /// </summary>
    private void Awake()
    {
        if (_text)
        {
            _startText = _text.text;
            _startColor = _text.color;
            _valueTag = _startText;
        }

        if (_image)
        {
            _startImageColor = _image.color;
        }
    }

    private void OnEnable()
    {
        UpdatePlayerPrefValue();
        _onInit.Invoke();
    }


    private void UpdatePlayerPrefValue()
    {
        if (PlayerPrefValue == "")
        {
            return;
        }

        switch (_valueType)
        {
            case ValueType.Toggle:
                // A missing key falls back to _defaultOn, and any stored value other than 1
                // displays as OFF.
                _currentValue = FileBasedPrefs.GetInt(PlayerPrefValue, _defaultOn ? 1 : 0);
                SetText(_valueTag + ": " + (_currentValue == 1 ? "ON" : "OFF"));
                break;

            case ValueType.Slider:
                _currentValue = FileBasedPrefs.GetInt(PlayerPrefValue, _defaultValue);
                // For example, tag "VOLUME" with a stored 7 shows "VOLUME: 7".
                SetText(_valueTag + ": " + _currentValue);
                break;

            default:
                break;
        }
    }

    public void ChangeValue()
    {
        switch (_valueType)
        {
            case ValueType.Toggle:
                // Anything other than 0 becomes 0, so a stored 2 flips to 0, not 1.
                _currentValue = _currentValue == 0 ? 1 : 0;
                FileBasedPrefs.SetInt(PlayerPrefValue, _currentValue);

                break;
            case ValueType.Slider:
                // Steps up and wraps to the minimum once past the maximum. With min 0, max 10 and
                // increment 3, the value goes 9 to 12, which wraps to 0.
                _currentValue += _incrementValue;
                if (_currentValue > _maxValue)
                {
                    _currentValue = _minValue;
                }
                FileBasedPrefs.SetInt(PlayerPrefValue, _currentValue);
                break;
        }

        // Re-reads the store to refresh the label. For Button entries nothing above runs and this
        // call also does nothing.
        UpdatePlayerPrefValue();
    }

    public void LowerSliderValue()
    {
        // Mirror of ChangeValue: going below the minimum wraps to the maximum. With min 0, max 10
        // and increment 3, the value goes 1 to -2, which becomes 10.
        _currentValue -= _incrementValue;
        if (_currentValue < _minValue)
        {
            _currentValue = _maxValue;
        }
        FileBasedPrefs.SetInt(PlayerPrefValue, _currentValue);

        UpdatePlayerPrefValue();
    }

    public ValueType GetValueType()
    {
        return _valueType;
    }

    /// <summary>
    /// Re-captures the current label text as the base text. The dropdown calls this on its items,
    /// which come into being after this script has already captured their text in Awake.
    /// </summary>
    public void SetTextString()
    {
        _startText = _text.text;
    }

    public void SetText(string text)
    {
        // The hover decoration is reapplied when hovering, so a value change while highlighted
        // keeps the prefix and affix.
        _startText = text;
        if (_text)
        {
            SetTextString(IsHovering);
        }
    }

    public override void OnHover()
    {
        _onHover.Invoke();

        if (_text)
        {
            SetTextString(true);
        }

        IsHovering = true;
    }

    private void SetTextString(bool hover)
    {
        _text.text = (hover ? _hoverPrefix + _startText + _hoverAffix : _startText);
    }

    public override void OnHoverEnd()
    {
        _onHoverEnd.Invoke();

        if (_text)
        {
            SetTextString(false);
        }

        IsHovering = false;
    }

    public override void OnSelected()
    {
        // Only Button entries drop the hover flag, which fades their colour back to normal.
        // Toggles and sliders stay highlighted so they can be pressed again.
        if (_valueType == ValueType.Button)
        {
            IsHovering = false;
        }
        _onSelected.Invoke();
    }
    public void OnLowerValue()
    {
        _onLowerValue.Invoke();
    }


    public int GetPlayerPref()
    {
        return _currentValue;
    }

    public void SetPlayerPref(int value)
    {
        FileBasedPrefs.SetInt(PlayerPrefValue, value);
        UpdatePlayerPrefValue();
    }

    private void Update()
    {
        if (_text)
        {
            // Exponential smoothing that does not depend on frame rate. With speed 10 and a 0.016
            // s frame, about 15% of the remaining gap closes each frame. Unscaled time keeps the
            // fade running while timeScale is 0.
            _text.color = Color.Lerp(_text.color, !IsButtonSelectable ? _nonSelectableColor : IsHovering ? _hoverCol : _startColor, 1f - Mathf.Exp(-_colSpeed * Time.unscaledDeltaTime));
            if (_imagesToColorAsText.Length > 0)
            {
                // Images in this list copy the text's colour every frame instead of using their
                // own fade.
                _imagesToColorAsText.ForEach(x => x.color = _text.color);
            }
        }

        if (_image)
        {
            _image.color = Color.Lerp(_image.color, !IsButtonSelectable ? _imageNonSelectableColor : IsHovering ? _imageHoverCol : _startImageColor, 1f - Mathf.Exp(-_imageColSpeed * Time.unscaledDeltaTime));
        }
    }

    internal float GetSliderNormalisedValue(bool ignoreLog)
    {
        // InverseLerp clamps to the 0 to 1 range.
        float normalized = Mathf.InverseLerp(_minValue, _maxValue, _currentValue);
        if (_isLogSlider && !ignoreLog)
        {
            // Maps 0–1 onto 0.0001–1 and then applies 20·log10, giving -80 at minimum and 0 at
            // maximum. A midpoint of 0.5 gives about -6.02.
            normalized = Mathf.Lerp(0.0001f, 1, normalized);
            return Mathf.Log10(normalized)*20f;
        }
        else
        {
            // the following catches rounding errors
            if(_currentValue == _minValue)
            {
                return 0;
            };
            if(_currentValue == _maxValue)
            {
                return 1;
            };
            return normalized;
        }

    }

    internal int GetSliderRawValue()
    {
        return _currentValue;
    }

    internal void SetIsSelectable(bool v)
    {
        IsButtonSelectable = v;
    }
}
