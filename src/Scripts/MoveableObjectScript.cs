using Rewired;
using UnityEngine;

// While enabled, the player moves this object with the Move axes: through its Rigidbody2D when it has one, else by its transform.
public class MoveableObjectScript : MonoBehaviour
{
    [SerializeField] private float _speed = 5f;

    private Player _player;
    private Rigidbody2D _rb;

    private void Awake()
    {
        _player = ReInput.players.GetPlayer(0);
        _rb = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        Vector2 velocity = new Vector2(_player.GetAxisRaw("Move Horizontal"), _player.GetAxisRaw("Move Vertical"));
        if (velocity.sqrMagnitude > 1)
        {
            velocity.Normalize();
        }
        velocity *= _speed;
        if (_rb)
        {
            _rb.velocity = velocity;
        }
        else
        {
            transform.position += (Vector3)velocity * Time.deltaTime;
        }
    }

    private void OnDisable()
    {
        if (_rb)
        {
            _rb.velocity = Vector2.zero;
        }
    }
}
