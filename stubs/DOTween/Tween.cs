// Stand-in for DOTween (DG.Tweening): tweens that run on the engine's frames, with the eases, settings and callbacks the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        InOutSine,
        OutQuad
    }

    public enum RotateMode
    {
        // The full amount, whole turns included.
        FastBeyond360
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;   // DOTween's default ease
        internal TweenCallback onComplete;
        internal int createdFrame;
        internal bool started;

        // Reads the start value from the target; called on the tween's first update.
        internal abstract void Startup();

        // Sets the target at the eased progress k (0 at the start, 1 at the end).
        internal abstract void Apply(float k);
    }

    public abstract class Tweener : Tween
    {
    }

    internal static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.OutQuad: return t * (2f - t);
                default: throw new ArgumentOutOfRangeException(nameof(ease));
            }
        }
    }

    // The hidden object that advances every live tween once a frame by Time.deltaTime (so tweens
    // stop while Time.timeScale is 0). Host.Reset destroys it with its tweens; the next tween makes
    // a new one.
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner current;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (current == null)
            {
                GameObject go = new GameObject("DOTween (stand-in)");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                current = go.AddComponent<TweenRunner>();
            }
            tween.createdFrame = Time.frameCount;
            current.tweens.Add(tween);
        }

        void Update()
        {
            int frame = Time.frameCount;
            foreach (Tween tween in tweens.ToArray())
            {
                // A tween starts playing on the frame after it was made.
                if (tween.createdFrame >= frame)
                {
                    continue;
                }
                // A tween whose target was destroyed is killed without completing.
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (!tween.started)
                {
                    tween.Startup();
                    tween.started = true;
                }
                tween.elapsed += Time.deltaTime;
                if (tween.elapsed >= tween.duration)
                {
                    tween.Apply(1f);
                    tweens.Remove(tween);
                    // OnComplete fires once, after the final value is set.
                    if (tween.onComplete != null)
                    {
                        try
                        {
                            tween.onComplete();
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.ToString());
                        }
                    }
                }
                else
                {
                    tween.Apply(EaseCurve.Evaluate(tween.ease, tween.elapsed / tween.duration));
                }
            }
        }
    }

    internal sealed class MoveTweener : Tweener
    {
        readonly Transform transform;
        readonly Vector3 end;
        Vector3 start;

        internal MoveTweener(Transform transform, Vector3 end, float duration)
        {
            this.transform = transform;
            this.end = end;
            target = transform;
            this.duration = duration;
        }

        internal override void Startup()
        {
            start = transform.position;
        }

        internal override void Apply(float k)
        {
            transform.position = Vector3.LerpUnclamped(start, end, k);
        }
    }

    // Blendable: each frame adds only the change since the last frame, so other rotations made
    // meanwhile add up instead of being overwritten.
    internal sealed class LocalRotateByTweener : Tweener
    {
        readonly Transform transform;
        readonly Vector3 by;
        Vector3 applied;

        internal LocalRotateByTweener(Transform transform, Vector3 by, float duration)
        {
            this.transform = transform;
            this.by = by;
            target = transform;
            this.duration = duration;
        }

        internal override void Startup()
        {
            applied = Vector3.zero;
        }

        internal override void Apply(float k)
        {
            Vector3 now = by * k;
            Vector3 delta = now - applied;
            applied = now;
            transform.localRotation = transform.localRotation * Quaternion.Euler(delta);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Tweener tween = new MoveTweener(target, endValue, duration);
            TweenRunner.Add(tween);
            return tween;
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode)
        {
            Tweener tween = new LocalRotateByTweener(target, byValue, duration);
            TweenRunner.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
