/*
 * A rat-roasting microgame in which the vertical axis spins the rat about x with acceleration and
 * damping. On start it rolls the rat to a random angle and turns on up to three burn points that
 * are not already in burn range. A shader burn value eases toward the fraction of those points
 * that are complete. The game is won once all of them are complete.
 */
using System.Linq;
using UnityEngine;
using Rewired;

public class MG_Rat : MonoBehaviour
{
    public static MG_Rat Instance;

    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private float _rotAcc;

    [SerializeField]
    private float _rotDampen;

    [SerializeField]
    private Transform _ratTransform;
    
    [SerializeField]
    private MG_Rat_BurnPoint[] _burnPoints;

    [SerializeField]
    private SkinnedMeshRenderer _rend;

    [SerializeField]
    private Squishy3D _squish;

    private Player _player;
    private MG_Rat_BurnPoint[] _activeBurnPoints;
    private float _rotVel;
    private float _burnValue;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        _ratTransform.localEulerAngles = Vector3.right * Random.Range(0, 360);

        // Chosen after the random roll, so the points in use start away from the heat. Take(3)
        // keeps the first three in array order.
        _activeBurnPoints = _burnPoints.Where(x => !x.IsInBurnRange()).Take(3).ToArray();
        _activeBurnPoints.ForEach(x => x.gameObject.SetActive(true));
    }

    private void Update()
    {
        if (_player.GetButtonDown("Move Vertical") || _player.GetNegativeButtonDown("Move Vertical"))
        {
            // Each fresh press in either direction gives a squish.
            _squish.Squish();
        }
    }

    private void FixedUpdate()
    {
        // For example, 2 of 3 points complete gives a target of 0.667, approached at a rate of 5
        // per second.
        _burnValue = Mathf.Lerp(_burnValue, _activeBurnPoints.Where(x => x.Complete).Count() / (float)_activeBurnPoints.Length, 5f * Time.deltaTime);
        _rend.material.SetFloat("_BurnValue", _burnValue);

        if (MicrogameController.Instance.IsGameBusy())
        {
            _rotVel += _player.GetAxisRaw("Move Vertical") * _rotAcc * MicrogameController.deltaTime;
            // Damping after acceleration makes the spin decay toward zero once input is released.
            _rotVel = Mathf.Lerp(_rotVel, 0, _rotDampen * MicrogameController.deltaTime);
            _ratTransform.Rotate(Vector3.right, _rotVel * MicrogameController.deltaTime);

            if (_activeBurnPoints.All(x => x.Complete))
            {
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
            }
        }
    }

    internal void OnCheckmark()
    {
        _snd.PlaySoundSimple("done");
        _squish.Squish(0.3f, -99, -99);
    }
}
