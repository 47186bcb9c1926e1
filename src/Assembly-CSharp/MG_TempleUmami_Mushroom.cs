/*
 * On its first trigger contact, a mushroom squishes and reports the hit. It then flies its pivot
 * along an arc from its start to a point 1 to the right and 8 below.
 */
using UnityEngine;

public class MG_TempleUmami_Mushroom : MonoBehaviour
{

    [SerializeField] Squishy3D _squish;
    [Space]
    [SerializeField] Transform _pivot;
    [Space]
    [SerializeField] float _xBoundary;
    [SerializeField] float _fallSpeed;
    [SerializeField] float _arcHeight;
    private float _lowestY = -8f;
    Vector3 _startPosition;
    Vector3 _targetPosition;
    Vector3 _nextPos;
    bool _sliced;

    private void Start()
    {
        _startPosition = _pivot.position;
        _targetPosition = new Vector3(_pivot.position.x + 1, _pivot.position.y + _lowestY);
    }

    private void FixedUpdate()
    {
        if (_sliced) _pivot.position = CalculateArch();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (_sliced) return;
        _squish.Squish();
        _sliced = true;
        MG_TempleUmami.Instance.HitMushroom(gameObject);
    }

    Vector3 CalculateArch()
    {
        float _startX = _startPosition.x, _endX = _targetPosition.x;
        float _xd = _endX - _startX;

        // Once x reaches the end, MoveTowards holds it there and the pivot rests at the target.
        float _nextX = Mathf.MoveTowards(_pivot.position.x, _endX, _fallSpeed * MicrogameController.deltaTime);
        float _nextY = Mathf.Lerp(_startPosition.y, _targetPosition.y, ((_nextX - _startX) / _xd));
        // This parabola is zero at both ends and equals _arcHeight at the midpoint. With a span of
        // 1, x halfway gives 0.5 times -0.5 over -0.25, which is 1.
        float _nextZ = _arcHeight * (_nextX - _startX) * (_nextX - _endX) / (-0.25f * _xd * _xd);
        _nextPos = new Vector3(_nextX, _nextY + _nextZ);
        return _nextPos;
    }
}
