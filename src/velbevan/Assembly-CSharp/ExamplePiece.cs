using UnityEngine;
using MyBox;

public class ExamplePiece : MonoBehaviour
{
    [Space, SerializeField] SpriteRenderer _sprite;
    Color _exampleColor = Color.black;
    string _spriteName;

    // Start is called before the first frame update
    void Start()
    {
        _spriteName = _sprite.name;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Inspector button that always sets the sprite colour to black.
    /// </summary>
    [ButtonMethod]
    public void ChangePieceColor()
    {
        _sprite.color = _exampleColor;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
    }
}
