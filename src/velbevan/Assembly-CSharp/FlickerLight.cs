/*
 * Sets the attached Light's intensity to a random value within _intensityRange. It then waits a
 * random time within _delayRange before the next change, and repeats for as long as the coroutine
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlickerLight : MonoBehaviour
{
    [SerializeField] Vector2 _delayRange;
    [SerializeField] Vector2 _intensityRange;
    Light _light;

    // Start is called before the first frame update
    void Start()
    {
        _light = GetComponent<Light>();
        StartCoroutine(FlickerCor());
    }

    IEnumerator FlickerCor()
    {
        while (true)
        {
            _light.intensity = Random.Range(_intensityRange.x, _intensityRange.y);
            // The float Random.Range overloads include both ends, with x as the minimum and y as
            // the maximum of each range.
            yield return new WaitForSeconds(Random.Range(_delayRange.x, _delayRange.y));
        }
    }
}
