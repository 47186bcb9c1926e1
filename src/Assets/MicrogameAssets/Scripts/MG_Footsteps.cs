/*
 * Paints Color.clear onto a drawable sprite under a dragged cursor object and wins the microgame
 * once the painted share of pixels passes a threshold. Painting runs from both Update (only while
 * time isn't paused) and FixedUpdate whenever the wiper is dragged. FixedUpdate also drives a
 * looping wipe sound from how far the wiper moved since the previous fixed step, and checks
 * progress.
 */
using UnityEngine;
using MyBox;
using System.Linq;

public class MG_Footsteps : MonoBehaviour
{
    [SerializeField] private DrawableSprite _draw;
    [SerializeField] private CursorObject _wiper;
    [SerializeField] private Transform _cursorPoint;

    [Range(0f, 100f)]
    [SerializeField] private float _percentageToClear;

    [SerializeField] private float _pitchScale;
    [SerializeField] private float _pitchMin;
    [SerializeField] private float _pitchMax;

    private AudioSource _wipeLoop;
    private Vector3 _prevPos;

    private void Start()
    {
        // First throws if the sound manager has no source with this name. The volume starts at
        // zero, so the loop stays silent until the wiper moves.
        _wipeLoop = SoundManagerScript.Instance.GetSourceWithName("wipe loop").First();
        _wipeLoop.volume = 0f;
        SoundManagerScript.Instance.PlaySound("wipe loop", true);
    }

    private void Update()
    {
        if(Time.timeScale > 0f)
        {
            Draw();
        }
    }

    private void FixedUpdate()
    {
        Draw();

        // Fades toward 0.4 only while dragging and after more than 0.03 units of movement since
        // the last fixed step, so holding still fades the loop out.
        _wipeLoop.volume = Mathf.Lerp(_wipeLoop.volume, _wiper.Dragging && (_wiper.transform.position - _prevPos).magnitude > 0.03f ? 0.4f : 0f, 10f * Time.deltaTime);

        // Example: _pitchMin 1, _pitchScale 10 and a 0.05-unit step give 1.5, which is then
        // clamped to _pitchMax.
        _wipeLoop.pitch = Mathf.Lerp(_wipeLoop.pitch, _wiper.Dragging ? Mathf.Clamp(_pitchMin + (_wiper.transform.position - _prevPos).magnitude * _pitchScale, _pitchMin, _pitchMax) : _pitchMin, 8f * Time.deltaTime);

        // The float casts avoid integer division. Example: 3000 of 10000 pixels gives 30 after the
        // next line, which is compared against the 0 to 100 threshold.
        var finalPercentage = (float)_draw.PixelsColored / (float)_draw.GetPixelCount();
        finalPercentage *= 100f;

        Debug.Log(finalPercentage);

        if(finalPercentage > _percentageToClear)
        {
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 0f, 1f);
        }

        // Stored last, so the next fixed step measures movement over exactly one step.
        _prevPos = _wiper.transform.position;
    }

    private void Draw()
    {
        if(_wiper.Dragging)
        {
            _draw.DrawAtPosition(_cursorPoint.position, 100, 40, Color.clear);
        }
    }
}
