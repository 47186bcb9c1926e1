// Stand-in for UnityEngine's AudioClip: a blank clip that only knows its length (Unity is not available here).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int _samples;
        private int _channels;
        private int _frequency;

        private AudioClip()
        {
        }

        public float length
        {
            get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
        }

        public int samples
        {
            get { return _samples; }
        }

        public int channels
        {
            get { return _channels; }
        }

        public int frequency
        {
            get { return _frequency; }
        }

        /// <summary>
        /// The stream flag is ignored and no sample data is kept; in Unity a streamed clip gets its
        /// data from a reader callback as it plays.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip._samples = lengthSamples;
            clip._channels = channels;
            clip._frequency = frequency;
            return clip;
        }
    }
}
