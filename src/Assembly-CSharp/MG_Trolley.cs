/*
 * Runs a pumping microgame. Each horizontal press adds to a pump value kept between 0 and 1; the
 * value decays every physics step and drives a gauge and a lever arm. While the value stays above
 * _minPumpValueForMaxPower, a charge builds, and dropping below resets it. A full charge wins and
 * plays a hard or gentle push sequence, chosen by the microgame message. Update handles input and
 * the gauge, and FixedUpdate handles the arm, camera, decay and charge.
 */
using System.Collections;
using UnityEngine;

public class MG_Trolley : MonoBehaviour
{
    [SerializeField] Transform _armPivot;
    [SerializeField] Transform _guagePivot;
    [SerializeField] float _maxGuageAngle;
    [SerializeField] float _maxArmAngle;
    [SerializeField] float _armMaxPowerAngle;
    [SerializeField] float _pumpDampen;
    [SerializeField] float _pumpPower;
    [SerializeField] float _minPumpValueForMaxPower;
    [SerializeField] Vector2 _pumpPowerMultiplierRange;
    [SerializeField] ShakeScript _armShake;
    [SerializeField] GameObject _speedlines;
    [SerializeField] Transform _camPivot;
    [SerializeField] SpriteRenderer[] _armRends;
    [SerializeField] float _chargeSpeed;
    [SerializeField] ShakeScript _trolleyShake;
    [SerializeField] Color _chargeColor;
    [SerializeField] Animation _trolleyAnim;
    [SerializeField] SoundManagerScript _snd;

    Vector3 _armStartAngle;
    Vector3 _guageStartAngle;
    Rewired.Player _player;

    float _pumpValue;
    float _chargeValue;
    /// <summary>
    /// Set once on winning. It freezes the arm, decay and charge logic and lets the camera zoom
    /// settle back.
    /// </summary>
    bool _won;



    private void Start()
    {
        _armStartAngle = _armPivot.localEulerAngles;
        _guageStartAngle = _guagePivot.localEulerAngles;
        _player = Rewired.ReInput.players.GetPlayer(0);
    }

    private void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy())
        {
            // Stops the arm shake whenever the game is not busy.
            _armShake.Shake(0f, 0f);
            return;
        }

        if (_player.GetButtonDown("Move Horizontal"))
        {
            // The gain scales with the current fill. With power 0.1, a range of 1 to 2 and a value
            // of 0.5, a press adds 0.15 to reach 0.65, and the clamp keeps the result within 0 to
            // 1.
            _pumpValue += _pumpPower * Mathf.Lerp(_pumpPowerMultiplierRange.x, _pumpPowerMultiplierRange.y, _pumpValue);
            _pumpValue = Mathf.Clamp01(_pumpValue);
            //SOUND
            if(_pumpValue > _minPumpValueForMaxPower) _snd.PlaySound("charge", false, 1f, 0, Mathf.Lerp(-0.6f, 0.6f, _chargeValue));
            _snd.PlaySound("pump", false, 1f, 0, _pumpValue * 0.06f, 0f);
        }
        _guagePivot.localEulerAngles = _guageStartAngle + Vector3.forward * _pumpValue * _maxGuageAngle;
    }

    private void FixedUpdate()
    {
        var _pumpedEnough = _pumpValue > _minPumpValueForMaxPower;
        // Zooms the camera pivot toward 1.3 while over the threshold, and back toward 1 otherwise
        // or after the win.
        _camPivot.localScale = Vector3.Lerp(_camPivot.localScale, Vector3.one * (_pumpedEnough && !_won ? 1.3f : 1f), 10f * Time.deltaTime);
        if (!_won)
        {


            var _angle = 0f;
            if (_pumpedEnough)
            {
                _angle = _armMaxPowerAngle;
            }
            else
            {
                _angle = _pumpValue * _maxArmAngle;
            }
            _armPivot.localRotation = Quaternion.Lerp(_armPivot.localRotation, Quaternion.Euler(_armStartAngle + Vector3.forward * _angle), 10f * MicrogameController.deltaTime);
            _armShake.Shake(_pumpedEnough ? 0.1f : 0f, 0f);
            // Because of this decay, presses must keep coming. At a factor of 0.1 per step, the
            // value loses a tenth of itself each step.
            _pumpValue = Mathf.Lerp(_pumpValue, 0f, _pumpDampen * MicrogameController.deltaTime);
            _speedlines.SetActive(_pumpedEnough);
            if (_pumpedEnough)
            {
                // Charge only rises while over the threshold. With _chargeSpeed 0.5, it needs two
                // seconds' worth of continuous delta to reach 1.
                _chargeValue = Mathf.MoveTowards(_chargeValue, 1f, _chargeSpeed * MicrogameController.deltaTime);
                _armRends.ForEach(x => x.color = Color.Lerp(Color.white, _chargeColor, _chargeValue));
                if(_chargeValue >= 1f)
                {
                    _won = true;
                    // Snaps the arm to a fixed angle for the win pose, replacing the eased
                    // rotation.
                    _armPivot.localEulerAngles = Vector3.forward * 65f;
                    _armShake.Shake(0.4f, 8f);
                    _armRends.ForEach(x => x.color = Color.white);
                    StartCoroutine(TrolleyAnimCor());
                    // The result text depends on whether the microgame message is "pushhard". The
                    // same test picks the sequence in TrolleyAnimCor.
                    MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0, 1f, MicrogameController.MicroGameMessage == "pushhard" ? "POWERFUL PUSHING" : "A GENTLE PUSH");
                }
            }
            else
            {
                // Resets the charge and arm colour once on falling below the threshold, so
                // charging restarts from zero.
                if(_chargeValue != 0f)
                {
                    _chargeValue = 0f;
                    _armRends.ForEach(x => x.color = Color.white);
                }
            }
        }
    }

    IEnumerator TrolleyAnimCor()
    {
        bool _hardPush = MicrogameController.MicroGameMessage == "pushhard";
        _snd.PlaySound("freezeframe");
        // A hard push holds a longer shake before the flying animation; a gentle push uses a short
        // shake and then the push animation.
        if (_hardPush)
        {
            _speedlines.SetActive(false);
            _trolleyShake.Shake(0.5f, 1f);
            MainCameraScript.Instance.ScreenShake.Shake(0.3f, 6f);
            yield return new WaitForSeconds(0.7f);
            _speedlines.SetActive(true);
            _trolleyShake.Shake(0f, 0f);
            //POWER PUSH ANIM
            _trolleyAnim.Play("trolleyanim");
            _snd.PlaySound("slam in air");
            MicrogameController.Instance.ScreenShake.Shake(0.3f, 0f);
        }
        else
        {
            _speedlines.SetActive(false);
            _trolleyShake.Shake(0.4f, 5f);
            MainCameraScript.Instance.ScreenShake.Shake(0.1f, 6f);
            yield return new WaitForSeconds(0.2f);
            //GENTLE PUSH ANIM
            _snd.PlaySound("push gently");
            _trolleyAnim.Play("trolleyanimpush");
        }
    }
}
