/*
 * Runs a bomb-fuse countdown for a microgame. StartTimer or ChangeTime launch a coroutine that
 * drains a normalised value from 1 to 0 over the given seconds. FixedUpdate reads that value every
 * physics step to shorten the fuse mask and slide the fuse. When the value runs out, the coroutine
 * either shrinks the fuse away and reports Won for time-trial games, or calls Explode and reports
 * Lost. A separate health pool only takes effect after UseHealth shows it; losing its last point
 * reports Lost and stops the countdown through Interrupt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimerScript : MonoBehaviour
{
    /// <summary>
    /// Its x scale is set to _timer01 every FixedUpdate, so the visible fuse length follows the
    /// remaining fraction.
    /// </summary>
    [SerializeField] private Transform _fuseMaskPivot;
    [SerializeField] private Transform _fuse;
    [SerializeField] private GameObject _bomb;
    [SerializeField] private GameObject _explosion;
    [SerializeField] private ShakeScript _camShake;
    [SerializeField] Rigidbody2D _skullParticle;
    [SerializeField] private SoundManagerScript _snd;

    [SerializeField] GameObject _healthParent;
    [SerializeField] Rigidbody2D[] _healthParticles;

    /// <summary>
    /// Captured in Awake. FixedUpdate lerps the fuse from zero to this position by _timer01, so at
    /// 1 the fuse sits where it was placed and at 0 it sits at its parent's origin.
    /// </summary>
    private Vector3 _startPosFuse;
    /// <summary>
    /// Scale the fuse eases toward. TimerCor sets it to one so the fuse grows from 0.3, a
    /// time-trial finish sets it to zero, and Interrupt sets it to 0.3.
    /// </summary>
    private Vector3 _fuseTargetScale;

    /// <summary>
    /// Handle of the running TimerCor, or null when none is running; ChangeTime and Interrupt use
    /// it to stop the current countdown.
    /// </summary>
    private Coroutine _timerCor;

    private bool _quickExplode;


    /// <summary>
    /// Remaining fraction of the countdown: 1 is full and anything at or below 0 ends it. It is not
    /// clamped, so the last frame can leave it slightly negative.
    /// </summary>
    float _timer01 = 1;
    internal float GetRemainingTimeNormalised()
    {
        return _timer01;
    }
    /// <summary>
    /// Counts down through _healthParticles from index 2 to 0, so that array needs at least three
    /// entries.
    /// </summary>
    private int _health = 3;
    private void Awake()
    {
        _startPosFuse = _fuse.localPosition;
    }
    /// <summary>
    /// Starts a countdown without stopping one that is already running; ChangeTime is the variant
    /// that replaces it.
    /// </summary>
    public void StartTimer(float time)
    {
        _timerCor = StartCoroutine(TimerCor(time));
    }

    private IEnumerator TimerCor(float time)
    {
        _timer01 = 1;

        _fuse.localScale = Vector3.one * 0.3f;
        _fuseTargetScale = Vector3.one;

        _snd.PlaySound("fuse", true);
        // Holds the value at 1 for 0.4 s before draining starts.
        yield return new WaitForSeconds(0.4f);
        // Editor-only test flag that keeps the loop running after the value passes zero, so the
        // countdown never ends while the value keeps falling.
        bool debug_infiniteTime = Application.isEditor
            && FileBasedPrefs.GetString("DEBUG_TestingMicrogames", "false") == "true"
            && FileBasedPrefs.GetString("DEBUG_InfiniteTime", "false") == "true";
        while (_timer01 > 0 || debug_infiniteTime)
        {
            // Example: with time = 5 and a 0.02 s frame, each frame subtracts 0.004, so draining
            // from 1 takes about 250 frames, or 5 seconds.
            _timer01 -= Time.deltaTime * (1 / time);
            yield return new WaitForEndOfFrame();
        }
        _snd.StopSound("fuse");
        // In a time trial, running out means the player survived, so the fuse shrinks away instead
        // of the bomb exploding.
        if (MicrogameController.Instance.CurrentMicroGame.IsTimeTrial)
        {
            _fuseTargetScale = Vector3.zero;
        }
        else
        {
            Explode();
        }

        MicrogameController.Instance.SetGameState(
            MicrogameController.Instance.CurrentMicroGame.IsTimeTrial ? MicrogameController.GameState.Won : MicrogameController.GameState.Lost,
            true);

        // Cleared so that Interrupt treats a countdown that ended on its own as no longer running.
        _timerCor = null;
    }

    /// <summary>
    /// Restarts from a full fuse with the new duration rather than keeping the remaining fraction.
    /// </summary>
    internal void ChangeTime(float time)
    {
        if (_timerCor != null) StopCoroutine(_timerCor);
        _timerCor = StartCoroutine(TimerCor(time));
    }

    /// <summary>
    /// If the health display was never shown, one skull is launched. Otherwise every remaining
    /// health point is removed and each launches its own particle, so an explosion always leaves
    /// health at zero.
    /// </summary>
    private void Explode()
    {
        _snd.PlaySound("explode");
        _fuse.gameObject.SetActive(false);
        if (!_healthParent.activeSelf)
        {
            DoSkullParticle(_skullParticle);
        }
        else
        {
            // Example: health 3 launches the particles at indices 2, 1 and then 0.
            while (_health > 0)
            {
                _health--;
                DoSkullParticle(_healthParticles[_health]);
            }
        }
       
        _bomb.gameObject.SetActive(false);
        _explosion.gameObject.SetActive(true);
        _camShake.Shake();
    }

    public void UseHealth()
    {
        _healthParent.SetActive(true);
        _bomb.transform.GetChild(0).gameObject.SetActive(false); 
    }
    public int GetHealth()
    {
        return _health;
    }
    /// <summary>
    /// Has no effect unless the health display is visible and health is above zero. Example: going
    /// from 1 to 0 launches _healthParticles[0], sets Lost and interrupts the countdown, so
    /// TimerCor cannot report a second outcome.
    /// </summary>
    public void RemoveHealth()
    {
        if (_health > 0 && _healthParent.activeSelf)
        {
            _health--;
            DoSkullParticle(_healthParticles[_health]);
            if (_health <= 0)
            {
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
                Interrupt();
            }
        }
    }


    /// <summary>
    /// Hides the particle's current parent and reparents the particle to the bomb's parent, so it
    /// stays visible. It is then enabled and thrown upward with a random force and a spin whose
    /// direction follows the sign of its horizontal velocity; Mathf.Sign gives 1 for zero.
    /// </summary>
    private void DoSkullParticle(Rigidbody2D skull)
    {
        skull.transform.parent.gameObject.SetActive(false);
        skull.transform.SetParent(_bomb.transform.parent);
        skull.gameObject.SetActive(true);
        skull.AddForce(new Vector2(UnityEngine.Random.Range(-80, 160), UnityEngine.Random.Range(700, 800)));
        skull.AddTorque(UnityEngine.Random.Range(560, 680) * Mathf.Sign(skull.velocity.x));
    }

    private void FixedUpdate()
    {
        if (_quickExplode)
        {
            _timer01 = Mathf.Lerp(_timer01, 0, 15 * Time.deltaTime);
        }

        _fuseMaskPivot.localScale = new Vector3(_timer01, 1, 1);
        _fuse.localPosition = Vector3.Lerp(Vector3.zero, _startPosFuse, _timer01);
        // Eases the fuse scale toward its target by 5·dt of the remaining gap each step.
        _fuse.localScale = Vector3.Lerp(_fuse.localScale, _fuseTargetScale, 5f * Time.deltaTime);
    }

    /// <summary>
    /// Acts only while a countdown is running and has not yet elapsed. It stops the coroutine
    /// before that coroutine can set a game state.
    /// </summary>
    public void Interrupt()
    {
        if (_timer01 > 0 && _timerCor != null)
        {
            _snd.StopSound("fuse");
            StopCoroutine(_timerCor);
            _timerCor = null;
            _fuseTargetScale = Vector3.one * 0.3f;
        }
    }

    private IEnumerator QuickExplodeCor()
    {
        _quickExplode = true;
        yield return new WaitUntil(() => _timer01 <= 0.01f);
        _timer01 = 0;
    }
}
