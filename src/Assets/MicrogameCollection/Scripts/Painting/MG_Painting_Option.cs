/*
 * Calls the painting singleton with this option's colour or size and pitch. Each toggle shows its
 * value field in the inspector.
 */
using MyBox;
using UnityEngine;

public class MG_Painting_Option : MonoBehaviour
{
    [SerializeField] private bool _ColorField;
    [SerializeField, ConditionalField("_ColorField")] private Color _color;
    [SerializeField] private bool _SizeField;
    [SerializeField, ConditionalField("_SizeField")] private int _size;
    [SerializeField] private float _pitchChange;

    public void AdjustSize()
    {
        MG_Painting.Instance.ChangeSize(_size, _pitchChange);
    }
    public void AdjustColor()
    {
        MG_Painting.Instance.ChangeColor(_color, _pitchChange);
    }
}
