/*
 * Holds one skeleton piece's state for MG_Skeleton. Prepare activates the piece and hides its
 * target's sprite. Highlight swaps in the highlight sprite and enables movement. Touching the
 * target after being highlighted snaps the piece onto it, stops movement and sway, restores the
 * original sprite and sets Fitted.
 */
using UnityEngine;

public class MG_Skeleton_Piece : MonoBehaviour
{
    [SerializeField]
    private Sprite _highlight;

    [SerializeField]
    private SpriteRenderer _rend;
    [SerializeField]
    private Squishy3D _squish;

    [SerializeField]
    private GameObject _target;

    Sprite _startSprite;

    bool _highlighted;

    public bool Fitted { get; private set; }

    internal void Prepare()
    {
        this.gameObject.SetActive(true);
        _target.GetComponent<SpriteRenderer>().enabled = false;
        // The original sprite is saved here so that fitting can restore it after Highlight swaps
        // it out.
        _startSprite = _rend.sprite;
    }

    public void Highlight()
    {
        _highlighted = true;
        _rend.sprite = _highlight;
        GetComponent<MoveableObjectScript>().enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Pieces that are not highlighted ignore their target, so only the current piece can be
        // fitted.
        if (_highlighted && collision.gameObject == _target)
        {
            transform.position = collision.transform.position;
            GetComponent<MoveableObjectScript>().enabled = false;
            GetComponentInChildren<SwayScript>().TotalScale = 0;
            _squish.Squish();
            _rend.sprite = _startSprite;
            Fitted = true;
        }
    }
}
