/*
 * Scrolls the texture of this object's RawImage by shifting its uvRect position at _speed UV units
 * per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectScroll : MonoBehaviour
{
    [SerializeField] Vector2 _speed;

    RawImage _img;

	void Start()
    {
        _img = GetComponent<RawImage>();
    }

    private void Update()
	{
        var uv = _img.uvRect;
        uv.position += _speed * Time.deltaTime;
        _img.uvRect = uv;
    }
}
