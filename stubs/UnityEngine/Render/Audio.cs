// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): which clip plays and for how long; no sound, no printing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        AudioClip current;
        float playStart;   // Time.unscaledTime when Play started: sound is not slowed by timeScale

        // Unity: giving a playing source another clip stops it.
        public AudioClip clip
        {
            get => current;
            set
            {
                if (!ReferenceEquals(current, value)) playing = false;
                current = value;
            }
        }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        // Host side (not Unity's): what this source played last, and how many plays it made.
        public string lastPlayedClipName { get; private set; }
        public int playCount { get; private set; }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (ReferenceEquals(clip, null)) return;
            playing = true;
            playStart = Time.unscaledTime;
            Record(clip);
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
                return;
            }
            Record(clip);
        }

        public void Stop() => playing = false;

        // The main clip (not one-shots) plays for its length at this pitch, or until stopped when looping.
        public bool isPlaying
        {
            get
            {
                if (!playing || ReferenceEquals(clip, null)) return false;
                if (loop) return true;
                float speed = System.Math.Abs(pitch);
                if (speed > 0f && (Time.unscaledTime - playStart) * speed >= clip.length) playing = false;
                return playing;
            }
        }

        void Record(AudioClip c)
        {
            lastPlayedClipName = c.name;
            playCount++;
        }
    }
}
