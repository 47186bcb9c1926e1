using UnityEngine;

// One of the Simon Says skulls: its glow shows it in the sequence; clicked while interaction is allowed, it answers with its position.
public class SimonSkull : MonoBehaviour
{
    public bool AllowInteraction;
    public int Position;

    [SerializeField] private MG_SimonSays _mg;
    [SerializeField] private SpriteRenderer _glow;
    [SerializeField] private Squishy3D _squish;

    public void SetColorAlpha(float alpha)
    {
        Color color = _glow.color;
        color.a = alpha;
        _glow.color = color;
    }

    public void OnClick()
    {
        if (AllowInteraction)
        {
            _squish.Squish();
            _mg.CheckSequence(Position);
        }
    }
}
