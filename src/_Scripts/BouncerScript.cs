/*
 * Simulates a vertical bounce along the up axis, in world or local space. Bounce sets an upward
 * velocity, FixedUpdate applies gravity while the object is above its rest height, and each
 * landing reflects the velocity scaled by _bounceScale until it drops to the cutoff. The rest
 * height is captured in Awake, and _initY starts the object that far above it. UnityEvents fire on
 * landings that keep bouncing, and once-mode separates the first bounce from later ones.
 * CancelAnim snaps the object to rest and freezes it until the next Bounce.
 */
using UnityEngine;
using UnityEngine.Events;
using MyBox;

public class BouncerScript : MonoBehaviour
{
    [SerializeField] private Dimension _mode = Dimension.LocalSpace;
    [SerializeField] private float _force;
    [SerializeField, PositiveValueOnly] private float _gravity;
    [SerializeField] private float _bounceScale;
    [SerializeField] private bool _limitAmountOfBounces;
    [SerializeField, ConditionalField(nameof(_limitAmountOfBounces))] private float _maxBounces;
    [SerializeField] private float _bounceVelocityCutoff;
    [SerializeField] private bool _increasesOnImpulse;
    [SerializeField] private bool _resetPositionOnBounce;
    [SerializeField] private bool _unscaled;
    [SerializeField] private UnityEvent _onBounce;
    [SerializeField] private bool _doEventOnce;
    [SerializeField, ConditionalField(nameof(_doEventOnce))] private UnityEvent _onBounceAfterOnce;
    [SerializeField, ConditionalField(nameof(_doEventOnce))] private int _upperLimitOfEventCount = 99;
    [SerializeField] private float _initY;
    [SerializeField] private bool _bounceOnEnable;

    private float _vel;
    private Vector3 _startPos;
    private float _bouncesDone;

    private bool _stopBounce;

    // position is not y position, but for dimensions.worldspace to use transform.position
    private void Awake()
    {
        // The rest point is recorded before the _initY offset is applied, so an offset object
        // falls back down to this point.
        _startPos = _mode == Dimension.WorldSpace ? transform.position : transform.localPosition;
        if (_mode == Dimension.WorldSpace) transform.position = _startPos + Vector3.up * _initY;
        else transform.localPosition = _startPos + Vector3.up * _initY;
    }

    private void OnEnable()
    {
        if (_bounceOnEnable) Bounce();
    }

    public void Bounce(float force = 0f)
    {
        _stopBounce = false;
        // Zero means "use the serialized force", so a zero impulse cannot be requested explicitly.
        if (force == 0) force = _force;
        if (_increasesOnImpulse) _vel += force;
        else _vel = force;
        if (_resetPositionOnBounce)
        {
            if (_mode == Dimension.WorldSpace) transform.position = _startPos;
            else transform.localPosition = _startPos;
        }
        // Resetting the count makes the bounce limit and once-mode events restart with each new
        // Bounce.
        _bouncesDone = 0;
    }

    private void FixedUpdate()
    {
        if (_stopBounce) return;
        
        bool _microgame = this.gameObject.layer == LayerMask.NameToLayer("microgame");
        // Priority is unscaled time first, then microgame time for objects on the "microgame"
        // layer, then Time.deltaTime.
        float _delta = _unscaled ? Time.unscaledDeltaTime : _microgame ? MicrogameController.deltaTime : Time.deltaTime;
        // Gravity acts only above the rest height, so an object at rest with zero velocity stays
        // still.
        if ((_mode == Dimension.WorldSpace ? transform.position.y : transform.localPosition.y) > _startPos.y) _vel -= _gravity * _delta;
        if (_mode == Dimension.WorldSpace) transform.position += Vector3.up * _vel * _delta;
        else transform.localPosition += Vector3.up * _vel * _delta;
        if ((_mode == Dimension.WorldSpace ? transform.position.y : transform.localPosition.y) <= _startPos.y)
        {
            // With a limit set, only a falling landing under the maximum count rebounds; any other
            // landing stops the motion.
            if (!_limitAmountOfBounces || (_bouncesDone < _maxBounces && _vel < 0))
            {
                _bouncesDone++;
                // For example, landing at -10 with _bounceScale 0.5 gives +5. With
                // _bounceVelocityCutoff 6, that rebound is zeroed and the bounce ends with no
                // event.
                _vel = Mathf.Abs(_vel) * _bounceScale;
                if (_vel <= _bounceVelocityCutoff) _vel = 0;
                else
                {
                    if (!_doEventOnce || _bouncesDone == 1) _onBounce?.Invoke();
                    // With the default limit of 99, this fires on bounces 2 through 100. The first
                    // bounce fires _onBounce instead.
                    if (_doEventOnce && _bouncesDone > 1 && _bouncesDone-1 <= _upperLimitOfEventCount) _onBounceAfterOnce?.Invoke();
                }
            }
            else _vel = 0;

            // Snapping to rest keeps the object from sinking below its start point after
            // overshooting in one step.
            if (_mode == Dimension.WorldSpace) transform.position = _startPos;
            else transform.localPosition = _startPos;
        }

    }

    internal void CancelAnim()
    {
        _vel = 0;
        if (_mode == Dimension.WorldSpace) transform.position = _startPos;
        else transform.localPosition = _startPos;
        _stopBounce = true;
    }
}
