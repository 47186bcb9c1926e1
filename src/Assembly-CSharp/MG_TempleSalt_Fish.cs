/*
 * Drives one spawned fish. Until it is cut, the fish tilts its pivot upward at a random speed and
 * loses the game once the angle passes _maxAngle. It can only be cut after passing _minAngle.
 * Cutting swaps in a split sprite whose halves drift apart and fade, and the fish is destroyed
 * when the fade is nearly done.
 */
using System.Collections;
using UnityEngine;

public class MG_TempleSalt_Fish : MonoBehaviour
{
    [SerializeField] Vector2 _speedRange;
    [SerializeField] float _minAngle;
    [SerializeField] float _maxAngle;
    [SerializeField] float _cutPartSpeed;
    [SerializeField] Collider2D _collider;
    [SerializeField] Transform _pivot;
    [SerializeField] SpriteRenderer _normal;
    [SerializeField] GameObject _cut;
    [SerializeField] SpriteRenderer _cutBack;
    [SerializeField] SpriteRenderer _cutFront;
    [SerializeField] SwayScript _sway;
    [SerializeField] SoundManagerScript _snd;

    float _angle;
    bool _isCut;
    float _speed;

    private void Start()
    {
        _speed = Random.Range(_speedRange.x, _speedRange.y);
    }

    private void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy())
            return;

        if (!_isCut)
        {
            float _prevAngle = _angle;
            // The angle climbs from 0 at a speed picked once in Start. With a speed of 30 and a
            // delta of 0.02, it rises 0.6 degrees per frame.
            _angle += _speed * MicrogameController.deltaTime;
            if(_angle > _maxAngle)
            {
                // The comparison is strict, so landing exactly on _maxAngle plays the jump-in
                // sound below without losing.
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
            }
            _pivot.localEulerAngles = Vector3.forward * _angle;

            // Each test compares the previous angle with the new one, so each sound plays only on
            // the frame its threshold is crossed.
            if(_prevAngle < _minAngle && _angle >= _minAngle)
                _snd.PlaySound("jump out", false, 1f, 0f, Random.Range(-0.04f, 0.04f), 0f);
            if(_prevAngle < _maxAngle && _angle >= _maxAngle)
                _snd.PlaySound("jump in");
        }
    }

    private void FixedUpdate()
    {
        // The collider stays off until the fish rises past _minAngle, so the sword cannot cut it
        // before then.
        _collider.enabled = _angle > _minAngle;
        if (_isCut)
        {
            _cutBack.transform.localPosition += Vector3.right * _cutPartSpeed * Time.deltaTime;
            _cutFront.transform.localPosition += Vector3.left * _cutPartSpeed * Time.deltaTime;
            // Alpha drops by a fixed fraction each step, so it approaches zero without reaching
            // it. The 0.02 cutoff in the coroutine ends the wait.
            _cutFront.color = Color.Lerp(_cutFront.color, new Color(1, 1, 1, 0), 5f * Time.deltaTime);
            _cutBack.color = Color.Lerp(_cutBack.color, new Color(1, 1, 1, 0), 5f * Time.deltaTime);
        }
    }

    internal void MoveToFrontLayer()
    {
        _normal.sortingOrder = 8;
    }

    public bool Cut()
    {
        if (!_isCut)
        {
            _isCut = true;
            StartCoroutine(CutFishCor());
            return true;
        }
        return false;
    }

    IEnumerator CutFishCor()
    {
        _sway.enabled = false;
        _normal.gameObject.SetActive(false);
        _cut.SetActive(true);
        MicrogameController.Instance.CurrentMicroGame.IsTimeTrial = true;
        yield return new WaitUntil(() => _cutFront.color.a <= 0.02f);
        Destroy(gameObject);
    }
}
