/*
 * Keeps a progress value that HitKey raises by a random amount and Update drains over time, draws
 * it as a bar between two x positions, and places two cables at a random safe zone. Shortly before
 * time runs out, progress is checked once against that zone.
 */
using UnityEngine;

public class MG_Mainframe : MonoBehaviour
{
    [SerializeField] private Transform _progressBarTransform;
    [SerializeField] private float _progressBarMin;
    [SerializeField] private float _progressBarMax;
    [SerializeField] private float _progressBarMoveSpeed;

    [Space]
    [SerializeField] private Vector2 _hitIncreaseRange;

    [Space]
    [SerializeField] private Vector2 _minSafeZoneRange;
    [SerializeField] private Vector2 _maxSafeZoneRange;

    [Space]
    [SerializeField] private Transform _minCableTransform;
    [SerializeField] private Transform _maxCableTransform;

    [Space]
    [SerializeField] private float _progressBarDecreaseSpeed;

    float _hitIncrease;
    float _currentProgress;
    float _minSafeZone;
    float _maxSafeZone;

    bool _checkedWin = false;

    void Start()
    {
        // The flag starts false and is set true only by the end check in Update.
        MicrogameController.Instance.CurrentMicroGame.IsTimeTrial = false;
        _hitIncrease = Random.Range(_hitIncreaseRange.x, _hitIncreaseRange.y);
        _minSafeZone = Random.Range(_minSafeZoneRange.x, _minSafeZoneRange.y);
        _maxSafeZone = Random.Range(_maxSafeZoneRange.x, _maxSafeZoneRange.y);

        SetCables();
    }

    void SetCables()
    {
        _minCableTransform.position = new Vector3(UpdatedPosition(_minSafeZone), _minCableTransform.position.y, 0);
        _maxCableTransform.position = new Vector3(UpdatedPosition(_maxSafeZone), _maxCableTransform.position.y, 0);
    }

    void Update()
    {
        // A drain step can take progress slightly below zero, since the test comes before
        // subtracting.
        if (_currentProgress > 0f)
        {
            _currentProgress -= MicrogameController.deltaTime * _progressBarDecreaseSpeed;
        }

        // Fires once, within the last 0.1 seconds; with a zone of 0.4 to 0.7, progress 0.55 sets
        // the flag and 0.8 leaves it false.
        if (!_checkedWin && MicrogameController.Instance.GetRemainingTime() < .1f)
        {
            _checkedWin = true;
            if (_currentProgress >= _minSafeZone && _currentProgress <= _maxSafeZone)
            {
                MicrogameController.Instance.CurrentMicroGame.IsTimeTrial = true;
            }

        }
    }

    void FixedUpdate()
    {
        _progressBarTransform.position = Vector3.Lerp(_progressBarTransform.position, new Vector3(UpdatedPosition(_currentProgress), _progressBarTransform.position.y, 0), MicrogameController.deltaTime * _progressBarMoveSpeed);
    }

    /// <summary>
    /// Maps progress linearly onto x: with min -2 and max 2, progress 0.25 gives -1; values outside
    /// 0 to 1 land outside that span.
    /// </summary>
    public float UpdatedPosition(float progress)
    {
        return _progressBarMin + ((_progressBarMax - _progressBarMin) * progress);
    }

    public void HitKey()
    {
        // The limit is tested before adding, so one hit can push progress past 1 by up to
        // _hitIncrease.
        if (_currentProgress < 1f)
            _currentProgress += _hitIncrease;
    }
}
