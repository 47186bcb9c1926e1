/*
 * On a warp, OnWarped snaps the main camera to _boysTarget and then moves it there. It calls
 * SetBoysInCar(false) with DoArrive off on _skeleCar, calls SetPlayOnAwake(true) on _bgmFade, and
 * plays the shared BGMCrossFadeScript instance.
 */
using UnityEngine;

public class SchoolOutsideScript : MonoBehaviour
{

    [SerializeField]
    private SkeleBrosCarScript _skeleCar;

    [SerializeField]
    private GameObject
        _player;

    [SerializeField]
    private CameraTarget
        _boysTarget;

    [SerializeField]
    private AudioSource _carArrivingSound;

    [SerializeField] private BGMCrossFadeScript _bgmFade;

    bool
        _moveCarToDest;

    Vector3
        _startPosCar;

    public void OnWarped()
    {
        MainCameraScript.Instance.SetToTarget(_boysTarget);
        MainCameraScript.Instance.MoveToTarget(_boysTarget, 8, 8);
        _skeleCar.SetBoysInCar(false);
        _skeleCar.DoArrive = false;
        _bgmFade.SetPlayOnAwake(true);
        BGMCrossFadeScript.Instance.Play();
    }
}
