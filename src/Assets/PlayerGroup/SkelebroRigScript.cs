/*
 * Drives a party skeleton's look from movement supplied by the caller. Each AnimateSkeleton call
 * may flip the body toward the horizontal direction, sets the sway scale, and picks walk or idle.
 * A custom animation started by PlayCustomAnimation stays on while idle, but walking replaces it.
 * _currentAnimation is shared by both paths, so a name already playing is not restarted.
 */
using UnityEngine;

// The rig of a skeleton of the party: faces where it walks, walks or idles, sways faster when running, talks.
public class SkelebroRigScript : MonoBehaviour
{
    public Actor Skelebro;
    public Squishy3D Squish;
    public float SwayTimeScale = 1;
    public float SwayScaleOffset;

    [SerializeField] private Transform _body;
    [SerializeField] private SwayScript _sway;
    [SerializeField] private AnimatedScript _animation;
    [SerializeField] private Squishy3D _headSquish;
    /// <summary>
    /// Speeds above this count as walking.
    /// </summary>
    [SerializeField] private float _walkSpeedCutoff = 0.01f;

    /// <summary>
    /// Starts at 1, taken as the facing of a positive x scale.
    /// </summary>
    private int _direction = 1;
    private string _currentAnimation;
    private bool _playingCustomAnimation;

    public void AnimateSkeleton(Vector3 direction, float speed, bool turnToDirection = true, bool forceWalk = false)
    {
        // Small horizontal movement (0.1 or less) leaves the facing unchanged.
        if (turnToDirection && Mathf.Abs(direction.x) > 0.1f)
        {
            TurnToDirection((int)Mathf.Sign(direction.x));
        }

        bool walking = forceWalk || speed > _walkSpeedCutoff;
        // With SwayTimeScale 2 and offset 0.1, walking gives 2.1 and idle gives 0.7.
        _sway.TotalScale = (walking ? 1 : 0.3f) * SwayTimeScale + SwayScaleOffset;
        if (walking || !_playingCustomAnimation)
        {
            _playingCustomAnimation = false;
            PlayAnimation(walking ? "walk" : "idle", true);
        }
    }

    public void TurnToDirection(int direction)
    {
        if (direction != 0 && direction != _direction)
        {
            _direction = direction;
            Vector3 scale = _body.localScale;
            // Abs keeps the scale's size; only its sign follows the direction.
            scale.x = Mathf.Abs(scale.x) * direction;
            _body.localScale = scale;
            Squish.Squish();
        }
    }

    public void PlayCustomAnimation(string animationName, bool loop)
    {
        _playingCustomAnimation = true;
        // Recording the name means a later walk or idle call with the same name will not restart
        // it.
        _currentAnimation = animationName;
        _animation.PlayAnimation(animationName, loop);
    }

    public void Talk()
    {
        _headSquish.Squish();
    }

    private void PlayAnimation(string animationName, bool loop)
    {
        // Skipping a name already playing stops a looping animation from restarting on every call.
        if (_currentAnimation != animationName)
        {
            _currentAnimation = animationName;
            _animation.PlayAnimation(animationName, loop);
        }
    }
}
