/*
 * Shows one dealt card: EnableCard stores the sprite and plays a flip, and each physics step eases
 * the card's scale and position. While highlighted, the card hovers above its Stack; otherwise it
 * settles into its slot in that Stack.
 */
using System.Collections;
using UnityEngine;

public class MG_NosferatuBoss_Card : MonoBehaviour
{
    public Sprite Sprite { get; private set; }
    public bool Highlighted { get; private set; }
    public MG_NosferatuBoss_Stack Stack { get; set; }
    [SerializeField] private float _flipSpeed;
    [SerializeField] private SpriteRenderer _rend;
    [SerializeField] private GameObject _back;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private GameObject _highlight;
    [SerializeField] private UnityEngine.Rendering.SortingGroup _sortGroup;
    public ShakeScript Shake;

    /// <summary>
    /// Zero until EnableCard runs, so a card that was never enabled shrinks away.
    /// </summary>
    private Vector3 _targetScale;
    public void EnableCard(Sprite sprite)
    {
        Sprite = sprite;
        _rend.sprite = sprite;

        StartCoroutine(Flip());
    }

    public void SetHighlighted(bool highlighted)
    {
        _highlight.SetActive(highlighted);
        _squish.Squish();
        Highlighted = highlighted;
    }

    private IEnumerator Flip()
    {
        _squish.Squish();
        _targetScale = new Vector3(0, 1, 1);
        // MoveTowards changes scale by _flipSpeed per second, so 1/_flipSpeed is the time to go
        // from width 1 to 0. The back face is toggled while the card is edge-on.
        yield return new WaitForMicroGameSeconds(1f / _flipSpeed);
        _back.SetActive(!_back.activeSelf);
        _targetScale = new Vector3(1, 1, 1);
        yield return new WaitForMicroGameSeconds(1f / _flipSpeed);
    }

    private void FixedUpdate()
    {

        transform.localScale = Vector3.MoveTowards(transform.localScale, _targetScale, _flipSpeed * MicrogameController.deltaTime);

        if (Stack)
        {
            // Highlighted cards follow the hover point more loosely (12) than placed cards follow
            // their slot (18).
            transform.position = Vector3.Lerp(transform.position, Highlighted ? Stack.GetHoverPosition() : Stack.GetStackedPosition(this), (Highlighted ? 12 : 18) * Time.deltaTime);
        }
    }

    internal void SetSortingOrder(int order)
    {
        _sortGroup.sortingOrder = order;
    }
}
