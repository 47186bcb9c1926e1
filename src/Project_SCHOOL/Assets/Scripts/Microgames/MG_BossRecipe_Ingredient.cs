/*
 * A draggable ingredient that records where it was picked up and, on release, uses a 2D point
 * overlap to decide where it landed. Landing on the chopping board registers it with
 * MG_BossRecipe. Landing on the soup tries to add it. Landing anywhere outside the safe area sends
 * it back to its pickup position. Chopping swaps its whole model for the chopped one, and
 * AddToSoup fires a different UnityEvent depending on that state.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class MG_BossRecipe_Ingredient : MonoBehaviour
{
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private UnityEngine.GameObject _normal, _chop;
    /// <summary>
    /// Compared by reference against the overlap results, so these must be the exact colliders
    /// placed on _microGameLayer.
    /// </summary>
    [SerializeField] private Collider2D _chopBoard, _soup , _safeArea;

    [SerializeField] private LayerMask _microGameLayer;
    [SerializeField] private UnityEvent _addNoCut, _addCut;

    private Vector3 _pickupPos;
    private bool _chopped;

    internal void Chop()
    {
        _normal.SetActive(false);
        _chop.SetActive(true);
        _squish.Squish();
        _chopped = true;
    }

    public void OnDragStart()
    {
        // This position is used both to send the ingredient back and as the swap spot in
        // SetChopIngredient.
        _pickupPos = transform.position;
    }
    public void OnDragEnd()
    {
        var hit = Physics2D.OverlapPointAll(transform.position, _microGameLayer);
        // The board is checked first, so a point that overlaps both the board and the soup counts
        // as the board.
        if (hit.Any(x => x == _chopBoard))
        {
            MG_BossRecipe.Instance.SetChopIngredient(this);
        }
        else
        {
            MG_BossRecipe.Instance.UnSetChopIngredient(this);
            // When TryAddToSoup refuses, for example before the water is filled, control falls
            // through to the safe-area check.
            if (hit.Any(x => x == _soup) && MG_BossRecipe.Instance.TryAddToSoup(this))
            {
                return;
            }

            // A drop inside the safe area leaves the ingredient where it was released.
            if (!hit.Any(x => x == _safeArea))
            {
                transform.position = _pickupPos;
                return;
            }

        }
    }

    internal void AddToSoup()
    {
        if (_chopped)
        {
            _addCut.Invoke();
            return;
        }
        _addNoCut.Invoke();
    }

    internal bool IsChopped()
    {
        return _chopped;
    }

    internal Vector3 GetStartPos()
    {
        return _pickupPos;
    }
}
