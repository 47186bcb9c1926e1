/*
 * Moves a highlight vertically through an array of MenuSelectable entries using input from Rewired
 * player 0. ActivateMenu picks the starting entry, hovers it, starts fading the CanvasGroup in,
 * and enables control at once or after a realtime delay. Deactivate undoes these steps. Each
 * Update fades the group and, while both CanControl and the shown flag are set, handles confirm,
 * slider left and right, and axis movement on a fresh press or a held repeat. ActivateMenu and
 * Update cast the current entry to MenuButtonScript, so any other subclass placed there throws
 * InvalidCastException.
 */
using Melnero.MicroGames;
using MyBox;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using UnityEngine;
using static UnityEngine.EventSystems.EventTrigger;

public class MenuControllerScript : MonoBehaviour
{
    [SerializeField]
    private string _axis = "Move Vertical";
    [SerializeField]
    private int _axisDir = 1;

    /// <summary>
    /// When true, input is handled even while MainCameraScript.BlockUserInput is set.
    /// </summary>
    [SerializeField]
    private bool _unscaled;
    [SerializeField]
    private float _controlDelay;
    [SerializeField]
    private CanvasGroup _group;
    [SerializeField]
    private MenuSelectable[] _selectables;
    [SerializeField]
    private MenuSelectable _defaultSelected;
    [SerializeField]
    private float _showMenuFadeSpeed;
    [SerializeField]
    private UICursorScript _cursor;
    [SerializeField]
    private AudioSource _selectSound; 
    [SerializeField]
    private AudioSource _moveSound;
    /// <summary>
    /// Seconds between repeated moves while the axis is held; 0 turns hold-repeat off.
    /// </summary>
    [SerializeField]
    private float _holdCoolDown;

    // the following are public as accessed by MicrogameController and others
    public bool CanControl { get; set; }

    private MenuSelectable _currentSelection;

    /// <summary>
    /// Last frame's truncated axis value, used to detect a new press.
    /// </summary>
    private float _prevAxis;

    private bool _showGroup;

    private Coroutine _controlCor;

    private Player _player;

