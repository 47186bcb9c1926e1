/*
 * Starts the shared rhythm track from a coroutine when the microgame begins; the Update loop does
 * nothing.
 */
using System.Collections;
using UnityEngine;

public class MG_Boxing : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(BoxingCor());
    }
    private void Update()
    {
    }

    private IEnumerator BoxingCor()
    {
        RhythmSection.Instance.PlayTrack();
        yield return new WaitForSeconds(1);
    }
}
