/*
 * Moves one fish in a wandering swim. While the game is busy, DirCor picks a new random target
 * direction every 0.5 to 1 microgame seconds. FixedUpdate steers the current heading toward that
 * target, bends the target back toward _center when the fish strays beyond _edges, and flips the
 * sprite to face the heading. Eat marks the fish dead, which stops the swimming, and hands its
 * body to physics with a random impulse and spin.
 */
using System.Collections;
using UnityEngine;
using static MicrogameController;

public class MG_Shark_Fish : MonoBehaviour
{
    [SerializeField]
    private float _speed;
    [SerializeField]
    private Vector2 _edges;
    [SerializeField]
    private Vector2 _center;
    [SerializeField]
    private Transform _flip;
    [SerializeField]
    private AnimatedScript _anim;
    [SerializeField]
    private Rigidbody2D _rb;

    /// <summary>
    /// _direction starts at zero, so the first step does not move the fish, and after that the
    /// heading forms from _randDir.
    /// </summary>
    Vector2 _direction;
    Vector2 _randDir;

    public bool Dead { get; private set; }

    internal void Eat()
    {
        Dead = true;
        _anim.PlayAnimation("dead", true);
        // Making the body non-kinematic lets the impulse and torque below take effect.
        _rb.isKinematic = false;
        _rb.AddForce(new Vector2(Random.Range(-5, 5), Random.Range(2,3)), ForceMode2D.Impulse);
        _rb.AddTorque(_rb.velocity.x * 4);
        GetComponentInChildren<Squishy3D>().Squish();
    }

    private void Start()
    {
        // Integer Random.Range gives -2 to 1 on each axis, so the start offset is one of 16
        // whole-unit positions.
        transform.position += new Vector3(Random.Range(-2,2), Random.Range(-2, 2));

        StartCoroutine(DirCor());
    }

    private IEnumerator DirCor()
    {
        while (Instance.IsGameBusy())
        {
            // A random rotation applied to forward gives a random unit vector. Stored as a Vector2
            // it keeps only x and y, so its length varies, and it is normalized wherever it is
            // used.
            _randDir = Random.rotation * Vector3.forward;
            yield return new WaitForMicroGameSeconds(Random.Range(0.5f, 1f));
        }
    }

    private void FixedUpdate()
    {
        if (Instance.IsGameBusy() && !Dead)
        {
            transform.position += (Vector3)_direction.normalized * _speed * deltaTime;

            _direction = Vector3.Lerp(_direction.normalized, _randDir.normalized, 7 * Time.deltaTime).normalized;

            // Outside the box that extends _edges on each side of _center, the target direction is
            // bent toward the center on every step.
            if (Mathf.Abs(transform.position.x - _center.x) > _edges.x ||
               Mathf.Abs(transform.position.y - _center.y) > _edges.y)
            {
                _randDir = Vector2.Lerp(_randDir, (_center - (Vector2)transform.position).normalized, 20 * deltaTime);
            }

            // Skips the flip when x is 0, so purely vertical motion keeps the last facing.
            if (_direction.x != 0)
            {
                _flip.localScale = new Vector2(-Mathf.Sign(_direction.x), 1);
            }
        }
    }
}