    private float _coolDownTimer;

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        if (_group)
        {
            _group.alpha = 0;
        }
    }

    /// <summary>
    /// The first element becomes the default, so an empty array throws.
    /// </summary>
    public void SetSelectables(MenuSelectable[] selectables)
    {
        _defaultSelected = selectables[0];
        _selectables = selectables;
    }

    public void Activate(MenuSelectable selectedOption = null)
    {
        ActivateMenu(selectedOption);
    }

    /// <summary>
    /// A positive customControlDelay overrides _controlDelay for this activation; the default of -1
    /// means no override.
    /// </summary>
    public void ActivateMenu(MenuSelectable selectedOption = null, float customControlDelay = -1)
    {

        if (selectedOption == null)
        {
            selectedOption = _defaultSelected;
        }

        // Cancels a pending delay from an earlier activation so it cannot enable control on its
        // own schedule.
        StopControlDelayCor();
        if (_controlDelay > 0 || customControlDelay > 0)
        {
            _controlCor = StartCoroutine(ControlDelayCor(customControlDelay));
        }
        else
        {
            CanControl = true;
        }

        _currentSelection = selectedOption;
        // Steps forward so the highlight does not start on an unselectable entry. MoveOption's
        // list leaves such entries out.
        if (!_currentSelection.IsButtonSelectable)
        {
            MoveOption(1);
        }

        _currentSelection.OnHover();

        _showGroup = true;

        _cursor?.OnMenuActivate((MenuButtonScript)_currentSelection);
    }

    public void StopControlDelayCor()
    {
        if (_controlCor != null)
        {
            StopCoroutine(_controlCor);
            _controlCor = null;
        }
    }

    internal float GetGroupAlpha()
    {
        return _group.alpha;
    }

    internal bool IsActivated()
    {
        return _showGroup;
    }

    private IEnumerator ControlDelayCor(float customControlDelay = -1)
    {
        // Realtime wait, so the delay still ends while timeScale is 0.
        yield return new WaitForSecondsRealtime(customControlDelay > 0 ? customControlDelay : _controlDelay);
        CanControl = true;
    }

    internal void HideInstant()
    {
        if (_group)
        {
            _group.alpha = 0;
        }
    }

    public void Deactivate()
    {
        // Hover is ended before hiding. The group only fades out over the next frames in Update;
        // HideInstant is the immediate version.
        _currentSelection?.OnHoverEnd();

        _showGroup = false;
        if (_controlCor != null)
        {
            StopCoroutine(_controlCor);
            _controlCor = null;
        }

        CanControl = false;
    }

    private void Update()
    {
        if (_group)
        {
            _group.alpha = Mathf.Lerp(_group.alpha, _showGroup ? 1 : 0, 1f - Mathf.Exp(-_showMenuFadeSpeed * Time.unscaledDeltaTime));
        }

        if(CanControl && _showGroup)
        {
            if (!MainCameraScript.Instance.BlockUserInput || _unscaled)
            {
                // Returning here stops the same frame from also moving or changing a slider.
                if (_player.GetButtonDown("ConfirmNoMouse"))
                {
                    SelectOption(_currentSelection);
                    return;
                }

                // On a slider, left lowers the value and right goes through SelectOption, raising
                // it via OnSelected.
                if (((MenuButtonScript)_currentSelection).GetValueType() == MenuButtonScript.ValueType.Slider)
                {
                    if (_player.GetNegativeButtonDown("Move Horizontal"))
                    {
                        LowerSliderOption(_currentSelection);
                    }
                    else if (_player.GetButtonDown("Move Horizontal"))
                    {
                        SelectOption(_currentSelection);
                    }
                }

                // Moves on a fresh press from rest, or while held once the cooldown has run out
                // and repeat is enabled. The int cast truncates, so a raw 0.7 counts as 0 and only
                // full deflection moves. A raw 1 with _axisDir 1 moves to the next array entry.
                if (((int)_player.GetAxisRaw(_axis) != 0 && _prevAxis == 0) || (_player.GetAxisRaw(_axis) != 0 && _coolDownTimer <= 0f && _holdCoolDown > 0))
                {
                    MoveOption((int)_player.GetAxisRaw(_axis) * _axisDir);
                }
                _prevAxis = (int)_player.GetAxisRaw(_axis);
            }
        }

        // Counts down every frame, even while inactive, and is reset only by MoveOption.
        _coolDownTimer -= Time.unscaledDeltaTime;
    }

    private void SelectOption(MenuSelectable selection)
    {
        _cursor?.OnSelectOption();
        selection.OnSelected();
        if (_selectSound)
        {
            // The sound is played through the SoundManagerScript on the AudioSource's parent,
            // using the AudioSource's object name, so that parent must carry one.
            _selectSound.transform.parent.GetComponent<SoundManagerScript>().PlaySound(_selectSound.name, false, 1, 0, 0, 0, true, false, true, false);
        }
    }

    private void LowerSliderOption(MenuSelectable selection)
    {
        _cursor?.OnSelectOption();
        ((MenuButtonScript)selection).OnLowerValue();
        if (_selectSound)
        {
            _selectSound.transform.parent.GetComponent<SoundManagerScript>().PlaySound(_selectSound.name, false, 1, 0, 0, 0, true, false, true, false);
        }
    }

    private void MoveOption(int dir)
    {
        _coolDownTimer = _holdCoolDown;
        // Rebuilt on every move, so inactive and unselectable entries are skipped.
        MenuSelectable[] availableButtons = _selectables.Where(x => x != null && x.gameObject.activeSelf && x.IsButtonSelectable).ToArray();

        int curInt = availableButtons.IndexOfItem(_currentSelection) + dir;
        // There is no wrap: at either end the selection and sound stay unchanged, but the cursor
        // is still notified below.
        if(curInt < availableButtons.Length && curInt >= 0)
        {
            _currentSelection.OnHoverEnd();
            _currentSelection = availableButtons[curInt];
            _currentSelection.OnHover();
            if (_moveSound)
            {
                _moveSound.transform.parent.GetComponent<SoundManagerScript>().PlaySound(_moveSound.name, false, 1, 0, 0, 0, true, false, true, false);
            }
        }

        _cursor?.OnChangeSelection();


    }

    public MenuSelectable GetCurrentSelected()
    {
        return _currentSelection;
    }

    /// <summary>
    /// Does not check IsButtonSelectable; callers choose the entry.
    /// </summary>
    internal void SetCurrentSelected(MenuSelectable toSelect)
    {
        _currentSelection.OnHoverEnd();
        _currentSelection = toSelect;
        _currentSelection.OnHover();
    }
}
