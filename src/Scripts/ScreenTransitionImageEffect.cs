using UnityEngine;

// The screen transition over the main camera: the mask texture, cut at the transition's value, covers the screen.
public class ScreenTransitionImageEffect : MonoBehaviour
{
    public Texture2D maskTexture;
    public float maskValue;
}
