/*
 * Makes a repeating twinkle. Every _delay seconds the coroutine moves the pivot to a random offset
 * within ±_offset on x and y, squishes it and resets its scale to one. Between twinkles,
 * FixedUpdate shrinks the scale back toward zero.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TwinkleScript : MonoBehaviour
{

    [SerializeField] float _delay;
    [SerializeField] float _offset;

    [SerializeField] Squishy3D _squish;

    [SerializeField] Transform _pivot;

    private Vector3 _startPos;

    private void Start()
    {
        StartCoroutine(TwinkleCor());
    }

    private IEnumerator TwinkleCor()
    {

        while (true)
        {
            _pivot.localPosition = new Vector3(Random.Range(-_offset, _offset), Random.Range(-_offset, _offset), 0);
            _squish.Squish();
            _pivot.localScale = Vector3.one;
            yield return new WaitForSeconds(_delay);
        }
    }


    private void FixedUpdate()
    {
        // Each step removes 4·dt of the current scale; with dt 0.02, that is 8% per step.
        _pivot.localScale = Vector3.Lerp(_pivot.localScale, Vector3.zero, 4 * Time.deltaTime);
    }
}
