/*
 * Door-closing microgame whose Win and Loss are called from outside. Each Loss sets the monster's
 * target scale to 2 and speeds up its growth. Win marks the door to swing shut, waits 0.1
 * microgame seconds, shakes the screen, shows the lock and reports the victory. Every fixed step
 * the monster's scale eases toward its target, using the microgame's own delta time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MG_CloseDoor : MonoBehaviour
{
    [SerializeField] private Transform _monsterTransform;
    [SerializeField] private Transform _doorPivot;
    
    [Space]
    [SerializeField] private float _doorShutSpeed;
    [SerializeField] private float _monsterScaleSpeed;

    [Space]
    [SerializeField] private SpriteRenderer _locksprite;

    private Vector3 _targetMonsterScale = Vector3.one;
    private float _timeRemaining;
    private float _startTime;
    private bool _won;

    // Start is called before the first frame update
    void Start()
    {
        _startTime = MicrogameController.Instance.GetRemainingTime();
        _timeRemaining = _startTime;
    }

    // Update is called once per frame
    void Update()
    {
    }
    private void FixedUpdate()
    {
        // Uses MicrogameController.deltaTime rather than Unity time, so the easing follows the
        // microgame's clock.
        _monsterTransform.localScale = Vector3.Lerp(_monsterTransform.localScale, _targetMonsterScale, MicrogameController.deltaTime * _monsterScaleSpeed);

        if (_won)
        {
            _doorPivot.rotation = Quaternion.Lerp(_doorPivot.rotation, Quaternion.identity, MicrogameController.deltaTime * _doorShutSpeed);
        }
    }

    public void Win()
    {
        StartCoroutine(WinCor());
    }

    private IEnumerator WinCor()
    {
        // Set before the wait, so the door starts closing right away.
        _won = true;
        yield return new WaitForMicroGameSeconds(0.1f);

        MicrogameController.Instance.ScreenShake.Shake(0.2f, 8);
        _locksprite.enabled = true;

        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, increasesVictorySpeed: 1.0f , velChange: 0.5f);
    }

    public void Loss()
    {
        Debug.Log("Mistake");
        _targetMonsterScale = Vector3.one * 2;
        // Each call multiplies the speed again, so two mistakes make it 25 times the configured
        // value.
        _monsterScaleSpeed *= 5;
    }
}
