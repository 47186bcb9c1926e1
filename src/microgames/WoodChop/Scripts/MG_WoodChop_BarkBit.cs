/*
 * Draws one log segment and launches it when it is chopped. SetLength stretches the bark sprite
 * downward from the pivot and places the bottom cap at the end. It also records the beat and
 * chooses a one-sided cut mark, mirrored for Left beats, or a two-sided mark for Both. Cut swaps
 * the marks for the bottom piece and hands the log to 2D physics.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class MG_WoodChop_BarkBit : MonoBehaviour
{
    [SerializeField] SpriteRenderer _bark;
    [SerializeField] Transform _bottomParent;
    [SerializeField] GameObject _top, _cut, _bottom, _both;
    [SerializeField] SortingGroup _group;

    public RhythmSection.Beat Beat { get; private set; }

    public void SetLength(float length, bool topVisible, RhythmSection.Beat beat)
    {
        _top.gameObject.SetActive(topVisible);
        _bark.size = new Vector2(_bark.size.x, length);
        // The bark is centred half its length down and the bottom sits at its full length, so the
        // log hangs below its pivot. With a null beat the marks stay as the prefab set them and
        // Beat stays null.
        _bark.transform.localPosition = Vector3.down * (_bark.size.y / 2);
        _bottomParent.transform.localPosition = Vector3.down * _bark.size.y;

        if (beat != null)
        {
            _cut.transform.localScale = new Vector3(beat.type == RhythmSection.BeatType.Left ? -1 : 1, 1,1);
            if (beat.type == RhythmSection.BeatType.Both)
            {
                _both.gameObject.SetActive(true);
                _cut.gameObject.SetActive(false);
            }
            Beat = beat;
        }
        
    }

    void Update()
    {
        
    }

    internal void ShowTop()
    {
        _top.gameObject.SetActive(true);
    }

    internal void Cut()
    {
        _bottom.gameObject.SetActive(true);
        _cut.gameObject.SetActive(false);
        _both.gameObject.SetActive(false);
        var rig = GetComponent<Rigidbody2D>();
        // The rigidbody becomes dynamic only here, so the log falls only after being chopped. It
        // launches upward at 6 with a sideways speed of 4 times Extensions.RandomSign(), and it
        // spins at 10 times that sideways speed.
        rig.isKinematic = false;
        rig.velocity = new Vector2(Extensions.RandomSign() * 4, 6);
        rig.angularVelocity = rig.velocity.x * 10;
        _group.enabled = true;
        GetComponent<Squishy3D>().Squish();
        SoundManagerScript.Instance.PlaySound("chop");
    }
}
