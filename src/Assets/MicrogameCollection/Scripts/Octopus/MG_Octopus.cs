/*
 * Runs a tentacle-chopping round. Two tentacles appear on opposite sides, and pushing left or
 * right aims the knife at that side. A vertical press swings it for 0.2 seconds, and during the
 * swing MG_Octopus_Knife may cut a tentacle that has become hittable. Each cut calls back into
 * SpawnNewTentacle, which spawns a replacement in the same direction until enough tentacles exist
 * to meet _tentaclesToCut. The round is won once that many have been cut.
 */
using System.Collections;
using UnityEngine;

public class MG_Octopus : MonoBehaviour
{   
    [SerializeField] private SoundManagerScript _snd;

    [Space] 
    [SerializeField] private Transform _knife;
    [Space]
    [SerializeField] private float _knifeMoveSpeed;
    [Space]
    [SerializeField] private float _knifeHitAngleZ;
    [SerializeField] private float _knifeDestinationX;
    [Space] 
    [SerializeField] private Squishy3D _knifeSquish;
    [SerializeField] private GameObject _tentaclePrefab;
    [Space]
    [SerializeField] private int _tentaclesToCut;
    [Space]
    [SerializeField] private MG_Octopus_Knife _mgKnife; 

    private Vector3 _knifeTarget;
    /// <summary>
    /// Set by a horizontal push and cleared after each swing, so each swing needs a fresh aim.
    /// </summary>
    private bool _readyToHit;
    private bool _swingingKnife;
    private bool _hittingRight;
    /// <summary>
    /// The cut count plus the alive count (which includes tentacles already queued to spawn)
    /// decides whether another one may appear.
    /// </summary>
    private int _cutTentacles;
    private int _aliveTentacles;
    Rewired.Player _player;

    private void Start()
    {
        _player = Rewired.ReInput.players.GetPlayer(0);
        StartCoroutine(SpawnStartTentaclesCor());
    }

    private void Update()
    {
        if (_readyToHit && !_swingingKnife)
        {
            if (_player.GetButtonDown("Move Vertical") || _player.GetNegativeButtonDown("Move Vertical"))
            {
                StartCoroutine(SwingKnife());
            }
        }
    }

    private void FixedUpdate()
    {
        _knife.localPosition = Vector3.Lerp(_knife.localPosition, _knifeTarget, _knifeMoveSpeed * MicrogameController.deltaTime);
    }

    private IEnumerator SpawnStartTentaclesCor()
    {
        Instantiate(_tentaclePrefab, transform).GetComponent<MG_Octopus_Tentacle>().FaceDirection(1, this);
        Instantiate(_tentaclePrefab, transform).GetComponent<MG_Octopus_Tentacle>().FaceDirection(-1, this);
        // Counts the two tentacles created just above.
        _aliveTentacles = 2;
        StartCoroutine(OctopusCor());
        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator SpawnAdditionalTentacle(int dir)
    {
        // Counted before the delay, so a cut during the wait already sees this tentacle as alive.
        _aliveTentacles++;
        yield return new WaitForMicroGameSeconds(0.5f);
        Instantiate(_tentaclePrefab, transform).GetComponent<MG_Octopus_Tentacle>().FaceDirection(dir, this);
    }

    private int _lastDir;
    private IEnumerator OctopusCor()
    {
        yield return new WaitUntil(() => MicrogameController.Instance.IsGameBusy());
        while (MicrogameController.Instance.IsGameBusy())
        {
            yield return new WaitUntil(() => (int)_player.GetAxisRaw("Move Horizontal") != 0);
            var x = (int)_player.GetAxisRaw("Move Horizontal");
            Debug.Log(x + " : " + _lastDir);
            // Plays the move sound only when the axis changed since last frame and differs from
            // the last direction kept.
            if(_player.GetAxisRawPrev("Move Horizontal") != x && x != 0 && x != _lastDir)
            {
                _snd.PlaySound("move");
            }   
            if (!_swingingKnife && x != 0)
            {
                _knife.localRotation = Quaternion.Euler(_knife.localEulerAngles.x, x > 0 ? -180 : 0, _knife.localEulerAngles.z);
                // Points the knife at the chosen side, at ±_knifeDestinationX; FixedUpdate eases
                // it there. Aim is ignored during a swing.
                _knifeTarget = new UnityEngine.Vector3(_knifeDestinationX * (x > 0 ? 1 : -1), 0, 0);

                _readyToHit = true;
                _hittingRight = x > 0 ? true : false;
            }
            if(x != 0)
            {
                _lastDir = x;
            }
        }
    }

    private IEnumerator SwingKnife()
    {
        _mgKnife.AllowSlash = true;
        _swingingKnife = true;
        _knife.localRotation = Quaternion.Euler(_knife.localEulerAngles.x, _hittingRight ? -180 : 0, _knifeHitAngleZ);
        _knifeSquish.Squish();
        yield return new WaitForMicroGameSeconds(0.2f);
        _knife.localRotation = Quaternion.Euler(_knife.localEulerAngles.x, _hittingRight ? -180 : 0, 0);
        _mgKnife.AllowSlash = false;
        _swingingKnife = false;
        _readyToHit = false;
        // Clearing _lastDir lets the next push in the same direction play the move sound again.
        _lastDir = 0;
    }

    public void SpawnNewTentacle(int dir)
    {
        // Turning slashing off after a cut lets one swing cut at most one tentacle.
        _mgKnife.AllowSlash = false;
        _snd.PlaySound("chop");
        _cutTentacles++;
        _aliveTentacles--;
        // With _tentaclesToCut = 5: each of the first three cuts leaves a sum below 5 and spawns a
        // replacement. The fourth makes 4+1=5, so nothing spawns and the round is not yet won. The
        // fifth reaches 5 cuts and wins.
        if ((_cutTentacles + _aliveTentacles) < _tentaclesToCut)
        {
            StartCoroutine(SpawnAdditionalTentacle(dir));
        } else if (_cutTentacles >= _tentaclesToCut)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 1, 0);
        }
    }
}
