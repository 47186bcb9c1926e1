/*
 * Writes the score to every display text as "score/max", or "score/" in remix mode, squishing and
 * shaking on each update. ChangeTitle sets a shaking title and recolours it unless the default
 * colour is passed.
 */
using TMPro;
using UnityEngine;

public class ScoreDisplayScript : MonoBehaviour
{
    [SerializeField] private TextMeshPro _title;
    [SerializeField] private TextMeshPro[] _scoreDisplay;
    [SerializeField] private Squishy3D _squish;
    [SerializeField] private ShakeScript _shake, _titleShake;

    [SerializeField] private bool _remix;

    public void SetScore(int score, int max)
    {
        _scoreDisplay.ForEach(x => { x.text = score.ToString() + "/" + (_remix ? "" : max.ToString()); });
        _squish.Squish();
        _shake.Shake();
    }

    public void ChangeTitle(string text, Color color = default(Color))
    {
        _title.text = text;
        _titleShake.Shake();
        if (color != default)
            _title.color = color;
    }
}
