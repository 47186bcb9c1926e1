/*
 * A drop slot in an equation microgame. A NumberBlock whose trigger overlaps the box is
 * remembered, and once it is released while still overlapping, its number is reported to
 * MG_Equation for this slot. After that the box locks: the block's collider is disabled and later
 * trigger events are ignored.
 */
using UnityEngine;

public class NumberBox : MonoBehaviour
{
    [SerializeField]
    private MG_Equation _mg;

    [SerializeField]
    private int _position;

    [SerializeField]
    private Squishy3D _squish;

    private NumberBlock _placedBlock;

    private bool _numberSet;

    private void Start()
    {
    }

    private void Update()
    {
        if (_placedBlock != null)
        {
            // Waiting for release instead of acting on entry lets a block be dragged across the
            // box without being committed.
            if (!_numberSet)
            {
                if (!_placedBlock.Held)
                {
                    _numberSet = true;

                    _mg.NumberSet(_position, _placedBlock.Number);
                    _placedBlock.gameObject.GetComponent<BoxCollider2D>().enabled = false;
                    _squish.Squish();
                    _placedBlock = null;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!_numberSet)
        {
            if (collision.name.Contains("NumberBlock"))
            {
                _placedBlock = collision.gameObject.GetComponent<NumberBlock>();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!_numberSet)
        {
            if (collision.name.Contains("NumberBlock"))
            {
                _placedBlock = null;
            }
        }
    }
}
