/*
 * Picks a named animation from the inspector list and shows its frames on a SpriteRenderer.
 * PlayAnimation resets the clock and shows the first frame at once, then Update advances the clock
 * and recomputes the frame every frame. Nothing plays until PlayAnimation finds a matching name.
 */
using System;
using System.Linq;
using UnityEngine;

// Sprite-frame animations by name on a SpriteRenderer; a looping one repeats, any other stops on its last frame.
public class AnimatedScript : MonoBehaviour
{
    [Serializable]
    public class SpriteAnimation
    {
        public string name;
        public Sprite[] frames;
        public float framesPerSecond = 12f;
    }

    [SerializeField] private SpriteRenderer _rend;
    [SerializeField] private SpriteAnimation[] _animations;

    private SpriteAnimation _current;
    private bool _loop;
    private float _time;

    private void Awake()
    {
        if (!_rend)
        {
            _rend = GetComponent<SpriteRenderer>();
        }
    }

    public void PlayAnimation(string name, bool loop = false)
    {
        SpriteAnimation animation = _animations?.FirstOrDefault(x => x.name == name);
        if (animation == null)
        {
            Debug.LogWarning("AnimatedScript on " + gameObject.name + ": no animation named '" + name + "'");
            return;
        }
        _current = animation;
        _loop = loop;
        _time = 0;
        ShowFrame();
    }

    private void Update()
    {
        if (_current == null)
        {
            return;
        }
        _time += Time.deltaTime;
        ShowFrame();
    }

    private void ShowFrame()
    {
        if (_current.frames == null || _current.frames.Length == 0 || !_rend)
        {
            return;
        }
        int frame = Mathf.FloorToInt(_time * _current.framesPerSecond);
        // Example at 12 fps with 4 frames: after 0.5 s the raw frame is 6, so a looping animation
        // shows index 2 (6 % 4) and any other holds at index 3.
        frame = _loop ? frame % _current.frames.Length : Mathf.Min(frame, _current.frames.Length - 1);
        _rend.sprite = _current.frames[frame];
    }
}
