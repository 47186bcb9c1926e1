/*
 * Animates one xylophone stick. HitStick snaps it to a strike pose, resets its sway, squishes it
 * and plays its sound. FixedUpdate then eases it back to rest and slides it into view or below the
 * frame according to Visible.
 */
using UnityEngine;

public class MG_Xylophone_Sticks : MonoBehaviour
{
    [SerializeField] Transform _stick;
    [SerializeField] SwayScript _sway;
    [SerializeField] Squishy3D _squish;

    [SerializeField] Transform _hitRot;

    [SerializeField] string sound;

    public bool Visible { get; set; }

    Quaternion _startRot;

    void Start()
    {
        // The rest rotation is captured once so that FixedUpdate always eases back to the pose the
        // stick had in the scene; the stick then starts hidden 5 units down.
        _startRot = _stick.localRotation;
        _stick.transform.localPosition = Vector3.down * 5;
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate Time.deltaTime equals the fixed step, so with a 0.02 s step each ease
        // covers 12 × 0.02 = 0.24 of the remaining gap.
        _stick.transform.localRotation = Quaternion.Lerp(_stick.transform.localRotation, _startRot, 12 * Time.deltaTime);
        _sway.TotalScale = Mathf.Lerp(_sway.TotalScale, 0, 5 * Time.deltaTime);
        // A hidden stick is pulled to 6 units down, lower than its starting offset of 5, so it
        // stays out of sight.
        _stick.transform.localPosition = Vector3.Lerp(_stick.transform.localPosition, Visible ? _hitRot.transform.localPosition : Vector3.down * 6, 12 * Time.deltaTime);
    }

    public void HitStick()
    {
        _sway.TotalScale = 1.0f;
        _squish.Squish();
        // This sets world-space angles from _hitRot, while the ease above returns in local space.
        _stick.transform.eulerAngles = _hitRot.eulerAngles;
        if (sound != "")
        {
            SoundManagerScript.Instance.PlaySound(sound);
        }
    }
}
