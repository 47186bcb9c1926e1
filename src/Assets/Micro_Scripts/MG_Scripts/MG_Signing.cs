/*
 * Lets the player draw a signature by moving a pen with the stick. Start clears every visible
 * pixel of the draw sprite's texture and starts a looping signing sound. Each FixedUpdate moves
 * the pen, converts its world position to a screen point, and stamps 10 by 10 pixel squares into
 * the texture along the path since the last step. The sound is muted unless an axis is fully
 * pushed, and the pen squishes at most once per _timeBetweenSquish.
 */
using UnityEngine;
using Rewired;
using static MicrogameController;

public class MG_Signing : MonoBehaviour
{
    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private Squishy3D _squish;

    [SerializeField]
    private SpriteRenderer _drawRend;
    [SerializeField]
    [Space]
    private Color _drawCol;

    [SerializeField]
    private Transform _penPos;

    [SerializeField]
    private float _drawSpeed;

    [SerializeField]
    [Space]
    private float _timeBetweenSquish = 0.5f;
    [SerializeField]
    [Space]
    private float _signingVolume;

    Player _player;

    Vector2 _prevLocalPos;

    Vector2 _penPosDraw;

    Camera _gameCam;

    float _squishCooldown;

    private void Start()
    {
        _player = ReInput.players.GetPlayer(0);

        // Pixels with any alpha become transparent white, so each play starts on a blank sheet.
        for (int x = 0; x < _drawRend.sprite.texture.width; x++)
        {
            for (int y = 0; y < _drawRend.sprite.texture.height; y++)
            {
                if (_drawRend.sprite.texture.GetPixel(x, y).a > 0)
                {
                    _drawRend.sprite.texture.SetPixel(x, y, new Color(1, 1, 1, 0));
                }
            }
        }

        // Apply uploads the SetPixel changes. Without it, the cleared pixels would not show.
        _drawRend.sprite.texture.Apply();
        _gameCam = Instance.GameCamera;

        _snd.PlaySoundSimpleLoop("signing");
    }

    private void FixedUpdate()
    {
        if (!Instance.IsGameBusy())
        {
            _snd.StopSound("signing");
            return;
        }

        // Raw axis values move the pen by _drawSpeed per step, with no deltaTime scaling.
        _penPos.position += new Vector3(_player.GetAxisRaw("Move Horizontal"), _player.GetAxisRaw("Move Vertical")) * _drawSpeed;

        if (Mathf.Abs((int)_player.GetAxisRaw("Move Horizontal")) == 1 || Mathf.Abs((int)_player.GetAxisRaw("Move Vertical")) == 1)
        {
            if (_squishCooldown > _timeBetweenSquish)
            {
                _squishCooldown = 0;
                _squish.Squish();
            }

            // Muting instead of stopping keeps the loop running, so the sound resumes in place
            // when the pen moves again.
            _snd.GetSourceWithName("signing")[0].volume = _signingVolume;
        }
        else
        {
            _snd.GetSourceWithName("signing")[0].volume = 0;
        }

        _squishCooldown += deltaTime;

        // The screen point is used directly as a texture pixel position in DrawAtPosition.
        _penPosDraw = _gameCam.WorldToScreenPoint(_penPos.position);

        // A zero previous position marks the first step. After that, 10 stamps at fractions 0, 0.1
        // … 0.9 fill the gap. For example, from (100,50) to (200,50) they land every 10 pixels,
        // and since each square is 10 wide, no holes are left.
        if (_prevLocalPos != default(Vector2))
        {
            for (int i = 0; i < 10; i++)
            {
                Vector2 pos = Vector2.Lerp(_prevLocalPos, _penPosDraw, (float)i / 10);
                DrawAtPosition(new Vector2Int((int)pos.x, (int)pos.y));
            }
        }
        else
        {
            DrawAtPosition(new Vector2Int((int)_penPosDraw.x, (int)_penPosDraw.y));
        }

        _prevLocalPos = _penPosDraw;
        // Uploads this step's stamps so the stroke appears at once.
        _drawRend.sprite.texture.Apply();
    }

    private void DrawAtPosition(Vector2Int drawPos)
    {
        // Stamps x and y from drawPos-5 up to drawPos+4, a 10 by 10 square. For example, (100,50)
        // covers x 95–104 and y 45–54.
        for (int x = drawPos.x - 5; x < drawPos.x + 5; x++)
        {
            for (int y = drawPos.y - 5; y < drawPos.y + 5; y++)
            {
                _drawRend.sprite.texture.SetPixel(x, y, _drawCol);
            }
        }
    }
}
