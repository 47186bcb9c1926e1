/*
 * On drop, asks only the first coffin found under the mummy's position on the microgame layer to
 * match its Index. A match hides the mummy, a miss shakes it, and a drop over no coffin does
 * nothing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MG_Coffin_Mummy : MonoBehaviour
{
    public int Index;
    [SerializeField] private LayerMask _microgameLayer;
    [SerializeField] private ShakeScript _shake;

    public void OnDrop()
    {
        MG_Coffin_Coffin[] cols = Physics2D.OverlapPointAll(transform.position, _microgameLayer).Select(x => x.GetComponent<MG_Coffin_Coffin>()).Where(x => x != null).ToArray();
        if(cols != null && cols.Length > 0)
        {
            var match = cols.First().TryMatchMummy(Index);
            gameObject.SetActive(!match);
            if(!match)
            {
                _shake.Shake(-1f, -1f);
            }
        }
    }
}
