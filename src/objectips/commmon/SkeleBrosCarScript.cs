/*
 * Each physics step moves the car toward the spot it had in the scene. If DoArrive is still true
 * at Start, the car is put back at a start point and the arrival plays. The boys ride in while the
 * player group is hidden. After a squish and half a second, they are swapped for the player group
 * at the get-out point, which walks to its target as BGMCrossFadeScript plays.
 */
using System.Collections;
using UnityEngine;

// The skeleton bros' car: unless a warp has said otherwise (DoArrive), it drives in with the boys in it and they get out.
public class SkeleBrosCarScript : MonoBehaviour
{
    public bool DoArrive = true;

    [SerializeField] private Transform _car;
    [SerializeField] private Transform _startPos;
    [SerializeField] private float _speed;
    [SerializeField] private GameObject _boysInCar;
    [SerializeField] private PlayerGroupScript _playerGroup;
    [SerializeField] private Transform _getOutPos;
    [SerializeField] private Transform _playerTarget;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private SoundManagerScript _snd;

    private Vector3 _targetPos;

    private void Awake()
    {
        // This is read in Awake, before Start moves the car away, so this scene position is where
        // the car stops.
        _targetPos = _car.position;
    }

    private void Start()
    {
        if (DoArrive)
        {
            StartCoroutine(ArriveCor());
        }
    }

    public void SetBoysInCar(bool inCar)
    {
        _boysInCar.SetActive(inCar);
    }

    private IEnumerator ArriveCor()
    {
        _playerGroup.gameObject.SetActive(false);
        SetBoysInCar(true);
        _car.position = _startPos.position;
        _snd.PlaySound("arrive");
        yield return new WaitUntil(() => _car.position == _targetPos);
        _squish.Squish();
        yield return new WaitForSeconds(0.5f);
        SetBoysInCar(false);
        _playerGroup.transform.position = _getOutPos.position;
        _playerGroup.gameObject.SetActive(true);
        _playerGroup.Player.MoveToPosition(_playerTarget.position, true);
        BGMCrossFadeScript.Instance.Play();
    }

    private void FixedUpdate()
    {
        _car.position = Vector3.MoveTowards(_car.position, _targetPos, _speed * Time.deltaTime);
    }
}
