/*
 * Makes an NPC drop from a tree along a parabolic arc. Fall starts a coroutine that, after 0.1 s,
 * sets the landing target and enables the arc, and FixedUpdate then advances the pivot along
 * CalculateArch each physics step. After _timeUntilBounce more seconds the coroutine plays the
 * fall sound, squishes the NPC and triggers the bounce.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeGuy : MonoBehaviour
{
    [SerializeField] SoundManagerScript _snd;

    [SerializeField] BouncerScript _bounce;
    [SerializeField] Squishy3D _squishTree;
    [SerializeField] Squishy3D _squishNPC;

    [Space]
    [SerializeField] Transform _pivot;
    [SerializeField] Transform _fallPosition;
    [SerializeField] float _fallSpeed;

    [Space]
    [SerializeField] float _arcHeight;
    [SerializeField] float _timeUntilBounce;

    private bool _startFall;

    private Vector3 _targetPosition;

    private Vector3 _startPosition;
    private void Start()
    {
        _startPosition = _pivot.position;
        _targetPosition = _pivot.position;
    }

    private void Update()
    {
        
    }

    Vector3 _nextPos;
    private void FixedUpdate()
    {
        if (!_startFall) return;
        _pivot.position = CalculateArch();
    }

    public void SquishTree()
    {
        _squishTree.Squish();
        _squishNPC.Squish();
    }

    public void Fall()
    {
        StartCoroutine(FallFromTree());
    }

    private IEnumerator FallFromTree()
    {
        yield return new WaitForSeconds(0.1f);
        _startFall = true;
        _targetPosition = _fallPosition.position;
        yield return new WaitForSeconds(_timeUntilBounce);
        _snd.PlaySoundSimple("fall");
        _squishNPC .Squish();
        _bounce.Bounce();
    }

    /// <summary>
    /// x moves toward the target x at _fallSpeed. y is the straight-line height between start and
    /// target plus a parabola that is zero at both ends and peaks at _arcHeight halfway. Example:
    /// start x 0, target x 4, height 2; at x = 2 the arc is 2·2·(−2)/(−0.25·16) = 2. The start and
    /// target x must differ, or the division is by zero.
    /// </summary>
    private Vector3 CalculateArch()
    {
        float startX = _startPosition.x;
        float xDistance = _targetPosition.x;

        var totalDis = (xDistance - startX);

        var nextX = Mathf.MoveTowards(_pivot.position.x, xDistance, _fallSpeed * Time.deltaTime);

        // Lerp clamps its fraction to 0..1, so the base height stops at the target once x arrives.
        float baseY = Mathf.Lerp(_startPosition.y, _targetPosition.y, (nextX - startX) / (totalDis));
        float arc = _arcHeight * (nextX - startX) * (nextX - xDistance) / (-0.25f * totalDis * totalDis);
        _nextPos = new Vector3(nextX, baseY + arc, _pivot.position.z);

        return _nextPos;
    }
}
