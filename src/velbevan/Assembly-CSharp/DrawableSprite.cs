/*
 * Paints rectangles of colour into a sprite's texture at world positions. Start can clone the
 * texture and sprite so painting leaves the shared asset untouched, then caches the pixels in
 * _colorArray. DrawAtPosition edits that array and flags it, and FixedUpdate uploads it to the
 * texture at most once per physics step. An optional _mask limits painting to pixels where the
 * mask is not transparent. PixelsColored counts pixel changes until ClearTexture resets it.
 */
using UnityEngine.Rendering;
using UnityEngine;
using TMPro;
using MyBox;

public class DrawableSprite : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _mask;
    private SpriteRenderer _rend;
    private Texture2D _texture;
    private Color[] _colorArray;
    private Color[] _maskColorArray;
    [SerializeField] private bool _createCopy = true;
    public int PixelsColored { get; private set; } = 0;
    private bool _updatedArray = false;

    private bool _paintedThisFrame = false;

    void Start()
    {
        _rend = GetComponent<SpriteRenderer>();
        if (_createCopy)
        {
            _texture = Instantiate(_rend.sprite.texture);
            // Sprite.Create takes the pivot as a 0–1 fraction, so the pixel pivot is divided by
            // the rect size; for example, pivot (64,32) on a 128×64 rect becomes (0.5,0.5).
            Sprite actualSprite = Sprite.Create(_texture, new Rect(0f, 0f, _texture.width, _texture.height), new Vector2(_rend.sprite.pivot.x / _rend.sprite.rect.width, _rend.sprite.pivot.y / _rend.sprite.rect.height), _rend.sprite.pixelsPerUnit);
            actualSprite.name = _rend.sprite.name + " (Clone)";
            _rend.sprite = actualSprite;
        }
        else
        {
            _texture = _rend.sprite.texture;
        }
        _colorArray = _texture.GetPixels();
        if(_mask)
        {
            // Mask pixels are looked up with the painted texture's row width, so the mask lines up
            // only when its texture has the same dimensions.
            _maskColorArray = _mask.sprite.texture.GetPixels();
        }
    }

    public int GetPixelCount() => _colorArray.Length;


    void FixedUpdate()
    {
        if (_updatedArray)
        {
            _updatedArray = false;
            // Batching the upload here means many DrawAtPosition calls within one step cost a
            // single SetPixels and Apply.
            _texture.SetPixels(_colorArray);
            _texture.Apply();
        }
    }

    internal bool DrawAtPosition(Vector3 position, int width, int height, Color color)
    {
        // Local position times pixelsPerUnit gives pixel offsets from the sprite's pivot, and
        // (int) truncates toward zero. These offsets match texel coordinates only when the pivot
        // is at the bottom-left.
        Vector2 pixelPos = transform.InverseTransformPoint(position) * _rend.sprite.pixelsPerUnit;
        Vector2Int centerPixel = new Vector2Int((int)pixelPos.x, (int)pixelPos.y);
        bool newlyPaintedPixel = false;
        // The loops span width/2 on each side with an exclusive upper bound; for example, width 5
        // gives i from x-2 to x+1, which is four columns.
        for (int i = centerPixel.x - width / 2; i < centerPixel.x + width / 2; i++)
        {
            for (int j = centerPixel.y - height / 2; j < centerPixel.y + height / 2; j++)
            {
                // The texture is indexed row by row: row j times the texture width, plus column i.
                int pixelIndex = i + _rend.sprite.texture.width * j;
                if (!_mask || ((pixelIndex <= _maskColorArray.Length - 1 && pixelIndex >= 0) && _maskColorArray[pixelIndex].a > 0.001f))
                {
                    // This is set whenever the brush touches an allowed pixel, even one that
                    // already has this colour.
                    _paintedThisFrame = true;
                    // The i check stops a column past the left or right edge from wrapping into a
                    // neighbouring row, while the index checks cover rows above and below. Only
                    // pixels that actually change colour count toward PixelsColored.
                    if (i >= 0 && i < _rend.sprite.texture.width && pixelIndex <= _colorArray.Length - 1 && pixelIndex >= 0 && _colorArray[pixelIndex] != color)
                    {
                        _colorArray[pixelIndex] = color;
                        newlyPaintedPixel = true;
                        _updatedArray = true;
                        PixelsColored++;
                    }
                }
            }
        }
        return newlyPaintedPixel;
    }

    public void ApplyTexture()
    {
        _rend.sprite.texture.Apply();
    }
    /// <summary>
    /// Sets every non-transparent pixel directly on the texture to transparent white and uploads
    /// the result. It then re-reads the cache so _colorArray matches and resets the counter.
    /// </summary>
    public void ClearTexture()
    {
        Debug.Log("clearing text");
        for (int i = 0; i < _rend.sprite.texture.width; i++)
        {
            for (int j = 0; j < _rend.sprite.texture.height; j++)
            {
                if (_rend.sprite.texture.GetPixel(i, j).a > 0)
                {
                    _rend.sprite.texture.SetPixel(i, j, new Color(1, 1, 1, 0));
                }
            }
        }
        ApplyTexture();
        _colorArray = _texture.GetPixels();
        PixelsColored = 0;
    }

    private void LateUpdate()
    {
        // Clearing in LateUpdate keeps the flag true from the paint call until the end of that
        // same frame.
        if (_paintedThisFrame)
        {
            _paintedThisFrame = false;
        }
    }

    public bool PaintedThisFrame()
    {
        return _paintedThisFrame;
    }
}
