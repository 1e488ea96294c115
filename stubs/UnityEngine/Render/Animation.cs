// Stand-in for Unity's legacy Animation, Animator and ParticleSystem (UnityEngine): which clip/state is on, nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    // A clip has no curves here: once played it is on until stopped or another clip plays.
    public class AnimationClip : Object { }

    public class Animation : Behaviour
    {
        readonly List<KeyValuePair<string, AnimationClip>> clips = new List<KeyValuePair<string, AnimationClip>>();
        string playing;          // name of the clip that is on, null when stopped

        public AnimationClip clip { get; set; }   // the default clip, played by Play()

        public void AddClip(AnimationClip clip, string newName)
        {
            if (ReferenceEquals(clip, null)) return;
            clips.RemoveAll(c => c.Key == newName);
            clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
            if (ReferenceEquals(this.clip, null)) this.clip = clip;
        }
        AnimationClip GetClip(string name)
        {
            foreach (var c in clips) if (c.Key == name) return c.Value;
            return null;
        }

        public bool Play()
        {
            if (ReferenceEquals(clip, null)) return false;
            foreach (var c in clips)
                if (ReferenceEquals(c.Value, clip)) return Play(c.Key);
            playing = clip.name;
            return true;
        }
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            AnimationClip found = GetClip(animation);
            if (ReferenceEquals(found, null))
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!\n"
                    + "Please attach an animation clip with the name '" + animation + "' to this animation.");
                return false;
            }
            playing = animation;
            return true;
        }

        public void Stop() => playing = null;

        public bool IsPlaying(string name) => playing == name;
    }

    public class Animator : Behaviour
    {
        // No animation is drawn, so a parameter has nothing to drive.
        public void SetBool(string name, bool value) { }
    }

    // No particles are simulated: playing shows nothing.
    public class ParticleSystem : Component
    {
        public void Play() { }
    }
}
