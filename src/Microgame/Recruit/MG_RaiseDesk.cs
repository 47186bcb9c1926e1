/*
 * A desk-raising microgame. Pushing left throws the plank held at the spawn point. A 2D raycast
 * from the oscillating hand decides the result: a first hit whose name contains "Loss" sends the
 * plank to the "fail" node and loses after 0.1 seconds, and anything else sends it to "pos" and
 * counts as a desk hit. Each hit raises the desk 0.18 units, resets the hand phase and adds 3 to
 * the hand frequency. Reaching _raisesNeeded wins and increases a consecutive-win count in
 * FileBasedPrefs, while a miss sets that count to -1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class MG_RaiseDesk : MonoBehaviour
{
    [Space]
    [SerializeField]
    private Transform _plankSpawnPos;

    [SerializeField]
    private GameObject _plankPrefab;

    [SerializeField]
    private Transform _deskPivot;

    [SerializeField]
    private Transform _handPivot;

    [Space]
    [SerializeField]
    private int _raisesNeeded;

    [Space]
    [SerializeField]
    private float _throwWaitTime;

    [Space]
    [SerializeField]
    private ShakeScript _shake;

    [SerializeField]
    private Squishy3D _squish;

    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private LayerMask _microgameLayer;

    private Player _player;
    private bool _throwingPlank;
    private GameObject _currPlank;
    private float _currRaises;
    /// <summary>
    /// The hand height is 3 times sin(_phase * _freq), so _freq sets how fast the target moves.
    /// </summary>
    private float _freq = 3f;
    private float _phase;

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        SpawnPlank();
    }

    private void Update()
    {
        // _throwingPlank allows one throw at a time. It clears after _throwWaitTime, and it stays
        // set after a win.
        if(!_throwingPlank && _player.GetAxisRaw("Move Horizontal") < 0)
        {
            StartCoroutine(ThrowPlank());
        }
    }

    private void SpawnPlank()
    {
        // The new plank is parented under the spawn point until it is thrown.
        _currPlank = Instantiate(_plankPrefab, _plankSpawnPos);
    }

    private IEnumerator PlankDelayEventCor(bool incorrect)
    {
        yield return new WaitForSeconds(0.1f);
        if (incorrect)
        {
            HitNothing();
        }
        else
        {
            HitDesk();
        }
    }

    private void FixedUpdate()
    {
        // For example, 3 raises give a target height of 0.54, approached at a rate of 8 per
        // second.
        _deskPivot.localPosition = Vector3.Lerp(_deskPivot.localPosition, Vector3.up * _currRaises * 0.18f, 8f * Time.deltaTime);

        _phase += MicrogameController.deltaTime;
        _handPivot.localPosition = Vector3.up * 3f * Mathf.Sin(_phase * _freq);
    }

    private IEnumerator ThrowPlank()
    {
        _throwingPlank = true;

        _currPlank.transform.parent = null;
        // Casts 50 units left on _microgameLayer and reads the collider directly, so something on
        // that layer must always be hit.
        var wasTaken = Physics2D.Raycast(_handPivot.position, Vector2.left, 50, _microgameLayer).collider.gameObject.name.Contains("Loss");
        _currPlank.GetComponentInChildren<TransformLerper>().MoveToNode(wasTaken ? "fail" : "pos", 0.01f);
        StartCoroutine(PlankDelayEventCor(wasTaken));

        // The next plank is spawned at once, but it cannot be thrown until the wait below ends.
        SpawnPlank();

        _snd.PlaySound("throw");

        yield return new WaitForMicroGameSeconds(_throwWaitTime);
        _throwingPlank = false;
    }

    public void HitDesk()
    {
        _currRaises++;

        _shake.Shake();
        _squish.Squish();
        _snd.PlaySound("hit");
        _phase = 0;

        if (_currRaises >= _raisesNeeded)
        {
            _throwingPlank = true;
            // Adds 1 to the stored count. A count left at -1 by a loss becomes 0 on the next win.
            FileBasedPrefs.SetInt("ConsecRaiseDeskWins", FileBasedPrefs.GetInt("ConsecRaiseDeskWins") + 1);
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
        }
        else
        {
            // For example, after two hits the frequency is 9.
            _freq += 3f;
        }
    }

    public void HitNothing()
    {
        FileBasedPrefs.SetInt("ConsecRaiseDeskWins", -1);
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
    }
}
