/*
 * A draggable number tile whose value is the first character of its child sprite's name, parsed as
 * an integer. Held is the drag state that NumberBox polls.
 */
using UnityEngine;

public class NumberBlock : MonoBehaviour
{
    [SerializeField]
    private Squishy3D _squish;

    public int Number { get; set; }

    public bool Held
    {
        get;
        set;
    }

    private void Start()
    {
        Number = int.Parse(GetComponentInChildren<SpriteRenderer>().sprite.name.Substring(0, 1));
    }

    public void MoveWithMouse()
    {
        Held = true;
    }

    public void Dropped()
    {
        _squish.Squish();
        Held = false;
    }
}
