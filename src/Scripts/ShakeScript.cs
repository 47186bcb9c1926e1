/*
 * Shake sets a strength and a decay rate. Update then offsets the transform along sine and cosine
 * at slightly different rates, scaled by the current strength, and decays that strength. Below a
 * tiny threshold the offset is removed and the strength is zeroed.
 */
using UnityEngine;

// Shakes its transform's local position; the shake fades out at the dampen speed (a dampen of 0 keeps it shaking until the next Shake).
public class ShakeScript : MonoBehaviour
{
    private const float UseDefault = -1f;

    [SerializeField] private float _amount = 0.1f;
    [SerializeField] private float _dampen = 8f;
    [SerializeField] private float _frequency = 50f;

    private float _currentAmount, _currentDampen, _time;
    private Vector3 _offset;

    public void Shake(float amount = UseDefault, float dampen = UseDefault)
    {
        // -1 selects the inspector value, so an explicit -1 cannot be requested.
        _currentAmount = amount == UseDefault ? _amount : amount;
        _currentDampen = dampen == UseDefault ? _dampen : dampen;
    }

    public void ShakeSimple()
    {
        Shake();
    }

    private void Update()
    {
        if (_currentAmount <= 0.0001f)
        {
            _currentAmount = 0;
            if (_offset != Vector3.zero)
            {
                SetOffset(Vector3.zero);
            }
            return;
        }
        _time += Time.deltaTime;
        SetOffset(new Vector3(Mathf.Sin(_time * _frequency), Mathf.Cos(_time * _frequency * 0.87f), 0) * _currentAmount);
        _currentAmount = Mathf.Lerp(_currentAmount, 0, _currentDampen * Time.deltaTime);
    }

    private void OnDisable()
    {
        _currentAmount = 0;
        SetOffset(Vector3.zero);
    }

    private void SetOffset(Vector3 offset)
    {
        // Only the change in offset is applied, so any move of localPosition made by other code
        // during a shake is kept.
        transform.localPosition += offset - _offset;
        _offset = offset;
    }
}
