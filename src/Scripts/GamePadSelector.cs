/*
 * Shows one of two objects, depending on whether the last controller the player used through
 * Rewired was a joystick. Awake sets the initial state, and Update refreshes it only when the
 * controller type changes.
 */
using UnityEngine;
using Rewired;

public class GamePadSelector : MonoBehaviour
{
    [SerializeField] private GameObject _gamepadConnected;
    [SerializeField] private GameObject _noGamepadConnected;
    private Player _player;
    private ControllerType _controllerMode;

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
        UpdateControllerMode();
    }

    private void UpdateControllerMode()
    {
        _controllerMode = ReInput.controllers.GetLastActiveControllerType();
        // Any non-joystick type, such as keyboard or mouse, shows the no-gamepad object.
        _gamepadConnected.SetActive(_controllerMode == ControllerType.Joystick);
        _noGamepadConnected.SetActive(_controllerMode != ControllerType.Joystick);
    }

    void Update()
    {
        if(_controllerMode != ReInput.controllers.GetLastActiveControllerType())
        {
            UpdateControllerMode();
        }
    }
}
