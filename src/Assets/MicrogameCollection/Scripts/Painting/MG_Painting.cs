/*
 * Paints onto a DrawableSprite at the cursor while the click is held, using the current colour and
 * square brush size. Options change colour and size through the static Instance. A looping signing
 * sound plays while paint lands, with volume following cursor speed.
 */
using System.Linq;
using UnityEngine;

public class MG_Painting : MonoBehaviour
{
    public static MG_Painting Instance;
    [SerializeField] private GameObject _reference;
    [SerializeField] private DrawableSprite _draw;
    [SerializeField] private Transform _cursorPoint;
    [SerializeField] private Color _drawColor;
    [SerializeField] private SoundManagerScript _snd;
    [Space]
    [SerializeField] private int _defaultSize; 
    private int _size;
    private Rewired.Player _player;
    private AudioSource _signSource;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _signSource = _snd.GetSourceWithName("signing").First();
        // The reference image is shown only when the microgame message is exactly "keys".
        _reference.SetActive(MicrogameController.MicroGameMessage == "keys");
        _size = _defaultSize;
        _player = Rewired.ReInput.players.GetPlayer(0);
    }

    private void Update()
    {
        // Painting is skipped while time is stopped.
        if (Time.timeScale > 0)
        {
            if (_player.GetButton("Mouse Click"))
            {
                Draw();
            }
        }
        if (_draw.PaintedThisFrame() && MicrogameController.Instance.IsGameBusy())
        {
            _snd.PlaySound("signing", true);
            // Maps cursor movement from 0–1 onto volume 0–0.8; a delta of 0.5 targets 0.4. The
            // level is then eased toward that target.
            float targetVolume = Mathf.Lerp(0, 0.8f, Mathf.InverseLerp(0, 1, MicrogameController.Instance.Cursor.GetFixedMoveDelta().magnitude));
            _signSource.volume = Mathf.Lerp(_signSource.volume, targetVolume, 8 * MicrogameController.deltaTime);
        }
        else
        {
            _snd.StopSound("signing");
        }
    }

    private void Draw()
    {
        _draw.DrawAtPosition(MicrogameController.Instance.Cursor.transform.position, _size, _size, _drawColor);
        _draw.ApplyTexture();
    }

    public void ChangeColor(Color col, float pitchChange)
    {
        _drawColor = col;
        _snd.PlaySound("colour", pitchChange: pitchChange);
    }

    public void ChangeSize(int size, float pitchChange)
    {
        _size = size;
        _snd.PlaySound("brush", pitchChange: pitchChange);
    }
}
