/*
 * Tracks a virus-clearing game. OnHit briefly shows a laser stretched from its origin to the hit
 * point. OnComplete counts cleared viruses and wins when the count equals the number of entries in
 * _viruses, so each virus must report only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MG_Virus : MonoBehaviour
{
    [SerializeField] SoundManagerScript _snd;
    [Space]
    [SerializeField] Transform _laser;
    [SerializeField] GameObject[] _viruses;

    Coroutine _laserCor;
    int _completed;


    public void OnHit(Transform _virusPoint)
    {
        _laser.transform.LookAt(_virusPoint.position, Vector3.back);
        // The length goes on local z, the axis LookAt aims at the target, so the laser reaches the
        // point.
        _laser.localScale = new Vector3(1f, 1f, Vector2.Distance(_laser.transform.position, _virusPoint.transform.position));
        
        // Restarting the coroutine gives each hit the full 0.1 second flash.
        if (_laserCor != null) StopCoroutine(_laserCor);
        _laserCor = StartCoroutine(LaserCor());
    }

    public void OnComplete()
    {
        _completed++;
        _snd.PlaySoundSimple("delete");
        if(_completed == _viruses.Length)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }
    }

    IEnumerator LaserCor()
    {
        _laser.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        _laser.gameObject.SetActive(false);
        _laserCor = null;
    }
}
