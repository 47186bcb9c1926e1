/*
 * Moves each eyeball to a different random location and removes each location once used. There
 * must be at least as many locations as eyeballs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MG_EyeSkewer : MonoBehaviour
{
    [SerializeField] private List<Transform> _eyeballs = new();
    [SerializeField] private List<Transform> _eyeballLocations = new();

    void Start()
    {
        foreach(var ball in _eyeballs)
        {
            var randIndex = Random.Range(0, _eyeballLocations.Count);
            ball.position = _eyeballLocations[randIndex].position;
            _eyeballLocations.RemoveAt(randIndex);
        }
    }

    void Update()
    {
        
    }
}
