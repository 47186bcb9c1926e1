/*
 * Gives card positions for one stack. The hover point is a fixed offset, and each placed card is
 * offset by (0.1, 0.2) per list index; the third card (index 2) sits at (0.2, 0.4). A card not in
 * the list gets index -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MG_NosferatuBoss_Stack : MonoBehaviour
{
    public List<MG_NosferatuBoss_Card> Cards;

    internal Vector3 GetHoverPosition()
    {
        return transform.position + new Vector3(0.5f, 1.5f);
    }

    internal Vector3 GetStackedPosition(MG_NosferatuBoss_Card card)
    {
        return transform.position + new Vector3(0.1f, 0.2f) * Array.IndexOf(Cards.ToArray(), card);
    }
}
