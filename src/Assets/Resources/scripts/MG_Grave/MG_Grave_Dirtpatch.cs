/*
 * A dirt patch that shakes when nudged or dug and, once dug, fades its sprite to transparent a
 * little more on each fixed step.
 */
using UnityEngine;

public class MG_Grave_Dirtpatch : MonoBehaviour
{
    public SpriteRenderer Rend;
    [SerializeField] private ShakeScript _shake;

    bool _dug;

    public void Dig()
    {
        // Only the first Dig call has any effect; later calls do nothing.
        if (!_dug)
        {
            _dug = true;
            _shake.Shake(0.3f, 8f);
        }
    }

    public void Nudge()
    {
        _shake.Shake(-1f, -1f);
    }

    void FixedUpdate()
    {
        if (_dug)
        {
            Rend.color = Color.Lerp(Rend.color, new Color(1, 1, 1, 0), 6 * Time.deltaTime);
        }
        
    }

}
