/*
 * Handles arrival outside by warp. OnWarped takes the brothers out of the car, cancels its arrival
 * and starts the background music. WarpFromTemple also places the player at the arrival point and
 * waits for the bus to arrive. It then walks the player there, and when that move ends it restarts
 * the music and sends the bus off alone.
 */
using System.Collections;
using UnityEngine;

public class CH3OutsideScript : MonoBehaviour
{
	[SerializeField]
	private SkeleBrosCarScript _skeleCar;

	[SerializeField]
	private GameObject _player;

	[SerializeField]
	private BGMCrossFadeScript _bgmFade;

	[Space]
	[SerializeField]
	private BusScript _bus;

	[SerializeField]
	private PlayerGroupScript _playerGroup;

	[SerializeField]
	private CameraTarget _camArrivePos;

	[SerializeField]
	private CameraTarget _playerCam;

	[SerializeField]
	private Transform _arrivePlayerTarget;

	public void OnWarped()
	{
		_skeleCar.SetBoysInCar(false);
		_skeleCar.DoArrive = false;
		_bgmFade.SetPlayOnAwake(true);
		BGMCrossFadeScript.Instance.Play();
	}

	public void WarpFromTemple()
	{
		StartCoroutine(OnWarpedFromTemple());
	}

	private IEnumerator OnWarpedFromTemple()
	{
		OnWarped();
		_player.transform.position = _arrivePlayerTarget.position;
		yield return _bus.Arrive(true);
		_playerGroup.Player.MoveToPosition(_arrivePlayerTarget.position, true, EndOfMove);
	}

	private void EndOfMove()
	{
		BGMCrossFadeScript.Instance.Play();
		_bus.LeaveSolo();
	}
}
