// Stand-in for UnityEngine's AudioBehaviour and AudioListener (Unity is not available here).
namespace UnityEngine
{
    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
