// Stand-in for Unity's legacy Animation, Animator and ParticleSystem (UnityEngine): which clip/state is on, nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    public class AnimationClip : Object
    {
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        // Unity derives the length from the curves; here the host sets it. 0 = plays until stopped.
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        readonly List<KeyValuePair<string, AnimationClip>> clips = new List<KeyValuePair<string, AnimationClip>>();
        string playing;          // name of the clip that is on, null when stopped
        AnimationClip playingClip;
        float playStart;         // Time.time when it started

        public AnimationClip clip { get; set; }   // the default clip, played by Play()
        public WrapMode wrapMode { get; set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (ReferenceEquals(clip, null)) return;
            RemoveClip(newName);
            clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
            if (ReferenceEquals(this.clip, null)) this.clip = clip;
        }
        public void RemoveClip(string clipName) => clips.RemoveAll(c => c.Key == clipName);
        public AnimationClip GetClip(string name)
        {
            foreach (var c in clips) if (c.Key == name) return c.Value;
            return null;
        }

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode)
        {
            if (ReferenceEquals(clip, null)) return false;
            foreach (var c in clips)
                if (ReferenceEquals(c.Value, clip)) return Play(c.Key, mode);
            return Start(clip.name, clip);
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
            return Start(animation, found);
        }

        bool Start(string stateName, AnimationClip c)
        {
            playing = stateName;
            playingClip = c;
            playStart = Time.time;
            return true;
        }

        public void Stop() => playing = null;
        public void Stop(string name) { if (playing == name) playing = null; }

        public bool isPlaying => Running();
        public bool IsPlaying(string name) => playing == name && Running();

        // A clip with a length ends after it (scaled time) unless it loops.
        bool Running()
        {
            if (playing == null) return false;
            WrapMode wrap = playingClip.wrapMode != WrapMode.Default ? playingClip.wrapMode : wrapMode;
            bool loops = wrap == WrapMode.Loop || wrap == WrapMode.PingPong || wrap == WrapMode.ClampForever;
            if (loops || playingClip.length <= 0f) return true;
            if (Time.time - playStart < playingClip.length) return true;
            playing = null;
            return false;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool b) && b;
    }

    public class ParticleSystem : Component
    {
        bool playing;

        // Systems loop by default, as a new Unity ParticleSystem does: on until stopped.
        public bool isPlaying => playing;

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (ParticleSystem p in Affected(withChildren)) p.playing = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Affected(withChildren)) p.playing = false; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }   // no particles are simulated, so none to clear

        IEnumerable<ParticleSystem> Affected(bool withChildren)
            => withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
