/*
 * Makes the object flicker by jumping its position and scale to random offsets around the values
 * captured at Start, and by swapping in random sprites. It repeats at random intervals for as long
 * as the object is active. Offsets are always applied to the starting values, so repeated jitter
 * never drifts the object away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlitchOutScript : MonoBehaviour
{
    [SerializeField] private float _maxDelay = 0.51f;
    [SerializeField] private float _minDelay;
    [SerializeField] private Vector3 _power = new Vector3(0.4f, 0.4f, 0.4f);
    [SerializeField] private Vector3 _scalePower = new Vector3(0.4f, 0.4f, 0.4f);
    private Vector3 _startScale;
    private Vector3 _startPos;
    [SerializeField] private Sprite[] _sprites;
    private SpriteRenderer _rend;

    void Start()
    {
        _startScale = transform.localScale;
        _startPos = transform.localPosition;
        _rend = GetComponent<SpriteRenderer>();
        StartCoroutine(GlitchOutCor());
    }

    private IEnumerator GlitchOutCor()
    {
        while(true)
        {
            // Each axis moves independently within plus or minus its power. With the default 0.4,
            // x lands between −0.4 and 0.4 from the start.
            transform.localPosition = _startPos + new Vector3(Random.Range(-_power.x, _power.x), Random.Range(-_power.y, _power.y), Random.Range(-_power.z, _power.z));
            transform.localScale = _startScale + new Vector3(Random.Range(-_scalePower.x, _scalePower.x), Random.Range(-_scalePower.y, _scalePower.y), Random.Range(-_scalePower.z, _scalePower.z));
            if(_sprites.Length > 0 && _rend)
            {
                // The integer Random.Range excludes its upper bound, so the index is always valid.
                _rend.sprite = _sprites[Random.Range(0, _sprites.Length)];
            }
            // The float Random.Range includes both bounds. With the defaults, each pause lasts 0
            // to 0.51 s.
            yield return new WaitForSeconds(Random.Range(_minDelay, _maxDelay));
        }
    }
}
