/*
 * Empty marker component whose objects are handed to camera moves as destinations.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour
{
}
