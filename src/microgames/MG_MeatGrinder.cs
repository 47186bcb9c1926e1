/*
 * Shows one leg sprite picked at random on start, and reports a win when CompleteRotation is
 * called.
 */
using System.Collections.Generic;
using UnityEngine;

public class MG_MeatGrinder : MonoBehaviour
{
    [SerializeField]
    private List<SpriteRenderer> _legs = new List<SpriteRenderer>();

    private void Start()
    {
        // Integer Random.Range excludes its upper bound, so the index stays within the list.
        _legs[UnityEngine.Random.Range(0, _legs.Count)].enabled = true;
    }

    private void Update()
    {
    }

    public void CompleteRotation()
    {
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
    }
}
