// Stand-in for Unity's coroutine scheduler (UnityEngine): yield instructions and how each one resumes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Unity's base for "wait while keepWaiting" (WWW is one).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Child, Operation }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal int yieldFrame;
        internal float resumeAt;
        internal AsyncOperation operation;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine is only logged and gives null here; Unity's StartCoroutine throws a
            // NullReferenceException.
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            running.Add(co);
            Advance(co);   // runs at once up to its first yield
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in running)
            {
                if (ReferenceEquals(co.owner, owner) && match(co)) co.done = true;
            }
            running.RemoveAll(co => co.done);
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.done) return;   // stopped from inside
            if (!more)
            {
                co.done = true;
                running.Remove(co);
                foreach (Coroutine parent in co.waiters.ToArray())
                {
                    if (!parent.done && Object.Alive(parent.owner)) Advance(parent);
                }
                return;
            }
            // Unity resumes coroutines in the order they yielded: each yield goes to the back.
            running.Remove(co);
            running.Add(co);
            co.yieldFrame = Time.frameCount;
            co.wait = Coroutine.Wait.Frame;
            switch (co.routine.Current)
            {
                case WaitForSeconds w:
                    co.wait = Coroutine.Wait.Seconds;
                    co.resumeAt = Time.time + w.seconds;
                    break;
                case WaitForEndOfFrame _:
                    co.wait = Coroutine.Wait.EndOfFrame;
                    break;
                case AsyncOperation op:
                    co.wait = Coroutine.Wait.Operation;
                    co.operation = op;
                    break;
                case Coroutine child:
                    if (!child.done)
                    {
                        co.wait = Coroutine.Wait.Child;
                        child.waiters.Add(co);
                    }
                    break;
                case IEnumerator nested:   // yield return an IEnumerator: run it as a nested coroutine
                    Coroutine inner = Start(co.owner, nested);
                    if (inner != null && !inner.done)
                    {
                        co.wait = Coroutine.Wait.Child;
                        inner.waiters.Add(co);
                    }
                    break;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.yieldFrame >= Time.frameCount) return false;
            switch (co.wait)
            {
                case Coroutine.Wait.Frame: return true;
                case Coroutine.Wait.Seconds: return Time.time >= co.resumeAt;
                case Coroutine.Wait.Operation: return co.operation.isDone;
                default: return false;
            }
        }

        // The frame's coroutine step (after Update), or the end-of-frame step.
        internal static void Run(bool endOfFrame)
        {
            running.RemoveAll(co => co.done || !Object.Alive(co.owner));
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done || !Object.Alive(co.owner)) continue;
                bool go = endOfFrame ? co.wait == Coroutine.Wait.EndOfFrame : Ready(co);
                if (go) Advance(co);
            }
        }
    }
}
