/*
 * Runs two scripted tomb sequences: one when the player group arrives from the basement and climbs
 * out, and one when the player jumps in and the basement level is loaded. The coroutines do not
 * rotate the lid themselves; they set _openTomb and FixedUpdate eases the lid toward _targetRot,
 * or back toward _startRot, each physics step. The coroutines then wait for exact rotation
 * equality, which works because Quaternion.RotateTowards clamps onto its target instead of
 * overshooting. _startRot is shared state: the closing step and the final wait both compare
 * against it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GraveYardScript : MonoBehaviour
{
    [SerializeField] private Transform _tombLid;
    [SerializeField] private Transform _targetRot;
    [SerializeField] private ShakeScript _tombLidShake;
    [SerializeField] private CameraTarget _defaultCam;
    [SerializeField] private CameraTarget _zoomCam;
    [SerializeField] private ShakeScript _tombShake;
    [SerializeField] private BouncerScript _bouncer;
    [SerializeField] private GameObject _playerGroup;
    [SerializeField] private Transform _playerGroupStartPos;
    [SerializeField] private Transform _targetPlayerPos;
    [SerializeField] private SoundManagerScript _snd;
    private bool _openTomb;
    private float _tombCloseVel;
    private Quaternion _startRot;
    private bool _moveBouncer;

    private void Awake()
    {
        _startRot = _tombLid.rotation;
    }

    public void OnWarpFromBasement()
    {
        // The rest pose is captured again here so the closing step and the wait in IntroCor both
        // use the lid's rotation at the moment of the warp.
        _startRot = _tombLid.rotation;
        StartCoroutine(IntroCor());
    }

    private IEnumerator IntroCor()
    {
        // The group is hidden and placed at the tomb's start point, so it appears to come out of
        // the tomb when it is re-enabled after the lid opens.
        _playerGroup.gameObject.SetActive(false);
        _playerGroup.transform.position = _playerGroupStartPos.position;
        yield return new WaitForSeconds(1f);
        MainCameraScript.Instance.MoveToTarget(_zoomCam);
        yield return new WaitForSeconds(0.3f);
        _snd.PlaySound("stone door");
        _tombShake.Shake(-1, -1);
        yield return new WaitForSeconds(1f);
        _tombLidShake.Shake(0.02f, 0f);
        _openTomb = true;
        // At 30 degrees per second, a lid that has to turn 90 degrees takes about 3 seconds before
        // this wait ends.
        yield return new WaitUntil(()=>_tombLid.rotation == _targetRot.rotation);
        _tombLidShake.Shake(0.1f, -1);
        yield return new WaitForSeconds(1f);
        MainCameraScript.Instance.MoveToTarget(_defaultCam);
        _moveBouncer = true;
        _playerGroup.gameObject.SetActive(true);
        PlayerScript.Instance.MoveToPosition(_targetPlayerPos.position, true);
        _bouncer.Bounce(0);
        _snd.PlaySound("jump");
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(1f);
        _openTomb = false;
        // Clearing _openTomb makes FixedUpdate start closing the lid, and the close sound plays
        // once it is back at _startRot.
        yield return new WaitUntil(() => _tombLid.rotation == _startRot);
        _tombShake.Shake(0.1f, -1);
        _snd.PlaySound("close door");

    }

    public void EnterBasement()
    {
        StartCoroutine(EnterBasementCor());
    }

    private IEnumerator EnterBasementCor()
    {
        // Player input stays locked for the rest of this sequence, which ends by requesting the
        // basement level.
        PlayerScript.CanMove = false;
        _snd.PlaySound("stone door");
        _tombShake.Shake(-1, -1);
        yield return new WaitForSeconds(1f);
        _tombLidShake.Shake(0.02f, 0f);
        _openTomb = true;
        yield return new WaitUntil(() => _tombLid.rotation == _targetRot.rotation);
        _tombLidShake.Shake(0.1f, -1);
        yield return new WaitForSeconds(0.2f);
        PlayerScript.Instance.MoveToPosition(_playerGroupStartPos.position, true);
        _bouncer.Bounce(0);
        _snd.PlaySound("jump");
        yield return new WaitForSeconds(0.5f);
        MainCameraScript.Instance.LoadLevelWithDefaultExitTransition("Basement", null, 0, null, 5);
        MainCameraScript.Instance.SetWarpMessage("FromGraveyard");
    }

    private void FixedUpdate()
    {
        if (_openTomb)
        {
            _tombLid.rotation = Quaternion.RotateTowards(_tombLid.rotation, _targetRot.rotation, 30 * Time.deltaTime);
        }
        else
        {
            if(_tombLid.rotation != _startRot)
            {
                // Closing speed gains 250 degrees per second for every second the lid is away from
                // its rest pose, so the lid accelerates shut. For example, after 0.4 s of closing
                // the step limit is 100 degrees per second.
                _tombCloseVel += 250*Time.deltaTime;

            }
            _tombLid.rotation = Quaternion.RotateTowards(_tombLid.rotation, _startRot, _tombCloseVel * Time.deltaTime);
        }
    }
}
