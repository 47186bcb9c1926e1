using UnityEngine;

// A ghost of the counting game: floats across the screen to its target, then is gone.
public class MovingGhost : MonoBehaviour
{
    public Vector3 Target;

    [SerializeField] private float _speed;

    private void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, Target, _speed * MicrogameController.deltaTime);
        if (transform.position == Target)
        {
            Destroy(gameObject);
        }
    }
}
