// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): clips by name; no sound, no printing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }

        /// <summary>
        /// Only the name is kept; Unity also stores length, channels and frequency, and throws when
        /// any of them is not positive.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
            }
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (ReferenceEquals(clip, null))
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
            }
        }

        public void Stop() { }
    }
}
