/*
 * Runs a digging microgame in which dirt patches are dug one at a time, in the order of the
 * _patches array, through a queue. Pressing down nudges the front patch and drops the shovel.
 * Releasing after holding for at least _baseCooldown digs that patch out, and emptying the queue
 * wins. Update handles input and timing, while FixedUpdate eases the shovel and its tilt back
 * toward their rest poses.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class MG_Grave : MonoBehaviour
{

    [SerializeField] SoundManagerScript _snd;

    [SerializeField] private SpriteRenderer _shovel;
    [SerializeField] private Transform _anglePivot;
    [SerializeField] private MG_Grave_Dirtpatch[] _patches;
    [SerializeField] private float _baseCooldown;

    private Vector3 _shovelStartLocalPos;
    private Quaternion _angleStart;

    private Queue<MG_Grave_Dirtpatch> _patchQueue;

    bool _digDown;
    float _cooldown;

    Player _player;

    void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
    }

    void Start()
    {
        _shovelStartLocalPos = _shovel.transform.localPosition;
        _angleStart = _anglePivot.rotation;
        _patchQueue = new Queue<MG_Grave_Dirtpatch>(_patches);
    }

    void Update()
    {
        if (MicrogameController.Instance.IsGameBusy())
        {
            // A new press is accepted only when not already digging and once the cooldown has
            // expired. Resetting the cooldown here makes it also time how long the press is held.
            if (!_digDown && _player.GetNegativeButtonDown("Move Vertical") && _cooldown <= 0)
            {
                _digDown = true;
                _cooldown = _baseCooldown;

                if(_patchQueue.Count > 0)
                {
                    _patchQueue.Peek().Nudge();
                }

                _snd.PlaySound("shovel");


            }
            if (_digDown && _player.GetNegativeButtonUp("Move Vertical"))
            {
                _digDown = false;
                // The cooldown was reset on the press, so a dig completes only if the press was
                // held for at least _baseCooldown. For example, with 0.3, a release after 0.2 only
                // nudges, and the next press must then wait a further 0.3.
                if (_cooldown <= 0)
                {
                    // This is a 30-degree kick that FixedUpdate eases back to the starting
                    // rotation.
                    _anglePivot.rotation = Quaternion.Euler(_angleStart.eulerAngles + (Vector3.forward * -30));

                    if (_patchQueue.Count > 0)
                    {
                        _snd.PlaySound("shovelcomplete");

                        _patchQueue.Dequeue().Dig();
                        
                        if(_patchQueue.Count > 0) 
                        {
                             // The shovel is drawn one sorting layer below the next patch.
                             _shovel.sortingOrder = _patchQueue.Peek().Rend.sortingOrder - 1;
                        }
                        else
                        {
                            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
                        }
                    }
                }
                _cooldown = _baseCooldown;
            }
            _cooldown -= MicrogameController.deltaTime;
        }
    }

    void FixedUpdate()
    {
        // The shovel moves to its local origin while digging (quickly, at rate 18) and returns to
        // its start position otherwise (at rate 8).
        _shovel.transform.localPosition = Vector3.Lerp(_shovel.transform.localPosition, _digDown ? Vector3.zero : _shovelStartLocalPos, (_digDown ? 18 : 8) * Time.deltaTime);
        _anglePivot.rotation = Quaternion.Lerp(_anglePivot.rotation, _angleStart, 6 * Time.deltaTime);
    }
}
