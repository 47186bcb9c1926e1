/*
 * Plays a scripted teaser when F is pressed. Two followers walk to their target points and turn in
 * opposite directions, the player raises its arms, a TV object grows from zero scale while its
 * spin eases to rest, and the camera moves to the top view. The coroutine sets the order of
 * events. It starts the TV animation only by setting a flag that FixedUpdate reads each physics
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeaserScript : MonoBehaviour
{
    [SerializeField] private FollowerScript _midi;
    [SerializeField] private Transform _midiTarget;
    [SerializeField] private FollowerScript _righti;
    [SerializeField] private Transform _rightiTarget;
    [SerializeField] private CameraTarget _camDefault;
    [SerializeField] private CameraTarget _camLefti;
    [SerializeField] private CameraTarget _camtMidi;
    [SerializeField] private CameraTarget _camRighti;
    [SerializeField] private CameraTarget _camTop;
    [SerializeField] private Transform _tv;

    /// <summary>
    /// Starting spin angle of the TV in degrees, eased toward 0 once the TV animation begins.
    /// </summary>
    float _rot = 380f;

    bool _doTV;

    void Start()
    {
        _tv.localScale = Vector3.zero;
    }

    void Update()
    {
        // Each press starts another coroutine, and nothing stops one that is already running.
        if(Input.GetKeyDown(KeyCode.F))
            StartCoroutine(TeaserCor());
    }

    void FixedUpdate()
    {
        if(_doTV)
        {
            // A Lerp factor of 5 × deltaTime closes a fixed share of the remaining gap each step,
            // so the scale slows as it nears one. At a 0.02 s step it closes 10% of the gap.
            _tv.localScale = Vector3.Lerp(_tv.localScale, Vector3.one, 1f * 5f * Time.deltaTime);


            _rot = Mathf.Lerp(_rot, 0f, 5f * Time.deltaTime);
            _tv.localEulerAngles = Vector3.up * _rot;
        }
    }


    IEnumerator TeaserCor()
    {
        _midi.MoveToPosition(_midiTarget.position);
        _righti.MoveToPosition(_rightiTarget.position);

        // Waits for both followers, so the sequence stalls here if either never reports reaching
        // its target.
        yield return new WaitUntil(() => _midi.HasReachedTarget() && _righti.HasReachedTarget());

        _midi.Rig.TurnToDirection(1);
        _righti.Rig.TurnToDirection(-1);

        yield return new WaitForSeconds(0.5f);
        
        PlayerScript.Instance.Rig.PlayCustomAnimation("armsraised", false);

        yield return new WaitForSeconds(0.2f);

        _doTV = true;
        

        yield return new WaitForSeconds(0.8f);
        MainCameraScript.Instance.MoveToTarget(_camTop, 5f, 5f);



        
    }
}
