/*
 * A reusable floating particle. On enable it resets its lifetime, picks a random rise speed and
 * sideways drift, and starts at zero scale. FixedUpdate eases the vertical speed toward the target
 * and grows the particle to full size. Once the lifetime runs out it shrinks and disables itself
 * below 0.02 scale, which makes it free for reuse.
 */
using UnityEngine;

public class MG_Recruit_NoteParticle : MonoBehaviour
{
    [SerializeField]
    private float _lifeTime;

    [SerializeField]
    private Vector2 _targetSpeedRange;

    private Vector2 _vel;
    private float _lifeTimer;
    private float _targetSpeed;

    private void OnEnable()
    {
        _lifeTimer = _lifeTime;
        _targetSpeed = Random.Range(_targetSpeedRange.x, _targetSpeedRange.y);
        _vel.x = Random.Range(-2f, 2f);

        transform.localScale = Vector3.zero;
        _vel.y = 0;
    }

    private void FixedUpdate()
    {
        _vel.y = Mathf.Lerp(_vel.y, _targetSpeed, 3f * Time.deltaTime);

        _lifeTimer -= Time.deltaTime;

        transform.localScale = Vector3.Lerp(transform.localScale, _lifeTimer <= 0 ? Vector3.zero : Vector3.one, 4f * Time.deltaTime);
        transform.position += (Vector3)_vel * Time.deltaTime;

        if (_lifeTimer <= 0 && transform.localScale.x < 0.02f)
        {
            gameObject.SetActive(false);
        }
    }
}
