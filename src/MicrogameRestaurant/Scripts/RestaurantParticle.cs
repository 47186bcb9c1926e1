/*
 * Drifts a sprite upward from a random initial speed, damping its velocity and fading its alpha
 * toward zero. When it is nearly transparent it either deactivates itself so it can be enabled
 * again, or destroys itself, together with its parent when no sibling remains.
 */
using UnityEngine;

public class RestaurantParticle : MonoBehaviour
{
    [SerializeField] private Vector2 _initVelrange;
    [SerializeField] private float _dampen, _fadeOutSpeed;
    [SerializeField] private bool _disable;
    SpriteRenderer _rend;
    Vector3 _vel;
    Color _targCol;
    Vector3 _startPos;
    private void Awake()
    {
        // The spawn position is captured once, so a reused particle restarts where it first
        // appeared.
        _startPos = transform.position;
        _rend = GetComponent<SpriteRenderer>();
        _targCol = _rend.color;
        _targCol.a = 0;
    }

    private void OnEnable()
    {
        _vel = Vector3.up * Random.Range(_initVelrange.x, _initVelrange.y);
        
        if (_disable)
        {
            transform.position = _startPos;
            // Resets to opaque white only in reuse mode, because a destroyed particle never starts
            // again.
            _rend.color = Color.white;
        }
    }

    void FixedUpdate()
    {
        transform.position += _vel * Time.deltaTime;
        _vel = Vector3.Lerp(_vel, Vector3.zero, _dampen * Time.deltaTime);
        _rend.color = Color.Lerp(_rend.color, _targCol, _fadeOutSpeed * Time.deltaTime);

        if (_rend.color.a < 0.01f)
        {
            if (_disable)
            {
                gameObject.SetActive(false);
                return;
            }

            // A parent left with only this child is removed as well.
            if (transform.parent.childCount <= 1)
                Destroy(transform.parent.gameObject);

            Destroy(gameObject);
        }
            
    }
}
