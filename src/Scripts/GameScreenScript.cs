/*
 * Controls a screen's background fade and its loading overlay. When _doFade is set, the background
 * starts transparent, eases toward full alpha, and eases back to zero after OnHideScreen.
 * DoLoadingAnim shows the overlay and returns a coroutine that finishes after 0.7 s so callers can
 * yield on it. The overlay stays up until HideLoadingScreen is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameScreenScript : MonoBehaviour
{
    [SerializeField] private bool _doFade;
    [SerializeField] private GameObject _loadingScreen;
    [SerializeField] private CanvasGroup _bgCanvasGroup;
    private float _fadeTarget = 1;

    public Transform ScalePivot;

    private void Start()
    {
        if (_doFade)
        {
            _bgCanvasGroup.alpha = 0;
        }
    }

    private void FixedUpdate()
    {
        if (_bgCanvasGroup && _doFade)
        {
            // The fade eases at a rate of 10 per second toward _fadeTarget, which starts at 1.
            _bgCanvasGroup.alpha = Mathf.Lerp(_bgCanvasGroup.alpha, _fadeTarget, 10f*Time.deltaTime);
        }
    }

    public void OnHideScreen()
    {
        if (_bgCanvasGroup && _doFade)
        {
            _fadeTarget = 0;
        }
    }

    public Coroutine DoLoadingAnim()
    {
        return StartCoroutine(LoadingAnimCor());
    }

    private IEnumerator LoadingAnimCor()
    {
        _loadingScreen.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.7f);
    }

    public void HideLoadingScreen()
    {
        _loadingScreen.gameObject.SetActive(false);
    }
}
