using UnityEngine;

// The hand that takes the boats: each grab squishes it, and the grabbed boat sails to it.
public class BoatGrab : MonoBehaviour
{
    [SerializeField] private Squishy3D _squish;

    public Vector3 GoToHand()
    {
        _squish.Squish();
        return transform.position;
    }
}
