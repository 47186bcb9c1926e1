/*
 * Moves a cursor sprite directly by mouse deltas each Update and by a damped stick velocity each
 * FixedUpdate, clamping both to a rectangle in local space. Each Update it asks WorldCursorManager
 * or MicrogameController for the target under it and sends that target hover enter, hover exit,
 * click down and click up calls. A target that allows drag and drop is held until release, and
 * while held no new target is looked up. A pivot child tilts toward the latest movement, and the
 * sprite and color swap while the click button is held.
 */
using UnityEngine;
using Rewired;
using TMPro;

public class CursorScript : MonoBehaviour
{
    public CursorTarget CurrentTarget { get; private set; }

    //Control
    [SerializeField] private float _mouseSensitivity = 1f;
    [SerializeField] private float _controllerSensitivity = 1f;
    [SerializeField] private float _moveSpeed = 1f;

    //Self
    [SerializeField] private bool _worldCursor = false;
    [SerializeField] private float _moveDampen = 1f;
    [SerializeField] private Rect _bounds = default;
    [SerializeField] private Rect _worldScreenBounds = default;
    [SerializeField] private Transform _pivot = default;
    [SerializeField] private Squishy3D _squish = default;
    [SerializeField] private SpriteRenderer _rend = default;
    [SerializeField] private Color _clickColor = default;
    [SerializeField] private Sprite _clickSprite = default;
    [SerializeField] private SoundManagerScript _snd = default;
    private Rewired.Player _player;

    //Objects
    private CursorTarget _prevTarget;

    private Vector3 _prevPos;
    private Quaternion _startRot;

    private CursorTarget _clickedTarget;
    private Vector3 _vel;

    private Coroutine _flashCor;
    private Color _defaultColor;
    private Sprite _defaultSprite;

    private CursorTarget _dragObject;
    private bool _selectedNothingThisFrame;

