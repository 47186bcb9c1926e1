/*
 * Meat-grinder microgame turned by four directional presses in a fixed sequence. Each correct
 * press adds a quarter turn, which FixedUpdate eases the handle toward. Every fourth press counts
 * a rotation: it shakes the machine, advances the meat mask and, by the completed fraction, moves
 * the body toward its destination. Reaching _necessaryRotations sets the game to Won. CheckAngle
 * is a cursor-based alternative that counts a rotation per 360 accumulated degrees.
 */
using UnityEngine;
using System.Collections;

public class MeatGrinderHandle : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;
    [Space]
    [SerializeField] private Transform _handlePivot;
    [SerializeField] private float _maxAngle;
    [SerializeField] private float _rotateSpeed;
    [SerializeField] private float _turnIncrement;
    [SerializeField] private Squishy3D _legSquish;
    [SerializeField] private ShakeScript _machineShake;

    [Space]
    [SerializeField] private int _necessaryRotations;

    [Space]
    [SerializeField] private Transform _bodyTransform;
    [SerializeField] private Transform _bodyDestination;

    [Space]
    [SerializeField] private MG_MeatMask _meatMask;

    /// <summary>
    /// Steps 0 and 1 need a positive press of the named action and steps 2 and 3 a negative one;
    /// any other input does nothing.
    /// </summary>
    private string[] _pressOrder = new string[] { "Move Vertical", "Move Horizontal", "Move Vertical", "Move Horizontal" };


    private int _currentPress;
    private Vector3 _vpp, _currPos;
    private float _newAngle, _prevAngle, _pointsAngle, _addAngle;
    private Vector3 _mouseStartPosition = Vector3.zero;
    private bool _holding;
    private float _tempAngle;
    private Rewired.Player _player;
    private int _completedRotations;

    private Vector3 _bodyInit;

    private float _currAngle;
    private int _totalTurns;

    void Start()
    {
      
        _vpp = MicrogameController.Instance.GameCamera.WorldToViewportPoint(_handlePivot.position);
        _prevAngle = 0;
        _player = Rewired.ReInput.players.GetPlayer(0);
        _bodyInit = _bodyTransform.position;
    }

    void Update()
    {
        if(!MicrogameController.Instance.IsGameBusy()) return;


        // The win is seen on the Update after the last rotation, while the game is still busy.
        if(_completedRotations >= _necessaryRotations)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }

      
        if (_player.GetButtonDown(_pressOrder[_currentPress]))
        {
            if (_currentPress == 0 || _currentPress == 1)
                RotateQuarter();
        }
        if (_player.GetNegativeButtonDown(_pressOrder[_currentPress]))
        {
            if (_currentPress == 2 || _currentPress == 3)
                RotateQuarter();
        }
    }

    void FixedUpdate()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;
        // Target is -(turns*increment); for example, with an increment of 90, three turns give
        // -270 degrees.
        _currAngle = Mathf.Lerp(_currAngle, -(_totalTurns * _turnIncrement), _rotateSpeed*MicrogameController.deltaTime);
        _handlePivot.eulerAngles = Vector3.forward * _currAngle;
        // The body sits at the completed fraction of the way; 2 of 4 rotations puts it halfway.
        _bodyTransform.position = Vector3.Lerp(_bodyInit, _bodyDestination.position, (float)_completedRotations / (float)_necessaryRotations);
    }

    public void RotateQuarter()
    {

        Debug.Log(_currentPress);      
        _currentPress++;
        _totalTurns++;
        _snd.PlaySound("turn", false, 1, 0, Random.Range(-0.02f, 0.02f));
        // The fourth correct press completes a rotation and restarts the sequence.
        if (_currentPress >= 4)
        {
            RotationComplete();
            _currentPress = 0; // reset back to first order to perform again
        }


    }

    public void StartRotation()
    {
    }

    public void StopRotation()
    {
        // Clearing the flag ends CheckAngle's loop on its next pass.
        _holding = false;
        _mouseStartPosition = Vector3.zero;
        _prevAngle = 0;
        StopCoroutine(CheckAngle());
    }

    private IEnumerator CheckAngle()
    {
        _holding = true;

        while(_holding)
        {
            _currPos = MicrogameController.Instance.Cursor.GetViewPortPosition();
            // Cursor angle around the handle's viewport position, measured from the start
            // position, in 0..360.
            _newAngle = GetAngle(_vpp - _mouseStartPosition, _vpp - _currPos);

            // Zero is treated as having no previous reading.
            if (_prevAngle == 0)
                _prevAngle = _newAngle;

            ResetOnFullRotation();

            // The per-step change is capped at _maxAngle, so a sudden cursor jump counts little.
            _addAngle = Mathf.Min(Mathf.Abs(_newAngle - _prevAngle), _maxAngle);
            _pointsAngle += Mathf.Abs(_addAngle);


            // RotationComplete wraps the total with %= 360, so the excess carries into the next
            // rotation.
            if(_pointsAngle > 360)
            {
                RotationComplete();
            }
            if(_tempAngle != 0)
            {
                _prevAngle = _tempAngle;
            }
            else
            {
                _prevAngle = _newAngle;
            }
            _tempAngle = 0;
            yield return new WaitForMicroGameSeconds(0.01f);
        }

        yield return new WaitForMicroGameSeconds(0.5f);



    }

    private float GetAngle(Vector2 p1, Vector2 p2)
    {
        // SignedAngle gives -180..180; adding 360 and taking % 360 maps it to 0..360, so -90
        // becomes 270.
        return (Vector2.SignedAngle(p1, p2) + 360) % 360;
    }

    private void ResetOnFullRotation()
    {
        // Handles a step across 0: prev 350 and new 10 turn prev into -10, giving a change of 20.
        // The reverse case keeps the real 350 in _tempAngle for the next pass.
        if(_prevAngle > 300 && _newAngle < 100)
        {
            _prevAngle -= 360;
        }
        else if(_newAngle > 300 && _prevAngle < 100)
        {
            _tempAngle = _newAngle;
            _newAngle -= 360;
        }
    }

    private void RotationComplete()
    {
        _pointsAngle %= 360;

        _completedRotations++;
        _machineShake.Shake();
        _legSquish.Squish();
        _snd.PlaySound("meat");
        // Mask progress is the completed fraction, 0 to 1 at the final rotation.
        _meatMask.MoveMaskForward((float)_completedRotations / (float)_necessaryRotations);
    }
}
