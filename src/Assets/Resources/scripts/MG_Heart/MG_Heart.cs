/*
 * Animates a beating heart whose speed and size follow two dial panels. The frequency panel sets a
 * frame rate, and frames advance through _sprites. Crossing the beat frames plays sounds and
 * triggers squishes. The amplitude panel sets the heart's scale, the squish size and the sound
 * argument.
 */
using System;
using UnityEngine;

public class MG_Heart : MonoBehaviour
{

    [SerializeField] private SpriteRenderer _heart;
    [SerializeField] private Sprite[] _sprites;
    [SerializeField] Vector2 _fpsRange;
    [SerializeField] Vector2 _squishSizeRange;
    [SerializeField] Vector2 _sizeRange;
    [SerializeField] private MG_Heart_DialPanel _frequencyPanel, _amplitudePanel;
    [SerializeField] Squishy3D[] _squishes;
    [SerializeField] private int _beatSpriteIndex;
    [SerializeField] private int _secondBeatSpriteIndex;

    float _timer;

    void Start()
    {
        _heart.transform.localScale = Vector3.one * Mathf.Lerp(_sizeRange.x, _sizeRange.y, _amplitudePanel.Value);
    }

    void FixedUpdate()
    {
        // The frame rate is truncated to an integer, so it changes in whole steps as the dial
        // moves.
        var fps = (int)Mathf.Lerp(_fpsRange.x, _fpsRange.y, _frequencyPanel.Value);
        _timer += fps * Time.deltaTime;
        

        // The previous frame is recovered by finding the current sprite in the array. A sprite not
        // in the array gives -1, which lets the beat condition fire.
        var _lastNum = Array.IndexOf(_sprites, _heart.sprite);
        var _num = (int)_timer % _sprites.Length;
        _heart.sprite = _sprites[_num];


        // The beat fires when the frame index reaches or passes the beat frame in this step, so it
        // still fires if a frame is skipped. A wrap back to frame 0 does not count as a crossing.
        if (_lastNum < _beatSpriteIndex && _num >= _beatSpriteIndex)
        {
            // The third argument works out to amplitude + 0.5, which ranges from 0.5 to 1.5. The
            // last argument ranges from -0.05 to 0.05 as frequency goes from 0 to 1.
            SoundManagerScript.Instance.PlaySound("beep", false, 1 + (0.5f - (1- _amplitudePanel.Value)), 0f, ( (_frequencyPanel.Value * 0.1f) - 0.05f) );
            SoundManagerScript.Instance.PlaySound("beat1", false, 1 + (0.5f - (1- _amplitudePanel.Value)));
            _squishes.ForEach(x => x.Squish(Mathf.Lerp(_squishSizeRange.x,_squishSizeRange.y,_amplitudePanel.Value)));
        }

        if (_lastNum < _secondBeatSpriteIndex && _num >= _secondBeatSpriteIndex)
        {
            SoundManagerScript.Instance.PlaySound("beat2", false, 1 + (0.5f - (1- _amplitudePanel.Value)));
        }

        _heart.transform.localScale = Vector3.one * Mathf.Lerp(_sizeRange.x, _sizeRange.y, _amplitudePanel.Value);
    }
}