    /// <summary>
    /// Maps local position from the range [-width, width] to [0, 1] on each axis: with width 10, x
    /// = -10 gives 0, x = 0 gives 0.5 and x = 10 gives 1. The rect's x and y offsets are not used.
    /// </summary>
    public Vector2 GetViewPortPosition()
    {
        Vector2 viewportPosition = new Vector2(_worldScreenBounds.width, _worldScreenBounds.height) + (Vector2)transform.localPosition;
        viewportPosition.x /= _worldScreenBounds.width * 2;
        viewportPosition.y /= _worldScreenBounds.height * 2;
        return viewportPosition;
    }

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);

        // Sets the starting point for the first movement delta and stores the rest rotation and
        // look that the cursor returns to.
        _prevPos = transform.position;
        _startRot = _pivot.localRotation;
        _defaultColor = _rend.color;
        _defaultSprite = _rend.sprite;
    }
    private void FixedUpdate()
    {
        // A world cursor freezes entirely while the game is paused or a microgame is shown over
        // gameplay.
        if (_worldCursor)
        {
            if (MainCameraScript.Instance.Paused || MainCameraScript.Instance.ShowingMicroGameDuringGameplay) { return; }
        }
        
        // The stick direction is normalized, so diagonals are not faster. It is scaled by move
        // speed, the current microgame's ControllerSensitivityScale (1 when none runs), the
        // MouseSensitivity slider read as a percent (100 gives 1), frame time and controller
        // sensitivity.
        _vel += (Vector3)_player.GetAxis2DRaw("Move Horizontal", "Move Vertical").normalized * _moveSpeed * (MicrogameController.Instance && MicrogameController.Instance.CurrentMicroGame ? MicrogameController.Instance.CurrentMicroGame.ControllerSensitivityScale : 1) * (MainCameraScript.Instance.GetSliderRawValue("MouseSensitivity") * 0.01f) * Time.deltaTime * _controllerSensitivity;
        // Damping removes a fraction of the velocity each step: with _moveDampen 5 and a step of
        // 0.02 s, 10% is removed. A product of 1 or more stops the cursor at once, because Lerp
        // clamps its factor.
        _vel = Vector3.Lerp(_vel, Vector3.zero, _moveDampen * Time.deltaTime);
        transform.position += _vel*Time.deltaTime;
        LimitPos();

        // pivot movement
        bool moving = _player.GetAxis2DRaw("Move Horizontal", "Move Vertical") != Vector2.zero || _player.GetAxis2D("Mouse Horizontal", "Mouse Vertical") != Vector2.zero;
        // The rotation's up axis points along the movement since the last step and is blended 30%
        // away from rest. Only z is kept, so the pivot rolls within the screen plane.
        Vector3 eulerAngles = Quaternion.Lerp(_startRot, Quaternion.LookRotation(Vector3.forward, transform.position - _prevPos), 0.3f).eulerAngles;
        eulerAngles.x = 0; eulerAngles.y = 0;
        _pivot.localRotation = Quaternion.Lerp(_pivot.localRotation, moving ? Quaternion.Euler(eulerAngles) : _startRot, 10 * Time.deltaTime);
        // Updated here, so GetFixedMoveDelta spans from the end of the last FixedUpdate and
        // includes any mouse motion applied since then.
        _prevPos = transform.position;
    }

    /// <summary>
    /// Treats _bounds as a centre (x, y) with half-extents (width, height), not as a corner-based
    /// rect: with x = 2 and width = 5, local x stays within [-3, 7]. Zeroing velocity on a clamped
    /// axis keeps stick momentum from pressing into the edge.
    /// </summary>
    private void LimitPos()
    {
        // limit pos
        Vector3 pos = transform.localPosition;
        if (pos.x > _bounds.width + _bounds.x) { pos.x = _bounds.width + _bounds.x; _vel.x = 0; }
        if (pos.x < -_bounds.width + _bounds.x) { pos.x = -_bounds.width + _bounds.x; _vel.x = 0; }

        if (pos.y > _bounds.height + _bounds.y) { pos.y = _bounds.height + _bounds.y; _vel.y = 0; }
        if (pos.y < -_bounds.height + _bounds.y) { pos.y = -_bounds.height + _bounds.y; _vel.y = 0; }

        pos.z = 0;
        transform.localPosition = pos;
    }

    private void Update()
    {
        if (_worldCursor)
        {
            if (MainCameraScript.Instance.Paused || MainCameraScript.Instance.ShowingMicroGameDuringGameplay) { return; }
        }

        // This check only matters for non-world cursors, since world cursors already returned
        // while paused.
        if (!MainCameraScript.Instance.Paused)
        {
            // Mouse motion moves the cursor straight away, with no velocity or damping.
            transform.position += (Vector3)_player.GetAxis2D("Mouse Horizontal", "Mouse Vertical") * _mouseSensitivity * (MainCameraScript.Instance.GetSliderRawValue("MouseSensitivity") * 0.01f);
            LimitPos();
            _rend.color = Color.white;
        }

        // While dragging, target lookup and new presses are skipped, so the dragged object stays
        // current until release.
        if (_dragObject == null)
        {
            // A non-world cursor finds targets only while MicrogameController reports busy, and
            // otherwise has none.
            CurrentTarget = _worldCursor ? WorldCursorManager.Instance.GetTargetAtMousePos() : MicrogameController.Instance.IsGameBusy() ? MicrogameController.Instance.GetTargetAtMousePos() : null;

            if (CurrentTarget != _prevTarget)
            {
                _prevTarget?.OnHoverExit();
                // Forgetting the clicked target when the cursor leaves it means a later release
                // sends OnClickUp to nothing.
                if (_clickedTarget == _prevTarget)
                {
                    _clickedTarget = null;
                }
                CurrentTarget?.OnHoverEnter();
            }
            _prevTarget = CurrentTarget;

            if (_player.GetButtonDown("Mouse Click"))
            {
                if (CurrentTarget != null)
                {
                    _clickedTarget = CurrentTarget;
                    CurrentTarget.OnClickDown();
                    // The cast is unchecked, so every target reaching here must be a CursorObject.
                    if (((CursorObject)CurrentTarget).CanDragAndDrop)
                    {
                        _dragObject = CurrentTarget;
                    }
                }
                else
                {
                    // Flags a press on empty space for this frame only; LateUpdate clears it.
                    _selectedNothingThisFrame = true;
                }
                // Squish and sound play on every press, with or without a target.
                _squish.Squish();
                _snd.PlaySound("click down");
            }
        }
        
        if (_player.GetButtonUp("Mouse Click"))
        {
            // Clearing both targets makes the next lookup treat whatever is under the cursor as
            // new, calling its OnHoverEnter again.
            _prevTarget = null;
            CurrentTarget = null;
            if (_clickedTarget != null)
            {
                _clickedTarget.OnClickUp();
                _clickedTarget = null;
            }

            if (_dragObject != null)
            {
                _dragObject = null;
            }
            _snd.PlaySound("click up");
        }

        // Overrides the white set above, so the click color shows while the button is held and the
        // default color otherwise.
        _rend.color = _player.GetButton("Mouse Click") ? _clickColor : _defaultColor;
        _rend.sprite = _player.GetButton("Mouse Click") ? _clickSprite : _defaultSprite;
    }

    internal Vector3 GetFixedMoveDelta()
    {
        return transform.position - _prevPos;
    }

    private void LateUpdate()
    {
        // Runs after all Update calls, so the flag lasts only for the frame in which the empty
        // press happened.
        _selectedNothingThisFrame = false;
    }

    internal bool OnSelectNothing()
    {
        return _selectedNothingThisFrame;
    }
}
