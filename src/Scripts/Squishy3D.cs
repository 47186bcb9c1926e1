/*
 * Squish stores a size, frequency and decay, and applies the full squish at once. Update then
 * scales it by a decaying cosine until the envelope falls below 0.001, when the scale returns to
 * rest. The change is kept as an offset from the rest scale, and each step removes the previous
 * offset first.
 */
using UnityEngine;

// Squash and stretch: Squish widens and flattens the object, then it wobbles back to its own scale.
public class Squishy3D : MonoBehaviour
{
    private const float KeepDefault = -99f;

    [SerializeField] private float _size = 0.2f;
    [SerializeField] private float _amt = 15f;
    [SerializeField] private float _turnSpeed = 4f;

    private float _currentSize, _currentAmt, _currentTurnSpeed, _time;
    private bool _squishing;
    private Vector3 _offset;

    public void Squish(float size = KeepDefault, float amt = KeepDefault, float turnSpeed = KeepDefault)
    {
        _currentSize = size == KeepDefault ? _size : size;
        _currentAmt = amt == KeepDefault ? _amt : amt;
        _currentTurnSpeed = turnSpeed == KeepDefault ? _turnSpeed : turnSpeed;
        _time = 0;
        _squishing = true;
        SetSquish(_currentSize);
    }

    public void Squish(SquishParameters parameters)
    {
        if (parameters == null)
        {
            Squish();
            return;
        }
        Squish(parameters.size, parameters.amt, parameters.turnSpeed);
    }

    private void Update()
    {
        if (!_squishing)
        {
            return;
        }
        _time += Time.unscaledDeltaTime;
        // With size 0.2 and turn speed 4, the envelope falls below 0.001 after about 1.3 s of
        // unscaled time.
        float envelope = _currentSize * Mathf.Exp(-_currentTurnSpeed * _time);
        if (Mathf.Abs(envelope) < 0.001f)
        {
            _squishing = false;
            SetSquish(0);
            return;
        }
        SetSquish(envelope * Mathf.Cos(_currentAmt * _time));
    }

    private void OnDisable()
    {
        _squishing = false;
        SetSquish(0);
    }

    private void SetSquish(float amount)
    {
        Vector3 rest = transform.localScale - _offset;
        // A positive amount widens x and shortens y by the same fraction of the rest scale: amount
        // 0.2 turns a 1 x 1 scale into 1.2 x 0.8.
        _offset = new Vector3(rest.x * amount, -rest.y * amount, 0);
        transform.localScale = rest + _offset;
    }
}
