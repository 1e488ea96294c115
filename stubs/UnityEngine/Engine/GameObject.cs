// Stand-in for Unity's GameObject (UnityEngine): active state, components, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;      // an asset (Host.MarkPrefab): no lifecycle, not found
        internal bool dontDestroy;   // survives scene loads
        bool activeFlag = true;

        public Transform transform { get; internal set; }
        /// <summary>
        /// Any string is taken as a tag here; Unity throws for a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            AttachNew(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (ReferenceEquals(transform.parent, null) || transform.parent.gameObject.activeInHierarchy);

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Engine.Refresh(this);
        }

        internal void SetActiveRaw(bool value) => activeFlag = value;


        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) return ToRectTransform();
                Debug.LogError("Can't add component '" + type.Name + "' to " + name + " because it already has a Transform.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (need != null && GetComponent(need) == null) AddComponent(need);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachNew(c);
            Engine.Sync(c);
            return c;
        }

        internal void AttachNew(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
        }

        // Unity swaps the Transform for a RectTransform when a UI component needs one.
        RectTransform ToRectTransform()
        {
            Transform old = transform;
            RectTransform rt = new RectTransform();
            rt.gameObject = this;
            rt.TakeOver(old);
            components[components.IndexOf(old)] = rt;
            transform = rt;
            Engine.Replace(old, rt);
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.isDead && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        /// <summary>
        /// Private here, whereas Unity's GameObject.GetComponents is public.
        /// </summary>
        T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (!c.isDead && c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        // Depth first, this object first; inactive objects only when includeInactive.
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }

        // Active scene objects only; "a/b" is a path from a root object.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // To every MonoBehaviour of this active object, private methods too; no receiver is an error.
        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            if (activeInHierarchy && !isDead)
            {
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour mb && !c.isDead && Engine.SendTo(mb, methodName, value)) received = true;
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
