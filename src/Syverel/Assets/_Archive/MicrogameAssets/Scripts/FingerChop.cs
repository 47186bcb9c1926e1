/*
 * Runs a finger-chopping round over several hands in turn. A coroutine shows each hand, waits for
 * it to slide in, then waits until its fingerPivot child has been dragged past x = -7 before
 * hiding it. After the last hand the game is won. Update chops on a downward press by moving the
 * finger onto the knife's parent. FixedUpdate slides the hand, swaps the knife sprites, and drags
 * the knife and the chopped finger left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using MyBox;

public class MG_FingerChop : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;

    [SerializeField] private float _knifeAcc;
    [SerializeField] private Transform[] _hands;
    [SerializeField] private Transform _handPivot;
    [SerializeField] private Transform _knifePivot;
    [SerializeField] private GameObject _knifeReady;
    [SerializeField] private GameObject _knifeChop;
    [SerializeField] private Squishy3D _squishKnife;
    [SerializeField] private Squishy3D _squishHand;
    [SerializeField] private GameObject _splatPrefab;
    [SerializeField] private Transform _splatPos;

    private bool _showHand;
    private bool _canChop;
    private Transform _fingerPivot;
    private Player _player;

    private Vector3 _knifeVel;
    private Vector3 _knifeMovePos;
    private bool _chopped;

    private bool _playingDragSound;

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);

        StartCoroutine(FingerChopCor());
    }

    private IEnumerator FingerChopCor()
    {
        yield return new WaitForMicroGameSeconds(1f);

        for(int i = 0; i < _hands.Length; i++)
        {
            var hand = _hands[i];
            hand.gameObject.SetActive(true);
            _showHand = true;

            // FixedUpdate slides _handPivot toward x = 0 while _showHand is set; the finger is
            // looked up only once the hand is nearly in place.
            yield return new WaitUntil(() => _handPivot.localPosition.x < 1f);


            _fingerPivot = hand.transform.Find("fingerPivot");

            yield return new WaitUntil(() => _fingerPivot.transform.position.x < -7f);

            _fingerPivot.gameObject.SetActive(false);

            _fingerPivot = null;

            // Resetting _chopped here matters: FixedUpdate's clamp reads _fingerPivot whenever
            // _chopped is set, and the finger was just cleared.
            _chopped = false;
            _showHand = false;

            if(i == _hands.Length - 1)
            {
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0f, 1f);
            }
            yield return new WaitForMicroGameSeconds(0.5f);
            hand.gameObject.SetActive(false);
        }
    }

    private void FixedUpdate()
    {
        if (MicrogameController.Instance.IsGameBusy())
        {
            _handPivot.localPosition = Vector3.Lerp(_handPivot.localPosition, Vector3.right * (_showHand ? 0f : 8.88f), 15f * MicrogameController.deltaTime);

            var knifeDown = _player.GetNegativeButton("Move Vertical");
            _knifeChop.SetActive(knifeDown);
            _knifeReady.SetActive(!knifeDown);

            var dragged = false;

            //drag
            if(_fingerPivot && _chopped && (_player.GetNegativeButton("Move Vertical") || _fingerPivot.transform.position.x < -3f))
            {
                // A drag needs a chopped finger and either the chop held or the finger already
                // past x = -3. Past that point the drag continues without input. The hand is
                // pinned at rest during the drag.
                _handPivot.localPosition = Vector3.zero;
                if (_player.GetNegativeButton("Move Horizontal") || _fingerPivot.transform.position.x < -3f)
                {
                    // Velocity grows by _knifeAcc per second of microgame time, and the target
                    // position integrates it below.
                    _knifeVel += Vector3.left * _knifeAcc * MicrogameController.deltaTime;
                    dragged = true;
                    if(!_playingDragSound)
                    {
                        _snd.PlaySound("drag");
                    }
                    _playingDragSound = true;
                }
            }

            if(!dragged)
            {
                // Any step without a drag resets velocity and target, so the knife eases back to
                // rest and the drag sound stops.
                _knifeVel = Vector2.zero;
                _knifeMovePos = Vector3.zero;
                _playingDragSound = false;
                _snd.StopSound("drag");
            }
            else
            {
                _knifeMovePos += _knifeVel * MicrogameController.deltaTime;
            }

            _knifePivot.localPosition = Vector3.Lerp(_knifePivot.localPosition, _knifeMovePos, 8f * MicrogameController.deltaTime);

            if(_chopped)
            {
                // Clamps the finger so it never sits to the right of the knife; this is how the
                // knife pushes the finger left.
                var pos = _fingerPivot.transform.position;

                if(pos.x > _knifePivot.transform.position.x)
                {
                    pos.x = _knifePivot.transform.position.x;
                }
               _fingerPivot.transform.position = pos;
            }
        }
        else
        {
            _knifeChop.SetActive(false);
            _knifeReady.SetActive(true);
            _knifePivot.localPosition = Vector3.Lerp(_knifePivot.localPosition, Vector3.zero, 8f * Time.deltaTime);
        }
    }

    private void Update()
    {
        // Not gated on the game state. Every downward press with a finger present shakes the
        // screen and squishes, but only the first one chops.
        if (_player.GetNegativeButtonDown("Move Vertical") && _fingerPivot)
        {
            MicrogameController.Instance.ScreenShake.Shake(0.2f, 10f);
            if (!_chopped)
            {
                // Scaling the random Euler angles by forward keeps only the z angle, so the splat
                // gets a random flat rotation.
                Instantiate(_splatPrefab, _fingerPivot.position, Quaternion.Euler(Vector3.Scale(Random.rotation.eulerAngles, Vector3.forward)));
                _chopped = true;
                _snd.PlaySound("chop");
            }
            
            // Under the knife's parent, the finger no longer follows the hand pivot, so the clamp
            // in FixedUpdate can carry it left.
            _fingerPivot.transform.SetParent(_knifePivot.parent);
            _squishKnife.Squish();
            _squishHand.Squish();
        }
    }
}
