// Stand-in for the Post Processing Stack's PostProcessVolume: keeps its weight, processes nothing (the package is not available here).
namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Has no profile or blendDistance, unlike the package's PostProcessVolume.
    /// </summary>
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;

        public bool isGlobal;

        public float priority;
    }
}
