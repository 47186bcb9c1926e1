/*
 * Gives each spawned splat a random rotation of 0 to 359 whole degrees about z.
 */
using UnityEngine;

public class MG_Saw_Splat : MonoBehaviour
{
    [SerializeField]
    private Transform _rot;

    private void Start()
    {
        _rot.transform.eulerAngles += Vector3.forward * Random.Range(0,360);
    }
}
