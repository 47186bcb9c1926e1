/*
 * Animates a floor sliding vertically into or out of place, with screen shake and a forward pivot
 * that moves back and then returns. MoveFloor starts a coroutine that only changes target
 * positions and waits. Update moves the floor toward _targetLocalPos at _moveSpeed, and
 * FixedUpdate eases the pivot toward its own target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TempleFloorScript : MonoBehaviour
{
    [SerializeField] private float _upDistance;
    [SerializeField] private float _downDistance;
    [SerializeField] private Transform _forwardpivot;
    [SerializeField] private ShakeScript _shake;
    [SerializeField] private float _moveSpeed;

    Vector3 _targetLocalPos;
    Vector3 _forwardpivotTargetPos;

    /// <summary>
    /// Returns the coroutine so callers can yield on it until the whole enter or exit sequence has
    /// finished.
    /// </summary>
    public Coroutine MoveFloor(bool exit, bool up)
    {
        return StartCoroutine(MoveFloorCor(exit, up));
    }

    IEnumerator MoveFloorCor(bool exit, bool up)
    {
        

        // When entering, the floor jumps to its offset first and then travels back to zero. When
        // exiting, it starts where it is and travels out to the offset.
        if(!exit)
            transform.localPosition = Vector3.up * (up ? _upDistance : _downDistance);
        
        _forwardpivotTargetPos = Vector3.forward * -0.78f;

        _shake.Shake(-1f, -1f);

        yield return new WaitForSeconds(0.5f);

        _shake.Shake(0.03f, 0f);
        
        _targetLocalPos = exit ? Vector3.up * (up ? _upDistance : _downDistance) : Vector3.zero;

        // Exact equality is reached because MoveTowards returns the target itself once the target
        // is within one step.
        yield return new WaitUntil(() => transform.localPosition == _targetLocalPos);

        if(exit)
        {
            
            // Deactivating the object also stops Update, so the floor stays where it ended.
            gameObject.SetActive(false);
        }
        else
        {

            _shake.Shake(0.05f, 10f);
            
            yield return new WaitForSeconds(1f);

            _forwardpivotTargetPos = Vector3.zero;

            yield return new WaitForSeconds(0.2f);

            _shake.Shake(-1f, -1f);
        }
    }

    void FixedUpdate()
    {
        _forwardpivot.transform.localPosition = Vector3.Lerp(_forwardpivot.transform.localPosition, _forwardpivotTargetPos, 10f * Time.deltaTime); 
    }
    
    void Update()
    {
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, _targetLocalPos, _moveSpeed * Time.deltaTime);
    }
}
