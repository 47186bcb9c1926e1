// Stand-in for UnityEngine's Graphics and Gizmos: drawing calls that draw nothing (Unity is not available here).
namespace UnityEngine
{
    public class Graphics
    {
        /// <summary>
        /// Leaves dest unchanged, unlike Unity.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
