/*
 * Makes an object respond to a cursor. Hover, click and release callbacks set the Hover and
 * Dragging state, fire the matching UnityEvents and choose a target colour, which FixedUpdate
 * blends the sprite toward. While dragging, Update moves the object to the world cursor's drag
 * point, or to the UI cursor plus the offset taken at click time, unless drag behaviour is
 * overridden. An optional sorting order is applied for the drag and restored on release.
 */
using UnityEngine;
using MyBox;

public class CursorObject : MonoBehaviour, CursorTarget
{
    [SerializeField]
    private bool _isWorldObject;

    [Space]
    public bool CanDragAndDrop;
    [SerializeField]
    private bool _overrideDragBehaviour;
    [SerializeField]
    private bool _customSortingOrderOnDrag;
    [ConditionalField("_customSortingOrderOnDrag", false)]
    [SerializeField]
    private int _dragSortingOrder;

    [SerializeField]
    private SpriteRenderer _customRend;

    [SerializeField]
    bool _isClickable = true;

    [SerializeField]
    private bool _useHoverColor;

    [SerializeField]
    private bool _useDragColor;

    [SerializeField]
    private Color _defaultColor = Color.white;
    [SerializeField]
    private Color _notClickableColor = Color.grey;

    [ConditionalField("_useHoverColor", false)]
    [SerializeField]
    private Color _hoverColor = Color.white;

    [ConditionalField("_useDragColor", false)]
    [SerializeField]
    private Color _dragColor = Color.white;

    [Space]
    public UnityEngine.Events.UnityEvent _onClickDown;

    public UnityEngine.Events.UnityEvent _onClickUp;

    public UnityEngine.Events.UnityEvent _onHoverEnter;

    public UnityEngine.Events.UnityEvent _onHoverExit;

    private Vector3 _offsetDragPosition;
    private int _prevSortingOrder;
    private Color _targetColor;
    public bool IsClickable
    {
        get => _isClickable;
        set
        {
            // Turning clickability off clears Hover directly, without firing _onHoverExit. The
            // target colour is then recomputed: the not-clickable colour, otherwise the hover
            // colour when hovering with hover colour on, otherwise the default.
            _isClickable = value;
            if (!_isClickable)
            {
                Hover = false;
            }
            if (_customRend)
            {
                _targetColor = _isClickable ? (Hover && _useHoverColor ? _hoverColor : _defaultColor) : _notClickableColor;
            }
        } 
    }

    public bool Hover { get; private set; }
    public bool Dragging { get; private set; }

    void Start()
    {
        if (_customRend == null)
        {
            // Without an assigned renderer, falls back to a SpriteRenderer on this object. If
            // there is none, colour blending and drag sorting are skipped.
            _customRend = GetComponent<SpriteRenderer>();
        }
        _targetColor = _isClickable ? _defaultColor : _notClickableColor;
        if (_customRend)
        {
            _customRend.color = _targetColor;
        }
    }
    
    void Update()
    {
        if(Dragging && !_overrideDragBehaviour)
        {
            if(_isWorldObject)
            {
                // When the world cursor manager gives no drag position, the object stays where it
                // is this frame.
                if (WorldCursorManager.Instance.TryGetDragPos(out Vector3 worldPos))
                    transform.position = worldPos;
            }
            else
            {
                transform.position = MicrogameController.Instance.Cursor.transform.position + _offsetDragPosition;
            }
        }
    }

    void FixedUpdate()
    {
        if (_customRend)
        {
            // The factor is 10 × deltaTime, so at a 0.02 s step the colour covers 20% of the
            // remaining gap each step.
            _customRend.color = Color.Lerp(_customRend.color, _targetColor, 10 * Time.deltaTime);
        }
    }

    public void OnClickDown()
    {
        if(CanDragAndDrop)
        {
            Dragging = true;
            if(_useDragColor)
            {
                _targetColor = _dragColor;
            }
            if(_customSortingOrderOnDrag && _customRend)
            {
                _prevSortingOrder = _customRend.sortingOrder;
                _customRend.sortingOrder = _dragSortingOrder;
            }
            if (!_isWorldObject)
            {
                // Keeping the grab offset stops the object from snapping its pivot onto the cursor
                // while dragged.
                _offsetDragPosition = transform.position - MicrogameController.Instance.Cursor.transform.position;
            }
        }
        _onClickDown.Invoke();
    }

    public void OnClickUp()
    {
        if(Dragging)
        {
            Dragging = false;
            if (_useDragColor)
            {
                // Example: a clickable object still hovered with hover colour on returns to the
                // hover colour. Without hover it returns to the default colour, and if not
                // clickable to the not-clickable colour.
                _targetColor = _isClickable ? (Hover && _useHoverColor ? _hoverColor : _defaultColor) : _notClickableColor;
            }
            if (_customSortingOrderOnDrag && _customRend)
            {
                _customRend.sortingOrder = _prevSortingOrder;
            }
        }
        _onClickUp.Invoke();
    }

    public void OnHoverEnter()
    {
        // Hover changes are ignored while the object is not clickable, so Hover stays false until
        // clickability returns and a new hover enter arrives.
        if (!IsClickable)
            return;
        Hover = true;
        if(_useHoverColor)
        {
            _targetColor = _hoverColor;
        }
        _onHoverEnter.Invoke();
    }

    public void OnHoverExit()
    {
        if (!IsClickable)
            return;
        Hover = false;
        if (_useHoverColor)
        {
            _targetColor = _defaultColor;
        }
        _onHoverExit.Invoke();
    }

    internal SpriteRenderer GetSpriteRenderer()
    {
        return _customRend;
    }
    /// <summary>
    /// Parameterless wrappers around IsClickable, usable wherever a no-argument callback is needed.
    /// </summary>
    public void SetClickableSimpleFalse()
    {
        IsClickable = false;
    }
    public void SetClickableSimpleTrue()
    {
        IsClickable = true;
    }
}
