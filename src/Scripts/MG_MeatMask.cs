/*
 * Moves a mask in steps: MoveMaskForward sets a fraction, and FixedUpdate finds that point between
 * the start and the destination and eases the mask toward it.
 */
using UnityEngine;

public class MG_MeatMask : MonoBehaviour
{
    [SerializeField] private Transform _maskTransform;
    [SerializeField] private Transform _maskDestination;
    [Space]
    [SerializeField] private float _speed;

    private Vector3 _maskOrigin;
    private Vector3 _maskTarget;
    private float _step;

    void Start()
    {
        _maskOrigin = _maskTransform.position;
    }

    void FixedUpdate()
    {
        // Vector3.Lerp clamps the fraction to 0..1, so 0.5 aims at the midpoint and anything above
        // 1 at the destination.
        _maskTarget = Vector3.Lerp(_maskOrigin, _maskDestination.position, _step);
        _maskTransform.position = Vector3.Lerp(_maskTransform.position, _maskTarget, _speed * MicrogameController.deltaTime);
    }

    public void MoveMaskForward(float step)
    {
        _step = step;
    }
}
