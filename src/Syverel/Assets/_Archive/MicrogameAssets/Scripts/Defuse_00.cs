/*
 * Runs a wire-cutting round. Start picks one wire at random as the target and shows its indicator
 * if it has one. OnCutWire receives the collider the cutter hit and acts only on listed wires.
 * Cutting the target wins. Cutting any other listed wire loses at once, and the explosion follows
 * a second later. FixedUpdate blinks a separate black indicator on its own timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_Defuse : MonoBehaviour
{
    [SerializeField] private Wire[] _wires;
    [SerializeField] private GameObject _explosion;
    [SerializeField] private AnimatedScript _cutter;
    [SerializeField] private GameObject _indicatorBlack;

    private SoundManagerScript _snd;

    private Wire _targetWire;

    private bool _wireCut;
    private int _timer;

    void Start()
    {
        _snd = GetComponentInChildren<SoundManagerScript>();
        _targetWire = _wires.Shuffle().First();

        if(_targetWire.indicator)
        {
            _targetWire.indicator.SetActive(true);
        }
    }

    public void OnCutWire(Collider2D collision)
    {
        // Ignores cuts while the game isn't running or once a wire has been cut, so only one cut
        // ever counts.
        if (!MicrogameController.Instance.IsGameBusy() || _wireCut) return;

        var clipper = _wires.FirstOrDefault(x => x.wire == collision.gameObject);

        if(clipper != null)
        {
            _cutter.PlayAnimation("close");
            _cutter.GetComponent<Squishy3D>().Squish();
            _wireCut = true;
            _snd.PlaySound("cut");
            clipper.wire.GetComponent<AnimatedScript>().PlayAnimation("cut");
            clipper.wire.GetComponent<Squishy3D>().Squish();
            
            if (clipper == _targetWire)
            {
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0f, 1f);
            }
            else
            {
                StartCoroutine(LoseCor());
            }
        }
    }

    private void FixedUpdate()
    {
        _timer++;

        // Toggles every 10 fixed steps, e.g. every 0.2 seconds at the default 0.02-second fixed
        // step.
        if (_timer % 10 == 0)
        {
            _indicatorBlack.SetActive(!_indicatorBlack.activeSelf);
        }
    }

    private IEnumerator LoseCor()
    {
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost, false, 0f, 1f);
        yield return new WaitForSeconds(1f);
        _explosion.gameObject.SetActive(true);
        _snd.PlaySound("explode");
    }

    [System.Serializable]
    private class Wire
    {
        public GameObject wire;
        public GameObject indicator;
    }
}
