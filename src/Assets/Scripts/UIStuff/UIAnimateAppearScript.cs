/*
 * Plays an entrance animation: each run snaps the object back to the resting scale, position and
 * alpha captured in Awake, pushes the enabled properties away by their offsets, waits until the
 * object is active and the delay has passed, then lets FixedUpdate ease them back to rest.
 * OnEnable or DoAnimation starts a run, and the coroutine gates FixedUpdate's easing through the
 * shared _startAnim flag. An optional finish check fires shake, squish and an event once the
 * chosen property is nearly back at rest.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIAnimateAppearScript : MonoBehaviour
{
    [SerializeField] private float _delay;

    [Space]
    [SerializeField] private bool _doScale;
    /// <summary>
    /// An offset added to the resting scale, not a target: with rest (1,1,1) and _scale (-1,-1,-1),
    /// the object starts at zero size and grows back.
    /// </summary>
    [SerializeField, ConditionalField(nameof(_doScale), false)] private Vector3 _scale;
    [SerializeField, ConditionalField(nameof(_doScale), false)] private float _scaleSpeed;

    [Space]
    [SerializeField] private bool _doPosition;
    [SerializeField, ConditionalField(nameof(_doPosition), false)] private Vector3 _position;
    [SerializeField, ConditionalField(nameof(_doPosition), false)] private float _positionSpeed;

    [Space]
    [SerializeField] private CanvasGroup _fadeGroup;
    [SerializeField, ConditionalField(nameof(_fadeGroup), false)] private float _fadeFrom;
    [SerializeField, ConditionalField(nameof(_fadeGroup), false)] private float _fadeSpeed;

    [Space]
    [SerializeField] private SpriteRenderer _spriteFade;
    [SerializeField, ConditionalField(nameof(_spriteFade), false)] private float _spriteFadeFrom;
    [SerializeField, ConditionalField(nameof(_spriteFade), false)] private float _spriteFadeSpeed;

    [Space]
    [SerializeField] private FinishType _doEffectOnFinishAnim;
    /// <summary>
    /// The fraction of the way still left when the finish effects fire, so 0.05 fires them at 95%
    /// progress. The fade cases use Mathf.InverseLerp, which clamps at 1, so this must be above
    /// zero for those waits to end.
    /// </summary>
    [SerializeField, ConditionalField(nameof(_doEffectOnFinishAnim), true, FinishType.None)] private float _effectPrecision;
    [SerializeField, ConditionalField(nameof(_doEffectOnFinishAnim), true, FinishType.None)] private ShakeScript _shake;
    [SerializeField, ConditionalField(nameof(_doEffectOnFinishAnim), true, FinishType.None)] private Squishy3D _squish;
    [SerializeField, ConditionalField(nameof(_doEffectOnFinishAnim), true, FinishType.None)] public UnityEvent _onFinishEvent;

    /// <summary>
    /// False while the offset pose is held; FixedUpdate only eases toward rest after the coroutine
    /// sets it.
    /// </summary>
    private bool _startAnim;

    private Vector3 _startScale;
    private Vector3 _startPos;
    private float _startAlpha;
    private Color _spriteStartColor;

    [SerializeField] private UnityEvent _onDoAnim;

    private Coroutine _animCor;


    /// <summary>
    /// The resting values are captured once, so the object must be in its final pose when it wakes.
    /// </summary>
    private void Awake()
    {
        _startScale = transform.localScale;
        _startPos = transform.localPosition;

        if (_fadeGroup)
        {
            _startAlpha = _fadeGroup.alpha;
        }

        if (_spriteFade)
        {
            _spriteStartColor = _spriteFade.color;
        }
    }

    private void OnEnable()
	{
		DoAnimation();
	}

    public void DoAnimation()
    {
        // Stopping the old run first keeps only one run alive, so two runs never fight over the
        // pose or fire the finish effects twice.
        if(_animCor != null)
        {
            StopCoroutine(_animCor);
            _animCor = null;
        }
        _animCor = StartCoroutine(AppearAnimCor());
    }

    private IEnumerator AppearAnimCor()
    {
        // Clearing the flag halts the easing while the pose is rebuilt. Restoring rest before
        // adding offsets keeps repeated runs from stacking the offsets.
        _startAnim = false;
        transform.localScale = _startScale;
        transform.localPosition = _startPos;

        if (_fadeGroup)
        {
            _fadeGroup.alpha = _startAlpha;
        }

        if (_spriteFade)
        {
            _spriteFade.color = _spriteStartColor;
        }

        if (_doScale)
        {
            transform.localScale += _scale;
        }

        if (_doPosition)
        {
            transform.localPosition += _position;
        }

        if (_fadeGroup)
        {
            _fadeGroup.alpha = _fadeFrom;
        }

        if (_spriteFade)
        {
            _spriteFade.color = new Color(_spriteStartColor.r, _spriteStartColor.g, _spriteStartColor.b, _spriteFadeFrom);
        }

        yield return new WaitUntil(() => gameObject.activeInHierarchy);
        yield return new WaitForSeconds(_delay);
        _startAnim = true;

        _onDoAnim.Invoke();
        
        if (_doEffectOnFinishAnim != FinishType.None)
        {
            // Progress runs from the offset pose (0) to rest (1). With a fade from 0 to a resting
            // alpha of 1 and precision 0.1, the effects fire once alpha passes 0.9.
            yield return new WaitUntil(() =>
            {
                return _doEffectOnFinishAnim switch
                {
                    FinishType.Scale => Extensions.InverseLerp(_startScale + _scale, _startScale, transform.localScale) > 1 - _effectPrecision,
                    FinishType.Position => Extensions.InverseLerp(_startPos + _position, _startPos, transform.localPosition) > 1 - _effectPrecision,
                    FinishType.Fade => Mathf.InverseLerp(_fadeFrom, _startAlpha, _fadeGroup.alpha) > 1 - _effectPrecision,
                    FinishType.SpriteFade => Mathf.InverseLerp(_spriteFadeFrom, _spriteStartColor.a, _spriteFade.color.a) > 1 - _effectPrecision,
                    _ => false
                };
            });

            _shake?.Shake();
            _squish?.Squish();

            _onFinishEvent.Invoke();
        }

        _animCor = null;
    }

    /// <summary>
    /// In FixedUpdate, Time.deltaTime is the fixed step, so each step closes the fraction
    /// speed*step of the remaining gap. At speed 5 and a 0.02 step that is 10% per step: an
    /// ease-out that nears rest.
    /// </summary>
    private void FixedUpdate()
    {
        if (_startAnim)
        {
            if (_doScale)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, _startScale, _scaleSpeed * Time.deltaTime);
            }

            if (_doPosition)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, _startPos, _positionSpeed * Time.deltaTime);
            }

            if (_fadeGroup)
            {
                _fadeGroup.alpha = Mathf.Lerp(_fadeGroup.alpha, _startAlpha, _fadeSpeed * Time.deltaTime);
            }

            if (_spriteFade)
            {
                _spriteFade.color = Color.Lerp(_spriteFade.color, _spriteStartColor, _spriteFadeSpeed * Time.deltaTime);
            }
        }
    }

    [System.Serializable]
    private enum FinishType
    {
        None,
        Scale,
        Position,
        Fade,
        SpriteFade
    }
}
