// Stand-in for Unity's AndroidJavaClass (UnityEngine): static calls reach a [AndroidJavaStandIn] class in this assembly.
using System;
using System.Reflection;

namespace UnityEngine
{
    // NOT Unity: marks the C# stand-in of a Java class, e.g. [AndroidJavaStandIn("com.game.ads.AdBridge")].
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AndroidJavaStandIn : Attribute
    {
        public string JavaClassName { get; }
        public AndroidJavaStandIn(string javaClassName) { JavaClassName = javaClassName; }
    }

    public class AndroidJavaClass
    {
        readonly string className;
        readonly Type standIn;

        public AndroidJavaClass(string className)
        {
            this.className = className;
            foreach (Type t in typeof(AndroidJavaClass).Assembly.GetTypes())
            {
                AndroidJavaStandIn a = t.GetCustomAttribute<AndroidJavaStandIn>();
                if (a != null && a.JavaClassName == className) standIn = t;
            }
            // An unknown class is only logged here, and the object stays usable with calls that do
            // nothing; Unity's constructor throws an AndroidJavaException instead.
            if (standIn == null) Debug.LogError("AndroidJavaException: java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            if (standIn == null) return;
            args ??= Array.Empty<object>();
            foreach (MethodInfo m in standIn.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name != methodName || m.GetParameters().Length != args.Length) continue;
                try
                {
                    m.Invoke(null, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return;
            }
            Debug.LogError("AndroidJavaException: java.lang.NoSuchMethodError: no static method " + methodName + " in " + className);
        }
    }
}
