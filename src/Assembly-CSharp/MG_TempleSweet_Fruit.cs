/*
 * A thrown fruit counts as in the bowl once it touches anything that is not a fruit, or a fruit
 * already in the bowl, so stacked fruit also count. Any trigger it enters while the game is busy
 * loses the game.
 */
using UnityEngine;

public class MG_TempleSweet_Fruit : MonoBehaviour
{
    Rigidbody2D _rb;
    public bool HitBowl { get; private set; }
    bool _squished;

    [SerializeField] Squishy3D _squish;
    [SerializeField] SquishParameters _hitSquishParam;
    [SerializeField] float _xDistanceToIncreaseGrav;

    public Squishy3D BowlSquish;

    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        // Settled fruit near the bowl fall five times as hard. With the bowl at x 0 and a distance
        // of 1.5, a fruit at x 1.2 gets 5 and one at x 2 gets 1.
        _rb.gravityScale = (HitBowl && Mathf.Abs(transform.position.x - BowlSquish.transform.position.x) < _xDistanceToIncreaseGrav ? 5 : 1);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        MG_TempleSweet_Fruit _otherFruit = collision.collider.GetComponent<MG_TempleSweet_Fruit>();
        if (_otherFruit == null || _otherFruit.HitBowl)
        {
            HitBowl = true;
            // The squish and catch sound play once per fruit, even if it keeps bumping the bowl.
            if (!_squished)
            {
                _squished = true;
                _squish.Squish(_hitSquishParam);
                BowlSquish.Squish();
                SoundManagerScript.Instance.PlaySound("catch", false, 1f, 0f, Random.Range(-0.04f, 0.04f), 0f);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (MicrogameController.Instance.IsGameBusy())
        {
            SoundManagerScript.Instance.PlaySound("miss");
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        }
    }
}
