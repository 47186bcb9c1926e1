/*
 * Shows a floating prompt box over the current interactable and animates it when an interaction is
 * confirmed. SetTarget chooses the object. Each frame, Update projects the object's center onto
 * the canvas plane, and FixedUpdate eases the box's alpha, lift, size and flash. Confirm runs a
 * short coroutine that blocks player movement for 0.2 s, clears the target, and then runs the
 * callback. When asked, it also slides the box toward the dialogue box position. IsConfirming
 * reports whether that coroutine is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InteractBoxUIScript : MonoBehaviour
{
    public static InteractBoxUIScript Instance;
    public InteractableScript Target { get; private set; }

    private Vector2 _defaultSize;
    [SerializeField] private float _boxYOffset = 50;
    [SerializeField] private Vector2 _boxSize;
    [SerializeField] private RectTransform _rect;
    [SerializeField] private RectTransform _pivot;
    [SerializeField] private CanvasGroup _group;
    [SerializeField] private RectTransform _dialogueBoxTarget;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private Image _flash;
    [SerializeField] private Image _bg;
    [SerializeField] private Canvas _canvas;
    [SerializeField] private SoundManagerScript _snd;
    private Coroutine _confirmCor;
    private bool _hold;
    private bool _moveToDialogueBox;

    private void Awake()
    {
        Instance = this;
        _defaultSize = _rect.sizeDelta;
    }

    private void FixedUpdate()
    {
        // Visible while a target exists or during the confirm hold. Unity's object truth test also
        // treats a destroyed target as none.
        _group.alpha = Mathf.Lerp(_group.alpha, Target || _hold ? 1f : 0f, 10 * Time.deltaTime);
        // The lift follows the fade. For example, alpha 0.5 with an offset of 50 gives 25 units
        // up.
        _pivot.anchoredPosition = Vector2.up*_boxYOffset * _group.alpha;
        if (_moveToDialogueBox)
        {
            _rect.position = Vector3.Lerp(_rect.position, _dialogueBoxTarget.position, 10 * Time.deltaTime);
            _rect.sizeDelta = Vector3.Lerp(_rect.sizeDelta, _boxSize, 10 * Time.deltaTime);
            _bg.enabled = false;
        }
        else
        {
            // Outside the dialogue slide, the size snaps straight back instead of easing.
            _rect.sizeDelta = _defaultSize;
            _bg.enabled = _group.alpha > 0.1f;
        }
        // This fades out the white flash set in ConfirmCor.
        _flash.color = Color.Lerp(_flash.color, new Color(1, 1, 1, 0), 20*Time.deltaTime);
    }

    private void Update()
    {
        if (Target)
        {
            _rect.anchoredPosition = Vector3.zero;
            var screenPos = MainCameraScript.Instance.Camera.WorldToScreenPoint(Target.GetCenter());
            // The depth comes from the canvas's local z scaled by the camera's x scale, so
            // ScreenToWorldPoint lands the box on the canvas plane and not on the camera's near
            // plane.
            screenPos.z = _canvas.transform.localPosition.z * MainCameraScript.Instance.transform.localScale.x;

            var worldPos = MainCameraScript.Instance.Camera.ScreenToWorldPoint(screenPos);

            _rect.position = worldPos;
        }
    }

    public void SetTarget(InteractableScript target, float boxYOffset = 50)
    {
        if (Target != target)
        {
            // A sound plays only when the target actually changes. Clearing to null plays the
            // lower pop.
            _snd.PlaySound(target == null ? "pop down" : "pop up");
        }
        _moveToDialogueBox = false;
        Target = target;
        _boxYOffset = boxYOffset;
    }

    internal bool IsConfirming()
    {
        return _confirmCor != null;
    }

    public void Confirm(System.Action onCompleted = null, bool doDialogueAnim = false)
    {
        // Only one confirm runs at a time. A stopped earlier confirm never invokes its callback or
        // re-enables movement.
        if (_confirmCor != null)
        {
            StopCoroutine(_confirmCor);
            _confirmCor = null;
        }
        _confirmCor = StartCoroutine(ConfirmCor(onCompleted, doDialogueAnim));
    }

    private IEnumerator ConfirmCor(System.Action onCompleted, bool doDialogueAnim)
    {
        PlayerScript.CanMove = false;
        _squish.Squish();
        _flash.color = Color.white;
        _snd.PlaySound("interact");
        // The target is cleared at once, while _hold keeps the box visible through the 0.2 s hold.
        Target = null;
        _hold = true;
        yield return new WaitForSeconds(0.2f);
        PlayerScript.CanMove = true;
        _hold = false;
        onCompleted?.Invoke();
        if(doDialogueAnim)
        _moveToDialogueBox = true;
        // The handle is cleared last, so IsConfirming stays true until after the callback has run.
        _confirmCor = null;
    }
}
