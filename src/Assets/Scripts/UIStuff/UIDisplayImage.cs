/*
 * Shows a popup image that grows and fades in, freezes player movement while it is open, and
 * closes when Rewired player 0 presses Confirm.
 */
using UnityEngine;
using Rewired;

public class UIDisplayImage : MonoBehaviour
{
    [SerializeField] private Transform _image;
    [SerializeField] private CanvasGroup _group;
    [SerializeField] private AudioSource _hideSound;

    private bool _display;
    private Vector3 _startSize;
    private Player _player;

    private void Awake()
    {
        _startSize = _image.transform.localScale;
        _player = ReInput.players.GetPlayer(0);
    }

    public void DisplayImage(bool display)
    {
        _display = display;

        if (display)
        {
            // Opening always restarts the grow-in from zero size; closing shrinks the image from
            // whatever size it has reached.
            _image.localScale = Vector3.zero;
        }
        PlayerScript.CanMove = !display;
        // The same sound plays on open and on close. It is looked up by the AudioSource's name on
        // the sound manager above it.
        _hideSound.GetComponentInParent<SoundManagerScript>().PlaySound(_hideSound.name);
    }

    private void FixedUpdate()
    {
        _group.alpha = Mathf.Lerp(_group.alpha, (_display ? 1 : 0), 10 * Time.deltaTime);
        _image.localScale = Vector3.Lerp(_image.localScale, _display ? Vector3.one : Vector3.zero, 10 * Time.deltaTime);
    }

    private void Update()
    {
        if (_display && _player.GetButtonDown("Confirm") && !MainCameraScript.Instance.BlockUserInput)
        {
            DisplayImage(false);
        }
    }
}
