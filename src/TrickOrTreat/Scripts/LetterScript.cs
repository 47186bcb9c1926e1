/*
 * Shows one character as a UI text element at a given anchored position and colour. It shakes the
 * letter or calls Shake with 0, and plays squish and bounce animations unless skipText is set.
 * CancelAnim stops the bounce and calls Squish with fixed arguments.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LetterScript : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private RectTransform _rect;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private BouncerScript _bounce;
    [SerializeField] private ShakeScript _shake;

    public void SetLetter(char letter, Vector3 position, Color color, bool skipText, bool shake)
    {
        // Activated first so the text and animation components act on a visible object.
        gameObject.SetActive(true);
        _text.text = letter.ToString();
        _rect.anchoredPosition = position;
        _text.color = color;
        if (shake)
        {
            _shake.Shake();
        }
        else
        {
            _shake.Shake(0);
        }
        if (!skipText)
        {

            _squish.Squish();
            _bounce.Bounce(0);
        }
    }

    public void CancelAnim()
    {
        _bounce.CancelAnim();
        _squish.Squish(0,-99,-99);
    }
}
