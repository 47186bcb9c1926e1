/*
 * Runs keyboard and controller navigation over the expanded list of a TMP_Dropdown, mirroring the
 * menu controller, and saves the chosen option's text under PlayerPrefValue. Start turns the saved
 * text back into an index. Activate opens the dropdown, collects the MenuSelectable items the open
 * list contains, hovers the remembered item and scrolls to it. Deactivate closes the list,
 * remembers the hovered index and clears the collected items so the next Activate gathers the new
 * ones. SetPlayerPref commits the current item to both the dropdown and the store.
 */
using Melnero.MicroGames;
using MyBox;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuDropdownScript : MonoBehaviour
{
    [SerializeField]
    private List<MenuSelectable> _selectables = new List<MenuSelectable>();
    [SerializeField]
    private string _axis = "Move Vertical";
    [SerializeField]
    private int _axisDir = 1;

    [SerializeField]
    private bool _unscaled;
    [SerializeField]
    private float _controlDelay;
    [SerializeField]
    private CanvasGroup _group;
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
    [Space]
    public string PlayerPrefValue;

    // the following are public as accessed by MicrogameController and others
    public bool CanControl { get; set; }

    private ScrollRect _scrollRect;
    private MenuSelectable _currentSelection;

    private float _prevAxis;

    private bool _showGroup;

    private Coroutine _controlCor;

    private Player _player;

    /// <summary>
    /// Index of the remembered option. It stays 0 when the saved text matches no option.
    /// </summary>
    private int _lastSelectionInt;

    TMP_Dropdown _dropdown;

    private void Start()
    {
        _dropdown = GetComponent<TMP_Dropdown>();
        _player = ReInput.players.GetPlayer(0);
        if (_group)
        {
            _group.alpha = 0;
        }

        string currentOption = FileBasedPrefs.GetString(PlayerPrefValue, "");
        // The loop does not break, so if several options share the text the last match wins.
        for (int i = 0; i < _dropdown.options.Count; i++)
        {
            if (_dropdown.options[i].text == currentOption)
            {
                _lastSelectionInt = i;
            }
        }

        _dropdown.interactable = true;
    }

    public void SetSelectables(List<MenuSelectable> selectables)
    {
        _defaultSelected = selectables[0];
        _selectables = selectables;
    }

    public void Activate()
    {
        // TMP_Dropdown creates its item objects when shown, so Show must come before
        // ActivateDropdown searches the children.
        _dropdown.Show();
        // SetValueWithoutNotify does not fire the dropdown's onValueChanged event.
        _dropdown.SetValueWithoutNotify(_lastSelectionInt);
        ActivateDropdown();//_selectables is only set on activating dropdown, add this to fix empty list

        // Assumes the children are found in the same order as the options list.
        _currentSelection = _selectables[_lastSelectionInt];

        // 1 is the top and 0 the bottom. With 5 items and index 2, the result is 1 - 2/4 = 0.5.
        // Max(1, …) avoids dividing by zero when there is a single item.
        _scrollRect.verticalNormalizedPosition = 1 - _lastSelectionInt / (float)Mathf.Max(1, _selectables.Count-1);


        _currentSelection.OnHover();

        _showGroup = true;

        if (_controlCor != null)
        {
            StopCoroutine(_controlCor);
            _controlCor = null;
        }

        // Only _controlDelay applies here; there is no per-call override.
        if (_controlDelay > 0)
        {
            _controlCor = StartCoroutine(ControlDelayCor());
        }
        else
        {
            CanControl = true;
        }

        _cursor?.OnMenuActivate((MenuButtonScript)_currentSelection);
    }

    internal float GetGroupAlpha()
    {
        return _group.alpha;
    }

    internal bool IsActivated()
    {
        return _showGroup;
    }

    private IEnumerator ControlDelayCor()
    {
        yield return new WaitForSecondsRealtime(_controlDelay);
        CanControl = true;
    }

    public void Deactivate()
    {
        _dropdown.Hide();
        // Read before Clear. The result is -1 if the current item is not in the list.
        _lastSelectionInt = _selectables.IndexOf((_currentSelection));
        _selectables.Clear();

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

        if (CanControl && _showGroup)
        {
            if (!MainCameraScript.Instance.BlockUserInput || _unscaled)
            {
                // Uses "Confirm", whereas the menu controller listens to "ConfirmNoMouse".
                if (_player.GetButtonDown("Confirm"))
                {
                    SelectOption(_currentSelection);
                    return;
                }

                // Moves only on a fresh press; there is no hold-repeat here.
                if ((int)_player.GetAxisRaw(_axis) != 0 && _prevAxis == 0)
                {
                    MoveOption((int)_player.GetAxisRaw(_axis) * _axisDir);
                }
                _prevAxis = (int)_player.GetAxisRaw(_axis);
            }
        }
    }

    private void SelectOption(MenuSelectable selection)
    {
        _cursor?.OnSelectOption();
        selection.OnSelected();
        if (_selectSound)
        {
            _selectSound.transform.parent.GetComponent<SoundManagerScript>().PlaySound(_selectSound.name, false, 1, 0, 0, 0, true, false, true, false);
        }
    }

    private void MoveOption(int dir)
    {
        // Unlike the menu controller, this does not filter on IsButtonSelectable.
        MenuSelectable[] availableButtons = _selectables.Where(x => x != null && x.gameObject.activeSelf).ToArray();

        int curInt = availableButtons.IndexOfItem(_currentSelection) + dir;
        if (curInt < availableButtons.Length && curInt >= 0)
        {
            _currentSelection.OnHoverEnd();
            _currentSelection = availableButtons[curInt];
            _currentSelection.OnHover();

            if (_moveSound)
            {
                _moveSound.transform.parent.GetComponent<SoundManagerScript>().PlaySound(_moveSound.name, false, 1, 0, 0, 0, true, false, true, false);
            }

            // Uses the full list count. This line runs only after a successful move, which needs
            // at least two entries, so the divisor is at least 1.
            _scrollRect.verticalNormalizedPosition = 1 - curInt / (float)(_selectables.Count - 1);
        }


        _cursor?.OnChangeSelection();
    }

    public MenuSelectable GetCurrentSelected()
    {
        return _currentSelection;
    }

    public void ActivateDropdown()
    {
        if (_selectables.Count == 0)
        {
            MenuSelectable[] selectables = _dropdown.GetComponentsInChildren<MenuSelectable>();
            // The base text is re-captured so hover decoration wraps the option text these items
            // now show.
            selectables.ForEach(x => x.GetComponent<MenuButtonScript>().SetTextString());
            SetSelectables(selectables.ToList());
            _scrollRect = GetComponentInChildren<ScrollRect>();

        }
    }

    void GetCurrentDropDownOptions()
    {
        
    }

    public void SetPlayerPref(TextMeshProUGUI text)
    {
        // The index is pushed into the dropdown silently, and the option text, not the index, is
        // what gets stored.
        _dropdown.SetValueWithoutNotify(_selectables.IndexOfItem(_currentSelection));
        FileBasedPrefs.SetString(PlayerPrefValue, _dropdown.options[_selectables.IndexOfItem(_currentSelection)].text);
    }
    public void SetPlayerPrefInternal(string value)// It's set in here, dont ask me why
    {
        FileBasedPrefs.SetString(PlayerPrefValue, value);
    }

    public string GetPlayerPref()
    {
        // Returns an empty string when nothing has been saved.
        return FileBasedPrefs.GetString(PlayerPrefValue, "");
    }
}
