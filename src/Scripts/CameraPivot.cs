/*
 * Each frame, rotates and/or moves this object according to how far the target has got from the
 * start point to the end point. That fraction comes from the InverseLerp extension and is reshaped
 * by the shared curve. The result blends local Euler angles between two fixed vectors and world
 * position between two transforms, and each part can be switched off on its own.
 */
using MyBox;
using UnityEngine;

public class CameraPivot : MonoBehaviour
{
	[SerializeField]
	private Transform _target;

	[Space]
	[SerializeField]
	private bool _trackAngle = true;

	[SerializeField]
	private Transform _startPoint;

	[SerializeField]
	private Transform _endPoint;

	[SerializeField]
	private AnimationCurve _curve;

	[SerializeField]
	[ConditionalField("_trackAngle", false, new object[] { })]
	private Vector3 _startAngle;

	[SerializeField]
	[ConditionalField("_trackAngle", false, new object[] { })]
	private Vector3 _endAngle;

	[Space]
	[SerializeField]
	private bool _trackPosition;

	[SerializeField]
	[ConditionalField("_trackPosition", false, new object[] { })]
	private Transform _startPosition;

	[SerializeField]
	[ConditionalField("_trackPosition", false, new object[] { })]
	private Transform _endPosition;

	private void Update()
	{
		if (_trackAngle)
		{
			base.transform.localEulerAngles = GetCurrentAngle();
		}
		if (_trackPosition)
		{
			base.transform.position = GetCurrentPosition();
		}
	}

	private Vector3 GetCurrentPosition()
	{
		// Vector3.Lerp clamps its factor, so curve values outside 0..1 hold the start or end
		// position.
		return Vector3.Lerp(_startPosition.position, _endPosition.position, _curve.Evaluate(_startPoint.position.InverseLerp(_endPoint.position, _target.position)));
	}

	private Vector3 GetCurrentAngle()
	{
		return Vector3.Lerp(_startAngle, _endAngle, _curve.Evaluate(_startPoint.position.InverseLerp(_endPoint.position, _target.position)));
	}
}
