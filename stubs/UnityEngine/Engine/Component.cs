// Stand-in for Unity's Component and Behaviour (UnityEngine): what a component reaches through its GameObject, and enabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal long serial;     // creation order
        internal bool awoken;     // Awake ran (or, for built-in components, the object went live)

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        internal bool enableSent;   // OnEnable ran and OnDisable has not yet

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.Sync(this);
            }
        }

        internal void SetEnabledRaw(bool value) => enabledFlag = value;

        public bool isActiveAndEnabled => enabledFlag && !isDead && gameObject.activeInHierarchy;
    }
}
