/*
 * Camera image effect that redraws each rendered frame through the wiggle material.
 */
using UnityEngine;

public class WiggleEffectScript : MonoBehaviour
{
    [SerializeField] private Material _wiggleMat;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, _wiggleMat);
    }
}
