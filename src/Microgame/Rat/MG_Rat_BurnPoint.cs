/*
 * A spot on the rat that cooks while it sits below the rat's centre by more than _yDistance. While
 * cooking it shakes, runs the shared cook loop sound, raises progress by 1/_burnTime per second of
 * microgame time, and blends its colour toward _targetColor. At full progress it becomes Complete,
 * shows its checkmark and notifies MG_Rat. Out of range, or once complete, it stops shaking and
 * stops the loop if it had started it.
 */
using UnityEngine;
using UnityEngine.Events;

public class MG_Rat_BurnPoint : MonoBehaviour
{
    [SerializeField]
    private float _yDistance;

    [SerializeField]
    private float _burnTime;

    [SerializeField]
    private Color _targetColor;

    [Space]
    [SerializeField]
    private GameObject _doneCheckMark;

    [SerializeField]
    private Transform _ratCenter;

    [SerializeField]
    private ShakeScript _shake;

    [SerializeField]
    private Squishy3D _squish;

    [SerializeField]
    private SpriteRenderer _rend;
    public bool Complete { get; private set; }
    private float _progress;
    private Color _startColor;
    private bool _soundPlaying;

    private void Start()
    {
        _startColor = _rend.color;
    }

    internal bool IsInBurnRange()
    {
        // Compared in world y. For example, a centre at 0 with _yDistance 1 means the point must
        // be below -1.
        return transform.position.y < _ratCenter.transform.position.y - _yDistance;
    }

    private void Update()
    {
        if (MicrogameController.Instance.IsGameBusy())
        {
            if (IsInBurnRange() && _progress < 1)
            {
                // The flag keeps the loop from being restarted every frame while the point stays
                // in range.
                if (!_soundPlaying)
                {
                    SoundManagerScript.Instance.PlaySoundSimpleLoop("cookloop");
                    _soundPlaying = true;
                }

                _shake.Shake(0.05f);
                // For example, _burnTime 2 gives 0.5 progress per second, so cooking takes 2
                // seconds.
                _progress += MicrogameController.deltaTime * (1 / _burnTime);

                // Progress may pass 1 on the last step. Color.Lerp clamps it, so the colour stops
                // at the target.
                _rend.color = Color.Lerp(_startColor, _targetColor, _progress);

                if (_progress >= 1)
                {
                    _soundPlaying = false;
                    SoundManagerScript.Instance.StopSound("cookloop");
                    _squish.Squish();
                    _shake.Shake(0f, 30f);
                    _doneCheckMark.SetActive(true);
                    Complete = true;
                    MG_Rat.Instance.OnCheckmark();
                }
            }
            else
            {
                _shake.Shake(0f, 30f);
                if (_soundPlaying)
                {
                    _soundPlaying = false;
                    SoundManagerScript.Instance.StopSound("cookloop");
                }
            }
        }
    }
}
