/*
 * Stay-awake microgame. A sleep value between 0 and 1 rises at a drift speed that itself grows
 * over time, and each change to a new non-zero input direction knocks that speed down. FixedUpdate
 * drives the head shake, head and body offset, zoom, vignette, music pitch and head sprite from
 * the sleep value, and loses once it reaches 1. A separate coroutine flashes the input prompts and
 * then hides them.
 */
using Rewired;
using System.Collections;
using UnityEngine;

public class MG_Classroom : MonoBehaviour
{
    [SerializeField] private float _driftSpeed;
    /// <summary>
    /// Clamps the drift speed, with x as the minimum and y as the maximum; a negative x lets
    /// repeated inputs drive the sleep value back down.
    /// </summary>
    [SerializeField] private Vector2 _driftVelRange;
    /// <summary>
    /// Subtracted from the drift speed on each new input direction.
    /// </summary>
    [SerializeField] private float _wakeImpact;
    [SerializeField] private Sprite[] _headSprites;
    [SerializeField] private SpriteRenderer _headRend;
    [SerializeField] private ShakeScript _headShake;
    [SerializeField] private Transform _headPivot,_pivot;
    [SerializeField] private Transform _vignettePivot;
    [SerializeField] private SoundManagerScript _snd;
    [SerializeField] private SpriteRenderer[] _prompts;

    private Vector3 _startScaleVignette;
    private Player _player;
    private Vector2 _headDirection;
    private float _driftVel;
    private float _sleepValue;
    /// <summary>
    /// Counts only while the game is busy, because FixedUpdate returns early otherwise.
    /// </summary>
    private float _timer;

    // Start is called before the first frame update
    private void Start()
    {
        _startScaleVignette = _vignettePivot.localScale;
        _player = ReInput.players.GetPlayer(0);
        StartCoroutine(FlashCor());
    }

    IEnumerator FlashCor()
    {
        bool on = true;
        yield return new WaitForSeconds(1);
        // After a one-second delay, the prompts swap between yellow and white every 0.1 seconds
        // until _timer passes 1.5 seconds.
        while(_timer < 1.5f)
        {
            _prompts.ForEach(x => x.color = on?Color.yellow : Color.white);
            on = !on;
            yield return new WaitForSeconds(0.1f);
        }
        // Hides the first prompt's parent, which hides every prompt placed under that parent.
        _prompts[0].transform.parent.gameObject.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy())
            return;

        Vector2 input = _player.GetAxis2DRaw("Move Horizontal", "Move Vertical");
        // Only a switch to a new non-zero direction counts; holding a direction or releasing the
        // input does nothing, so the player has to keep changing direction.
        if (_headDirection != input && input != Vector2.zero)
        {
            _driftVel -= _wakeImpact;
            _headDirection = input;
        }

    }
    private void FixedUpdate()
    {
        if (!MicrogameController.Instance.IsGameBusy())
            return;

        _timer += Time.deltaTime;

        // The drift speed starts climbing only after a half-second grace period.
        if(_timer > 0.5f)
        {
            _driftVel += _driftSpeed * Time.deltaTime;
            _driftVel = Mathf.Clamp(_driftVel, _driftVelRange.x, _driftVelRange.y);
        }


        _sleepValue += _driftVel * Time.deltaTime;
        _sleepValue = Mathf.Clamp01(_sleepValue);

        _headShake.Shake(_sleepValue * 0.1f, 0);

        _headPivot.transform.localPosition = Vector3.Lerp(_headPivot.transform.localPosition, _headDirection * 0.1f, 14 * Time.deltaTime);
        _pivot.transform.localPosition = Vector3.Lerp(_pivot.transform.localPosition, _headDirection * 0.06f, 6 * Time.deltaTime);
        _pivot.localScale = Vector3.one * (1+_sleepValue * 0.2f);
        _vignettePivot.localScale = Vector3.Lerp(_startScaleVignette, Vector3.one * 0.3f, _sleepValue);

        // A sleep value of 0 keeps the pitch at 1, a value of 1 drops it to 0.3, and 0.5 gives
        // 0.65.
        MicrogameController.Instance.CurrentMusicSource.pitch = Mathf.Lerp(0.3f, 1, 1-_sleepValue);

        // With 5 sprites, a sleep value of 0.5 gives 4 × 0.6 = 2.4, which is index 2. The factor
        // of 1.2 reaches the last sprite from about 0.83 upward, and Min keeps the index in range.
        _headRend.sprite = _headSprites[Mathf.Min((int)((_headSprites.Length - 1) * (_sleepValue * 1.2f)), _headSprites.Length - 1)];

        if(_sleepValue >= 1)
        {
            _snd.PlaySound("sleeping sound");
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        }
    }
}
