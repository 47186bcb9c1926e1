/*
 * Gives the eyeball a random whole-degree z rotation from 0 to 359.
 */
using UnityEngine;

public class MG_Eyeball : MonoBehaviour
{
    void Start()
    {
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(0, 360)));
    }

    void Update()
    {
        
    }
}
