/*
 * Shows a radial fill that grows from empty to full over a given time, while the pivot scales
 * smoothly in and out. StartTimer runs a coroutine that fills the image, halting the fill while
 * the main camera shows a microgame or while PauseTimer is in effect. When the fill is full, the
 * coroutine invokes the callback and shrinks the pivot to zero; Interrupt stops it early. IsTiming
 * reports whether the coroutine handle is still set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RadialTimer : MonoBehaviour
{
    [SerializeField] Transform _pivot;
    [SerializeField] Image _rend;

    /// <summary>
    /// Target the pivot eases toward: 0 hidden, 0.5 in overtime mode, 1 otherwise.
    /// </summary>
    float _targetScale;
    Coroutine _timerCor;
    bool _pause;

	void Start()
    {
        _pivot.localScale = Vector3.zero;
	}

	private void FixedUpdate()
	{
        // Exponential approach: with a 0.02 s step each call covers 20% of the remaining gap to
        // the target scale.
        _pivot.localScale = Vector3.Lerp(_pivot.localScale, Vector3.one * _targetScale, 10 * Time.deltaTime);
    }

    public Coroutine StartTimer(float time, bool overTime, float overTimeDelay = 0, Color color = default(Color), System.Action onTimeUp = null)
    {
        _timerCor = StartCoroutine(TimerCor(time, overTime, overTimeDelay, color, onTimeUp));
        return _timerCor;
    }

    IEnumerator TimerCor(float time, bool overTime, float overTimeDelay, Color color, System.Action onTimeUp)
	{
        _rend.fillAmount = 0;
        _targetScale = overTime ? 0.5f : 1;
        if (overTime)
		{
            _rend.color = Color.red;
            // Overtime mode is red and waits overTimeDelay before any filling starts.
            yield return new WaitForSeconds(overTimeDelay);
		}
		else
		{
            // A default Color is all zeros, so a caller that omits the color gets white.
            _rend.color = color == default ? Color.white : color;
        }
        while (_rend.fillAmount < 1)
		{
            if (!MainCameraScript.Instance.ShowingMicroGameDuringGameplay && !_pause)
			{
                // The fill reaches 1 after about `time` unpaused seconds; for example, time 4 at
                // 60 fps adds roughly 0.0042 per frame.
                _rend.fillAmount += Time.deltaTime / time;
            }
            yield return new WaitForEndOfFrame();
		}
        onTimeUp?.Invoke();
        _targetScale = 0;
        _timerCor = null;
    }

    internal void PauseTimer()
	{
        _pause = true;
	}

    public void Resume()
	{
        _pause = false;
	}

    internal void Interrupt()
	{
        if (_timerCor != null)
		{
            StopCoroutine(_timerCor);
            _timerCor = null;
        }
        _targetScale = 0;
	}

    internal bool IsTiming()
	{
        return _timerCor != null;
	}
}
