/*
 * Moves one virus on a wandering path. While the game is busy, a coroutine picks a new random
 * target direction every half to one second, and each physics step turns the heading toward it and
 * moves. Leaving the box around _center pulls the target toward the world origin. Hit pauses
 * movement briefly, and DestroyMe stops it for good.
 */
using System;
using System.Collections;
using UnityEngine;

public class MG_Virus_Enemy : MonoBehaviour
{
    [SerializeField] float _speed;
    [SerializeField] Vector2 _edges;
    [SerializeField] Vector2 _center;
    [SerializeField] Transform _flip;
    [SerializeField] AnimatedScript _anim;
    [SerializeField] ShakeScript _shake;

    Vector2 _direction;
    Vector2 _randDir;
    bool _dead;
    float _shootMoveDelayTimer;

    private void Start()
    {
        // The integer overload of Random.Range excludes the top, so each axis shifts by -2, -1, 0
        // or 1.
        transform.position += new Vector3(UnityEngine.Random.Range(-2, 2), UnityEngine.Random.Range(-2, 2));
        // The coroutine ends once the game is not busy and is not restarted, so the target
        // direction then stays fixed.
        StartCoroutine(DirCor());
    }

    IEnumerator DirCor()
    {
        while (MicrogameController.Instance.IsGameBusy())
        {
            // This is a random 3D unit vector flattened to 2D, so its length varies. It is
            // normalized where it is used.
            _randDir = (UnityEngine.Random.rotation * Vector3.forward);
            yield return new WaitForMicroGameSeconds(UnityEngine.Random.Range(0.5f, 1f));
        }
    }

    private void FixedUpdate()
    {
        if (!MicrogameController.Instance.IsGameBusy())
            return;

        _shootMoveDelayTimer -= MicrogameController.deltaTime;

        if (!_dead && _shootMoveDelayTimer <= 0f)
        {
            // _direction starts at zero, so the first step does not move. The turn on the next
            // line gives it a heading.
            transform.position += (Vector3)_direction.normalized * _speed * MicrogameController.deltaTime;
            _direction = Vector3.Lerp(_direction.normalized, _randDir.normalized, 7f * Time.deltaTime).normalized;
            if (Mathf.Abs(transform.position.x - _center.x) > _edges.x || Mathf.Abs(transform.position.y - _center.y) > _edges.y)
            {
                // The pull is toward the world origin, not _center, and it only bends the target,
                // so the virus turns back gradually.
                _randDir = Vector2.Lerp(_randDir, (Vector2.zero - (Vector2)transform.position).normalized, 20f * MicrogameController.deltaTime);
            }

            if (_direction.x != 0f)
            {
                _flip.localScale = new Vector2(-Mathf.Sign(_direction.x), 1f);
            }
        }
    }

    public void Hit()
    {
        // Movement waits until this timer drops to zero again.
        _shootMoveDelayTimer = 0.2f;
        _shake.Shake(-1f, -1f);
    }

    public void DestroyMe()
    {
        if (!_dead)
        {
            _dead = true;
            _shake.Shake(0f, 10f);
            _anim.PlayAnimation("explode");
        }
    }
}
