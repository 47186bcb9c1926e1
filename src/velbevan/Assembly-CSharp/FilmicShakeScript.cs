/*
 * Applies a jittering screen offset as an image effect. A coroutine picks a new random
 * displacement every _timeBetweenFrames real seconds, and Update smooths toward it. OnRenderImage
 * passes the smoothed values to a material built from _shakeShader and blits through that
 * material. All timing uses unscaled time, so the shake continues while Time.timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FilmicShakeScript : MonoBehaviour
{
    [SerializeField] Shader _shakeShader;
    [SerializeField] float _displacementScale;
    [SerializeField] float _timeBetweenFrames;
    [SerializeField] float _lerpStrength;
    Vector2 _displ;
    Material _material;
    int _timer = 0;

    Vector2 _lerpedDispl;
    Vector2 _vel;

    void Awake()
    {
        _material = new Material(_shakeShader);
        StartCoroutine(StepDisplacement());
    }

    void OnDestroy()
    {
        // The material is created in Awake, so it is destroyed here along with the component.
        Destroy(_material);
    }

    IEnumerator StepDisplacement()
    {
        while (true)
        {
            // Each axis is uniform within ±_displacementScale; for example, 0.01 gives offsets up
            // to 0.01 either way.
            float distance = _displacementScale;
            _displ.x = Random.Range(-distance, distance);
            _displ.y = Random.Range(-distance, distance);
            yield return new WaitForSecondsRealtime(_timeBetweenFrames);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // smoothTime is _lerpStrength times the frame's unscaled delta, so a larger _lerpStrength
        // makes the follow slower.
        _lerpedDispl = Vector2.SmoothDamp(_lerpedDispl, _displ, ref _vel, _lerpStrength * Time.unscaledDeltaTime);
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        _material.SetFloat("_DisplacementX", _lerpedDispl.x);
        _material.SetFloat("_DisplacementY", _lerpedDispl.y);
        
        Graphics.Blit(source, destination, _material);
    }
}
