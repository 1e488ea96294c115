// Stand-in for Unity's Invoke/InvokeRepeating scheduler (UnityEngine): method calls by name on scaled time.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Invokes
    {
        sealed class Entry
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal float due;
            internal float rate;   // < 0: once
            internal bool cancelled;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Clear() => entries.Clear();

        internal static void Add(MonoBehaviour owner, string name, float delay, float rate)
        {
            MethodInfo m = Engine.FindMethod(owner.GetType(), name, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            entries.Add(new Entry { owner = owner, name = name, method = m, due = Time.time + Mathf.Max(0f, delay), rate = rate });
        }

        internal static bool Pending(MonoBehaviour owner, string name)
        {
            return entries.Exists(e => !e.cancelled && ReferenceEquals(e.owner, owner) && e.name == name);
        }

        // Due calls in time order; a repeating call catches up when a frame is longer than its rate.
        internal static void Run()
        {
            entries.RemoveAll(e => e.cancelled || !Object.Alive(e.owner));
            List<Entry> due = entries.FindAll(e => e.due <= Time.time);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (Entry e in due)
            {
                while (!e.cancelled && Object.Alive(e.owner) && e.due <= Time.time)
                {
                    if (e.rate < 0f)
                    {
                        e.cancelled = true;
                    }
                    else
                    {
                        e.due += e.rate;
                    }
                    Engine.Invoke(e.owner, e.method, null);
                }
            }
            entries.RemoveAll(e => e.cancelled || !Object.Alive(e.owner));
        }
    }
}
