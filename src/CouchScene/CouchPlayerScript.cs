/*
 * Drives a couch player figure's reactions. Scoring plays a bounce and an animation. Death plays a
 * scream, squishes and shakes the figure, shows an effect and greys every child sprite, and Revive
 * undoes this. The Dead flag turns a repeated Death or Revive into a no-op and blocks scoring
 * while dead. FixedUpdate eases the sway amplitudes down while the figure is dead or talking.
 */
using UnityEngine;

public class CouchPlayerScript : MonoBehaviour
{
    [SerializeField]
    private AnimatedScript _head;

    [SerializeField]
    private BouncerScript _bounce;

    [SerializeField]
    private Squishy3D _squish;

    [SerializeField]
    private SwayScript _headSway;

    [SerializeField]
    private ShakeScript _shake;

    [SerializeField]
    private GameObject _deadEffect;

    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private AudioSource _deathScream;

    [SerializeField]
    private SwayScript _talkSway;

    [SerializeField]
    private GameObject _disableOnLoseHealth;

    [SerializeField]
    private GameObject _enableOnLoseHealth;

    public bool Dead { get; private set; }
    private bool _once;
    private bool _talk;
        
    public void ScorePoint()
    {
        if (Dead) return;
        _bounce.Bounce(0);
        _head.PlayAnimation("score", true);
    }

    public void Death()
    {
        if (Dead) return;
        // The sound manager looks up the sound by the AudioSource's object name.
        _snd.PlaySound(_deathScream.name);
        Dead = true;
        _squish.Squish(0.5f, 12f, 3f);
        _head.PlayAnimation("dead", true);
        _shake.Shake();
        _deadEffect.gameObject.SetActive(true);

        // Greys every SpriteRenderer under this object, including the dead effect enabled just
        // above; Revive resets them all to white.
        transform.GetComponentsInChildren<SpriteRenderer>().ForEach(x => x.color = Color.grey);
    }

    private void FixedUpdate()
    {
        if (Dead || _talk)
        {
            // The factor is 5 × deltaTime, so with a 0.02 s step the scale closes 10% of the gap
            // to 0.2 each step.
            _headSway.TotalScale = Mathf.Lerp(_headSway.TotalScale, 0.2f, 5f * Time.deltaTime);
        }

        if(_talk)
        {
            _talkSway.TotalScale = Mathf.Lerp(_talkSway.TotalScale, 0f, 10f * Time.deltaTime);
        }
    }

    public void DoLandSoundOnce()
    {
        _snd.PlaySound("land");
    }

    internal void Revive()
    {
        if (!Dead) return;

        Dead = false;
        _squish.Squish(0.3f, 12f, 7f);
        _head.PlayAnimation("idle", true);
        _deadEffect.gameObject.SetActive(false);
        transform.GetComponentsInChildren<SpriteRenderer>().ForEach(x => x.color = Color.white);
    }

    public void EnableTalk()
    {
        _talk = true;
    }
}
