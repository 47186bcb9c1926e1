/*
 * Plays a scripted ending from Start. One coroutine activates objects and plays sounds on fixed
 * delays, and it launches a FallCor for each player rigidbody half a second apart. It then sets
 * _busRide so that FixedUpdate accelerates the bus along its forward axis. After a final five
 * seconds it requests the credits scene and stores 3 under ProjectorSceneChapter. TumbleSound
 * shifts a pitch-related argument one semitone per call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class EndCardScript : MonoBehaviour
{
    [SerializeField] GameObject _fakePlayer;
    [SerializeField] Rigidbody[] _playersRbs;
    [SerializeField] Squishy3D _busSquish;
    [SerializeField] Transform _bus;
    [SerializeField] BouncerScript _busBounce;
    [SerializeField] SoundManagerScript _snd;

    [SerializeField] GameObject _nextTime;
    [SerializeField] GameObject _title;
    [SerializeField] GameObject _toBeContinued;
    [SerializeField] GameObject[] _letters;
    int _tumbleSemiTone = 5;

    [SerializeField] float _acc;
    [SerializeField] float _targetVel;
    float _vel;
    bool _busRide;

    void Start()
    {
        StartCoroutine(EndCardCor());
    }

    IEnumerator EndCardCor()
    {
        _snd.PlaySound("idle", true);
        yield return new WaitForSeconds(3);
        _fakePlayer.gameObject.SetActive(true);
        foreach(Rigidbody rb in _playersRbs)
        {
            // FallCor runs alongside this loop, so the falls overlap: each body drops for one
            // second while the next starts 0.5 s later.
            StartCoroutine(FallCor(rb));
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(2);
        _nextTime.SetActive(true);
        yield return new WaitForSeconds(1);
        foreach(GameObject letter in _letters)
        {
            letter.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(1f);
        _title.gameObject.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        // Counting the per-body and per-letter waits, the jingle starts 9.5 s plus 0.5 s per
        // rigidbody plus 0.15 s per letter after Start.
        _snd.PlaySound("jingle", false);
        
        yield return new WaitForSeconds(2);
        _busBounce.Bounce(0f);
        _snd.StopSound("idle");
        yield return new WaitForSeconds(2);
        _snd.PlaySound("leave", false);
        // FixedUpdate reads this flag, so the bus starts moving from here on.
        _busRide = true;
        _toBeContinued.gameObject.SetActive(true);


        yield return new WaitForSeconds(5);
        MainCameraScript.Instance.LoadLevelWithDefaultExitTransition("ProjectorCredits", null, 0f, null, 5f);
        // The chapter value is written in the same frame the load is requested, right after the
        // call.
        FileBasedPrefs.SetInt("ProjectorSceneChapter", 3);
    }

    public void TumbleSound()
    {
        _tumbleSemiTone -= 1;
        // The semitone counter drops before use, so the first call passes 1 − 1.05946^4 ≈ −0.26
        // and the second ≈ −0.19. The fifth call passes 0, and later calls pass positive values.
        _snd.PlaySound("tumble", false, 1f, 0f, 1f - Mathf.Pow(1.05946f, _tumbleSemiTone));
    }

    IEnumerator FallCor(Rigidbody rb)
    {
        rb.isKinematic = false;
        _snd.PlaySound("jump", false);
        yield return new WaitForSeconds(1);
        // After one second the body is hidden, a landing sound plays and the bus squishes.
        rb.gameObject.SetActive(false);
        _snd.PlaySound("land", false);
        _busSquish.Squish();
    }

    private void FixedUpdate()
    {
        if(_busRide)
        {
            // The position advances with the current _vel before it ramps, so the first step after
            // _busRide moves nothing; _vel then rises by _acc per second up to _targetVel.
            _bus.transform.position += _bus.transform.forward * _vel * Time.deltaTime;
            _vel = Mathf.MoveTowards(_vel, _targetVel, _acc * Time.deltaTime);
        }
    }
}
