/*
 * Draws one tentacle: FaceDirection mirrors it toward a side and starts its growth, and after
 * _timeUntilHit it becomes cuttable. Each physics step eases the pivot toward _hitAngle and
 * _scaleTarget. CutTentacle tips the tentacle over, sets the scale target to zero, adds blood and
 * reports the cut to MG_Octopus. The object destroys itself once it has shrunk away.
 */
using System.Collections;
using UnityEngine;

public class MG_Octopus_Tentacle : MonoBehaviour
{
    [SerializeField] private Transform _pivot;
    [SerializeField] private float _fallSpeed;
    [SerializeField] private float _scaleSpeed;
    [Space]
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private SwayScript _sway;
    [Space] 
    [SerializeField] private GameObject _bloodSplatter;
    [SerializeField] private float _timeUntilHit;

    private float _hitAngle;
    /// <summary>
    /// Stays zero until FaceDirection sets it to one, so a tentacle only grows after it has been
    /// given a direction.
    /// </summary>
    private Vector3 _scaleTarget = Vector3.zero;
    private MG_Octopus _mg;
    public bool AllowHit { get; set; }
    private int _dir;

    private void Start()
    {
        AllowHit = false;
        _pivot.localScale = Vector3.zero;   
    }

    private void FixedUpdate()
    {
        _pivot.localRotation = Quaternion.Lerp(_pivot.localRotation, Quaternion.Euler(new Vector3(_pivot.eulerAngles.x, _pivot.eulerAngles.y, _hitAngle)), MicrogameController.deltaTime * _fallSpeed);
        _pivot.localScale = Vector3.Lerp(_pivot.localScale, _scaleTarget, _scaleSpeed * MicrogameController.deltaTime);
        // Removes the object once the pivot's scale magnitude is 0.01 or less, which is how a cut
        // tentacle disappears.
        if(_pivot.localScale.magnitude <= 0.01f)
        {
            Destroy(gameObject);
        }
    }

    public void FaceDirection(int dir, MG_Octopus mg)
    {
        _mg = mg;
        _dir = dir;
        // A positive dir turns the pivot 180° around y, mirroring the tentacle to the other side.
        _pivot.localRotation = Quaternion.Euler(_pivot.eulerAngles.x, dir > 0 ? -180 : 0, _pivot.eulerAngles.z);
        _scaleTarget = Vector3.one;
        StartCoroutine(HitCor());
    }

    private IEnumerator HitCor()
    {
        yield return new WaitForMicroGameSeconds(_timeUntilHit);
        AllowHit = true;
    }

    public void CutTentacle()
    {
        AllowHit = false;
        _squish.Squish();
        _sway.enabled = false;
        // The integer Range excludes its maximum, so each cut tips the tentacle 30 to 119 degrees
        // further.
        _hitAngle += Random.Range(30, 120);
        _scaleTarget = Vector3.zero;
        MicrogameController.Instance.ScreenShake.Shake(0.2f, 10);
        Instantiate(_bloodSplatter, _pivot.transform.GetChild(0).transform);
        _mg.SpawnNewTentacle(_dir);
    }
}
