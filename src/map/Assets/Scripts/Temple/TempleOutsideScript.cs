/*
 * Stages the arrival at the temple from the city. The player group is hidden and placed at the
 * start point, and the bus arrival is watched from a fixed camera. The camera then follows the
 * player as it walks to the arrival point, and the music starts only when that walk ends, through
 * the EndOfMove callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TempleOutsideScript : MonoBehaviour
{
    [SerializeField] private BusScript _bus;
    [SerializeField] private Transform _arrivePlayerTarget;
    [SerializeField] private CameraTarget _camArrivePos;
    [SerializeField] private CameraTarget _playerCam;
    [SerializeField] private PlayerGroupScript _playerGroup;
    [SerializeField] private BGMCrossFadeScript _bgm;

    [SerializeField] private Transform _playerStartPos;

    public void WarpFromCity()
    {
        StartCoroutine(WarpFromCityCor());
    }

    IEnumerator WarpFromCityCor()
    {
        _playerGroup.gameObject.SetActive(false);
        _playerGroup.transform.position = _playerStartPos.position;
        // Keeps the music from starting on its own, so it begins in EndOfMove instead.
        _bgm._playOnAwake = false;
        MainCameraScript.Instance.SetToTarget(_camArrivePos);
        // Waits for the bus arrival coroutine to finish before the camera moves.
        yield return _bus.Arrive(true);
        MainCameraScript.Instance.MoveToTarget(_playerCam, 3f, 3f);
        _playerGroup.Player.MoveToPosition(_arrivePlayerTarget.position, true, EndOfMove);
    }

    void EndOfMove()
    {
        MainCameraScript.Instance.MoveToTarget(_playerCam, 5f, 5f);
        BGMCrossFadeScript.Instance.Play();
    }
}
