/*
 * Swings a meter needle toward its panel's Value with a spring. The needle can overshoot and
 * settle, and _springStrength and _dampen shape that motion.
 */
using UnityEngine;
using UnityEngine.UI;

public class MG_Heart_MeterBox : MonoBehaviour
{
    [SerializeField] private Transform _dialArrow;
    [SerializeField] private Vector2 _rotRange;
    [SerializeField] private float _dampen, _springStrength;

    [SerializeField] MG_Heart_DialPanel _panel;

    float _swingValue;
    float _speed;

    void Start()
    {
        _swingValue = _panel.Value;
        _dialArrow.localRotation = Quaternion.Euler(Vector3.forward * Mathf.Lerp(_rotRange.x, _rotRange.y, _swingValue));
    }

    void FixedUpdate()
    {
        _dialArrow.localRotation = Quaternion.Euler(Vector3.forward * Mathf.Lerp(_rotRange.x, _rotRange.y, _swingValue));
        // The speed eases toward a pull proportional to the gap, so the swing value can overshoot.
        // Mathf.Lerp clamps its factor, so the needle's rotation stays within _rotRange.
        _speed = Mathf.Lerp(_speed, (_panel.Value - _swingValue) * _springStrength, _dampen * Time.deltaTime);
        _swingValue += _speed;


        
    }
}
