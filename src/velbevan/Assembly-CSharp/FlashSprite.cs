/*
 * Flashes a sprite solid white by swapping its material's shader to the built-in GUI/Text Shader
 * for a while, then back to the shader it had at Awake. A new flash stops any running one first,
 * and disabling restores the default shader at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlashSprite : MonoBehaviour
{
    [SerializeField] float _defaultTime;
    [SerializeField] bool _flashOnEnable;

    private SpriteRenderer _rend;
    private Shader _defaultShader;
    private Shader _flashShader;
    private Coroutine _flashCor;

    void Awake()
    {
        _rend = GetComponent<SpriteRenderer>();
        _defaultShader = _rend.material.shader;
        _flashShader = Shader.Find("GUI/Text Shader");
    }
    private void OnEnable()
    {
        if (_flashOnEnable) FlashWhite();
    }

    private void OnDisable()
    {
        _rend.material.shader = _defaultShader;
    }

    /// <summary>
    /// A void, parameterless entry point, as inspector UnityEvents require; it flashes for
    /// _defaultTime.
    /// </summary>
    public void FlashWhiteSimple()
    {
        FlashWhite();
    }

    public Coroutine FlashWhite(float time = 0f)
    {
        if (_flashCor != null) StopCoroutine(_flashCor);
        _flashCor = StartCoroutine(FlashWhiteCor(time));
        return _flashCor;
    }

    IEnumerator FlashWhiteCor(float time)
    {
        // A zero or negative time falls back to _defaultTime, so FlashWhite's default argument of
        // 0 means the inspector value is used.
        if (time <= 0f) time = _defaultTime;
        _rend.material.shader = _flashShader;
        yield return new WaitForSeconds(time);
        _rend.material.shader = _defaultShader;
    }
}
