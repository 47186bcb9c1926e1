/*
 * Animates a bus arriving and leaving. ArriveCor places the pivot 20 units behind its home point
 * and eases it back, later enabling the players and the interaction object. LeaveCor hides the
 * players, bounces, optionally turns, drives toward _leavePos and loads the next level.
 * FixedUpdate performs all movement, following the _targetPos and _speed values the coroutines set
 * and gated by the _moveCarToDest and _turnCar flags. LeaveSolo only drives off, with no level
 * change.
 */
using System.Collections;
using UnityEngine;

public class BusScript : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;
    [SerializeField] private PlayerGroupScript _playerGroup;
    [SerializeField] private Transform _pivot;
    [SerializeField] private GameObject _model;
    [Space]
    [SerializeField] private Transform _leavePos;
    [SerializeField] private Transform _targetRot;
    [Space]
    [SerializeField] private GameObject _interactGO;
    [Space]
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private BouncerScript _bounce;
    [Space] 
    [SerializeField] private string _leaveDestination;
    [SerializeField] private string _leaveWarpMessage;

    private Vector3 _origPos = Vector3.zero;
    private int _arriveSoundHash;

    private void Awake()
    {
        _arriveSoundHash = "arrive".GetHashCode();
    }

    /// <summary>
    /// The Coroutine is returned so a caller can yield on the whole arrival sequence.
    /// </summary>
    public Coroutine Arrive(bool getOutOfBus)
    {
        return StartCoroutine(ArriveCor(getOutOfBus));
    }
    public void ArriveVoid(bool getOutOfBus)
    {
        StartCoroutine(ArriveCor(getOutOfBus));
    }
    public void Leave()
	{
		StartCoroutine(LeaveCor());
    }    
    public void LeaveSolo()
    {
        StartCoroutine(BusLeaveSoloCor());
    }

    private float _speed = 2f;
    private float _leaveSpeed = 0.5f;
    private float _rotSpeed = 6f;

    private bool _moveCarToDest = false;
    private bool _turnCar = false;


    private void BusLeave()
    {
        _moveCarToDest = false;
        // At 0.5 the leave motion is four times slower than the arrival speed of 2.
        _speed = _leaveSpeed;
        _targetPos = _leavePos.position;
    }

	private Vector3 _targetPos;

    private IEnumerator BusLeaveSoloCor()
    {
        BusLeave();

        // The bus holds still for half a second before driving off.
        yield return new WaitForSeconds(0.5f);
        _moveCarToDest = true;
    }

    private IEnumerator LeaveCor()
    {
        _snd.StopSound("idle");
        _snd.PlaySound("leave");
        _squish.Squish(0.1f, 15f, 4f);

        BusLeave();
        _playerGroup.gameObject.SetActive(false);

        yield return new WaitForSeconds(1f);
        _bounce.Bounce();

        // Turning happens only when a rotation target is assigned.
        if (_targetRot)
        {
            _turnCar = true;
        }

        yield return new WaitForSeconds(1.5f);
        _moveCarToDest = true;

        yield return new WaitForSeconds(1);
        MainCameraScript.Instance.SetWarpMessage(_leaveWarpMessage);
        // The warp message is set first, so it is in place before the level load begins.
        MainCameraScript.Instance.LoadLevelWithDefaultExitTransition(_leaveDestination, null, 0);

        yield break;
    }

    private IEnumerator ArriveCor(bool getOutOfBus)
    {
        _moveCarToDest = false;
        _speed = 2;

        // A zero vector counts as "not yet cached", so the home point is recorded on the first
        // arrival and reused afterwards.
        if(_origPos == Vector3.zero)
        {
            _origPos = _pivot.position;
        }
        _targetPos = _origPos;
        _pivot.position = _origPos;
        // The bus is placed 20 units behind its home along this object's forward axis, then eased
        // forward from there.
        _pivot.position += transform.forward * -20;

        _model.SetActive(true);
        _snd.PlaySound("arrive");

        yield return new WaitForSeconds(1f);
        _moveCarToDest = true;

        yield return new WaitForSeconds(3.5f);

        if (getOutOfBus)
        {
            _playerGroup.gameObject.SetActive(true);
            _squish.Squish(0.1f, 15f, 4f);
        }

        _interactGO.SetActive(true);
        _snd.PlaySound("idle");
    }

    private void FixedUpdate()
    {
        if (_moveCarToDest)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step. At speed 2 and a 0.02 step,
            // the bus covers 4% of the remaining distance each step.
            _pivot.position = Vector3.Lerp(_pivot.position, _targetPos, _speed * Time.deltaTime);
        }
        if (_turnCar)
        {
            // Once set, turning continues every step toward _targetRot's rotation.
            _pivot.rotation = Quaternion.Lerp(_pivot.rotation, _targetRot.rotation, _rotSpeed * Time.deltaTime);
        }
    }
}
