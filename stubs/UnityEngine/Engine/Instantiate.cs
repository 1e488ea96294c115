// Stand-in for Unity's Object.Instantiate (UnityEngine): deep copy of a hierarchy with references into it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                // The copy gets no Awake or OnEnable message here, though
                // ScriptableObject.CreateInstance in this stub sends both; Unity sends Awake and
                // OnEnable to an instantiated ScriptableObject as well.
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, typeof(ScriptableObject), map, 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null) throw new ArgumentException("Instantiate: cannot copy " + original.GetType().Name);

            GameObject root;
            Engine.building++;   // no Awake/OnEnable while the copy is half made
            try
            {
                root = CopyTree(srcRoot, map);
                root.name = srcRoot.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyComponent(c, (Component)pair.Value, map);
                }
                if (!ReferenceEquals(parent, null))
                {
                    root.transform.parentRef = parent;
                    parent.children.Add(root.transform);
                }
            }
            finally
            {
                Engine.building--;
            }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name) { tag = src.tag, hideFlags = src.hideFlags };
            go.SetActiveRaw(src.activeSelf);
            map[src] = go;
            if (src.transform is RectTransform srt)
            {
                RectTransform rt = go.AddComponent<RectTransform>();
                rt.sizeDelta = srt.sizeDelta;
                rt.pivot = srt.pivot;
                rt.anchorMin = srt.anchorMin;
                rt.anchorMax = srt.anchorMax;
            }
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDead) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachNew(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentRef = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).SetEnabledRaw(b.enabled);
            Type stop = src is MonoBehaviour ? typeof(MonoBehaviour) : src is Behaviour ? typeof(Behaviour) : typeof(Component);
            CopyFields(src, dst, stop, map, 0);
        }

        // Script fields: what Unity serialises (public or [SerializeField], not static/readonly/[NonSerialized], a serialisable type).
        // Engine-side fields (built-in components, UnityEvent...): all of them, since Unity serialises those natively.
        static void CopyFields(object src, object dst, Type stop, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                bool engineSide = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!engineSide && !Serialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            Type element = t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return element != null && !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && SerializableType(element);
            }
            if (t.Assembly == engine) return true;
            return Marked(t) && !t.IsAbstract && !t.IsInterface && !IsFramework(t);
        }

        static bool Marked(Type t) => t.IsDefined(typeof(SerializableAttribute), false);   // [Serializable]

        static bool IsFramework(Type t)
        {
            string n = t.Assembly.GetName().Name;
            return n == "mscorlib" || n == "netstandard" || n.StartsWith("System") || n.StartsWith("Microsoft");
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy, whereas Unity's serialisation gives a script
            // field an empty string, an empty array or list, or a new instance of a [Serializable]
            // class in place of null.
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Object uo) return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            if (v is Delegate d) return Remap(d, map);
            if (depth > 12) return v;
            if (!t.IsValueType && map.TryGetValue(v, out object seen)) return seen;
            if (v is Array arr && arr.Rank == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = copy;
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                object copy = Activator.CreateInstance(t);
                map[v] = copy;
                if (v is IDictionary dict)
                {
                    foreach (DictionaryEntry e in dict) ((IDictionary)copy)[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                }
                else
                {
                    foreach (object item in (IList)v) ((IList)copy).Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            bool engineSide = t.Assembly == engine;
            if (IsFramework(t) || (!engineSide && !Marked(t))) return v;
            if (t.IsValueType && engineSide) return v;   // Vector3, Color, ...: copied by value already
            object clone = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : New(t);
            // Recording the clone before its fields are copied means a plain object held by
            // several fields is still one shared object in the copy. Unity instead writes a
            // [Serializable] class value separately for each field that holds it, so after
            // Instantiate those fields no longer share one instance.
            if (!t.IsValueType) map[v] = clone;
            CopyFields(v, clone, typeof(object), map, depth);
            return clone;
        }

        static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // A listener whose target is inside the copied hierarchy now calls the copy's counterpart.
        static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate[] parts = d.GetInvocationList();
            for (int i = 0; i < parts.Length; i++)
            {
                Delegate p = parts[i];
                if (p.Target != null && map.TryGetValue(p.Target, out object target) && !ReferenceEquals(target, p.Target))
                {
                    parts[i] = Delegate.CreateDelegate(p.GetType(), target, p.Method);
                }
            }
            return Delegate.Combine(parts);
        }
    }
}
