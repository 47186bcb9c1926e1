/*
 * Makes a boss skeleton piece draggable through physics. When a drag starts, it stores the grab
 * point in local space. While the piece is dragged, each FixedUpdate applies a smoothed force at
 * that point toward the cursor, so the piece swings about where it was grabbed. Hitting anything
 * other than another piece costs health through MG_SkeletonBoss. Entering a trigger whose object
 * has the same name reveals that object's sprite and deactivates this piece.
 */
using UnityEngine;

using static MicrogameController;
public class MG_SkeletonBoss_Piece : MonoBehaviour
{
    [SerializeField]
    private float _force;

    [SerializeField]
    private CursorObject _cursorObj;
    [SerializeField]
    private Rigidbody2D _rb;
    [SerializeField]
    private ShakeScript _shake;

    Vector3 _prevCursorPos;

    Vector3 _vel;

    Vector3 _pivotPos;

    private void Start()
    {
        _prevCursorPos = Instance.Cursor.transform.position;
    }

    private void FixedUpdate()
    {
        if (Instance.IsGameBusy())
        {
            if (_cursorObj.Dragging)
            {
                // The target force is the cursor's offset from the grab point times _force; for
                // example, an offset of 2 units with _force at 3 gives 6. _vel eases toward that
                // target, so sudden cursor jumps ramp up gradually.
                _vel = Vector3.Lerp(_vel, (Instance.Cursor.transform.position - transform.TransformPoint(_pivotPos)) * _force, 5 * Time.deltaTime);
                _rb.AddForceAtPosition(_vel, transform.TransformPoint(_pivotPos));
            }
            else
            {
                // Resetting _vel means the next drag starts from zero force.
                _vel = Vector3.zero;
            }
        }
    }

    public void OnDragStart()
    {
        // The grab point is stored in local space so that TransformPoint in FixedUpdate keeps it
        // fixed on the piece as it rotates.
        _pivotPos = transform.InverseTransformPoint(Instance.Cursor.transform.position);
        MG_SkeletonBoss.Instance.SetDragWidget(transform, _pivotPos);
        SoundManagerScript.Instance.PlaySound("pickup");
    }

    public void OnDragEnd()
    {
        SoundManagerScript.Instance.PlaySound("release");
        MG_SkeletonBoss.Instance.HideWidget();
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Piece-on-piece contacts are ignored. Any other collision shakes the piece, plays a hit
        // sound and costs health.
        if (!collision.gameObject.GetComponent<MG_SkeletonBoss_Piece>())
        {
            _shake.Shake(-1, 4);
            SoundManagerScript.Instance.PlaySound("hit");
            MG_SkeletonBoss.Instance.OnCollision();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Slots are matched by object name, so each slot must have the same name as its piece.
        if (collision.gameObject.name == gameObject.name)
        {
            collision.gameObject.GetComponent<SpriteRenderer>().enabled = true;
            collision.gameObject.GetComponent<Squishy3D>().Squish();
            gameObject.SetActive(false);
            SoundManagerScript.Instance.PlaySound("place");
        }
    }
}
