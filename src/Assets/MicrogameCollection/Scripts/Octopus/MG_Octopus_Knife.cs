/*
 * Remembers the tentacle whose "pivot" collider it overlaps, and cuts it on any frame where both
 * the tentacle and the knife allow it.
 */
using UnityEngine;

public class MG_Octopus_Knife : MonoBehaviour
{
    private MG_Octopus_Tentacle _currTentacle;
    public bool AllowSlash { get; set; }

    private void Update()
    {
        if (!_currTentacle) return;

        if (_currTentacle.AllowHit && AllowSlash) { _currTentacle.CutTentacle(); }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.name.Contains("pivot")) _currTentacle = collision.GetComponentInParent<MG_Octopus_Tentacle>();
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        // Any exit clears the target, even from a collider that was never stored.
        _currTentacle = null;
    }
}
