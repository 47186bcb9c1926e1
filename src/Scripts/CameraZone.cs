/*
 * Trigger volume that adds itself to the main camera's zones while a player collider is inside and
 * removes itself on exit, carrying two strengths and a target.
 */
using UnityEngine;

public class CameraZone : MonoBehaviour
{
	[Range(0f, 1f)]
	public float PositionStrength;

	[Range(0f, 1f)]
	public float RotationStrength;

	public CameraTarget Target;

	private void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<PlayerScript>() != null)
		{
			MainCameraScript.Instance.AddZone(this);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.GetComponent<PlayerScript>() != null)
		{
			MainCameraScript.Instance.RemoveZone(this);
		}
	}
}
