// Stand-in for Unity's player loop (UnityEngine): object registry, lifecycle messages, destroy queue and the frame order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();     // creation order
        internal static readonly List<Component> components = new List<Component>();    // creation order
        internal static int building;   // > 0 while a scene builder runs: Awake/OnEnable wait
        static long nextSerial;
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(float due, Object obj)> delayedDestroys = new List<(float, Object)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Register(Component c)
        {
            c.serial = ++nextSerial;
            components.Add(c);
        }

        internal static void Replace(Component old, Component now)
        {
            now.serial = old.serial;
            components[components.IndexOf(old)] = now;
            now.awoken = old.awoken;
            old.isDead = true;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.isDead && !go.isPrefab) yield return go;
            }
        }

        internal static IEnumerable<Object> Findable(Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (GameObject go in LiveObjects())
                {
                    if (go.activeInHierarchy) yield return go;
                }
                if (type == typeof(GameObject)) yield break;
            }
            foreach (Component c in components.ToArray())
            {
                if (type.IsInstanceOfType(c) && Live(c) && c.gameObject.activeInHierarchy) yield return c;
            }
        }

        static bool Live(Component c) => !c.isDead && !c.gameObject.isDead && !c.gameObject.isPrefab;

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            void Walk(Transform t)
            {
                list.Add(t.gameObject);
                foreach (Transform c in t.children.ToArray()) Walk(c);
            }
            Walk(root.transform);
            return list;
        }

        // ---- lifecycle ----

        internal static void Refresh(GameObject root)
        {
            if (building > 0 || root.isPrefab || root.isDead) return;
            foreach (GameObject go in Subtree(root))
            {
                foreach (Component c in go.components.ToArray()) Sync(c);
            }
        }

        // Brings one component in line with its object's state: Awake once when first active,
        // OnEnable/OnDisable as "enabled and active in hierarchy" changes; coroutines stop when inactive.
        internal static void Sync(Component c)
        {
            if (building > 0 || !Live(c)) return;
            GameObject go = c.gameObject;
            if (go.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Message(c, "Awake");
            }
            if (c is Behaviour b)
            {
                bool want = Live(b) && b.enabled && go.activeInHierarchy;
                if (want && !b.enableSent)
                {
                    b.enableSent = true;
                    if (b is MonoBehaviour) Message(b, "OnEnable");
                }
                else if (!want && b.enableSent)
                {
                    b.enableSent = false;
                    if (b is MonoBehaviour) Message(b, "OnDisable");
                }
            }
            if (!go.activeInHierarchy && c is MonoBehaviour mb) Coroutines.Stop(mb, _ => true);
        }

        // ---- messages by name (private methods of the script and its base classes too) ----

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            methods[(type, name, argc)] = found;
            return found;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static object Message(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            return m == null ? null : Invoke(target, m, args);
        }

        // SendMessage: a one-argument method taking the value, else a method without arguments.
        internal static bool SendTo(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Invoke(mb, m, new[] { value });
                return true;
            }
            m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            Invoke(mb, m, Array.Empty<object>());
            return true;
        }

        // To every behaviour on an active live object (OnApplicationPause, OnApplicationQuit).
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && Live(c) && c.gameObject.activeInHierarchy) Message(c, name, args);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) delayedDestroys.Add((Time.time + t, obj));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDead) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            List<Component> doomed = new List<Component>();
            List<GameObject> gos = new List<GameObject>();
            if (obj is GameObject root)
            {
                gos = Subtree(root);
                foreach (GameObject go in gos) doomed.AddRange(go.components);
            }
            else if (obj is Component comp)
            {
                doomed.Add(comp);
            }
            foreach (Component c in doomed)
            {
                if (c is Behaviour b && b.enableSent)
                {
                    b.enableSent = false;
                    if (b is MonoBehaviour) Message(b, "OnDisable");
                }
            }
            foreach (Component c in doomed)
            {
                if (c is MonoBehaviour && c.awoken && !c.gameObject.isPrefab) Message(c, "OnDestroy");
            }
            foreach (Component c in doomed)
            {
                c.isDead = true;
                if (!(obj is GameObject)) c.gameObject.components.Remove(c);
            }
            foreach (GameObject go in gos) go.isDead = true;
            if (obj is GameObject g && !ReferenceEquals(g.transform.parentRef, null))
            {
                g.transform.parentRef.children.Remove(g.transform);
                g.transform.parentRef = null;
            }
            obj.isDead = true;
        }

        internal static void Sweep()
        {
            components.RemoveAll(c => c.isDead);
            objects.RemoveAll(go => go.isDead);
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();

            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && Live(mb) && mb.enableSent && !mb.started)
                {
                    mb.started = true;
                    if (Message(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);   // IEnumerator Start()
                }
            }
            Each("Update");
            Triggers.Step();
            Invokes.Run();
            Coroutines.Run(false);
            Each("LateUpdate");
            Scenes.Step();
            // OnGUI is sent once per frame here, while Unity sends it at least twice per frame,
            // for the layout and the repaint events.
            Each("OnGUI");
            Coroutines.Run(true);

            foreach ((float due, Object obj) in delayedDestroys.ToArray())
            {
                if (due <= Time.time)
                {
                    delayedDestroys.Remove((due, obj));
                    QueueDestroy(obj, 0f);
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            Sweep();
        }

        static void Each(string name)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.started && mb.enableSent && Live(mb)) Message(mb, name);
            }
        }

        // Host.Reset: everything goes at once, without messages.
        internal static void Clear()
        {
            foreach (GameObject go in objects) go.isDead = true;
            foreach (Component c in components) c.isDead = true;
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            building = 0;
            Coroutines.Clear();
            Invokes.Clear();
            Triggers.Clear();
        }
    }
}
