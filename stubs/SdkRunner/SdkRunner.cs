// Stand-in support shared by the SDK stand-ins (no vendor API): a hidden engine object that delivers SDK answers on a later frame and holds the SDKs' state for one app run.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandInSupport
{
    internal sealed class SdkRunner : MonoBehaviour
    {
        static SdkRunner current;

        readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
        readonly Dictionary<Type, object> state = new Dictionary<Type, object>();

        // One runner per app run: Host.Reset destroys it (it is DontDestroyOnLoad, so scene loads do
        // not) with its queue and state, and the next SDK call starts a fresh run whose state is empty.
        internal static SdkRunner Current
        {
            get
            {
                if (current == null)
                {
                    GameObject go = new GameObject("SdkRunner (stand-in)");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    current = go.AddComponent<SdkRunner>();
                }
                return current;
            }
        }

        // The SDK state of type T for this app run.
        internal static T State<T>() where T : class, new()
        {
            SdkRunner runner = Current;
            object value;
            if (!runner.state.TryGetValue(typeof(T), out value))
            {
                value = new T();
                runner.state[typeof(T)] = value;
            }
            return (T)value;
        }

        // Runs the action on the first engine frame after this one (frames, not time: it still
        // arrives while Time.timeScale is 0, as a native SDK answer does).
        internal static void NextFrame(Action action)
        {
            Current.Post(action);
        }

        // Thread-safe, so an unfinished task can post its continuation from another thread.
        internal void Post(Action action)
        {
            lock (queue)
            {
                queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
            }
        }

        void Update()
        {
            int frame = Time.frameCount;
            List<Action> due = new List<Action>();
            lock (queue)
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    if (queue[i].Key < frame)
                    {
                        due.Add(queue[i].Value);
                        queue.RemoveAt(i);
                        i--;
                    }
                }
            }
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // As Unity does with an exception in a callback: log it and go on.
                    Debug.LogError(e.ToString());
                }
            }
        }
    }
}
