/*
 * When clicked, squishes the object and adds or subtracts one from the ghost-counting total,
 * depending on _isPositive.
 */
using UnityEngine;

public class Clicker : MonoBehaviour
{
	[SerializeField]
	private Squishy3D _squish;

	[SerializeField]
	private MG_GhostCounting _mg;

	[SerializeField]
	private bool _isPositive;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Clicked()
	{
		_squish.Squish();
		_mg.ChangeTotal((_isPositive ? 1 : (-1)));
	}
}
