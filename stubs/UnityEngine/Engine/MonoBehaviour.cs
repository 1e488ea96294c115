// Stand-in for Unity's MonoBehaviour (UnityEngine): coroutines, Invoke by method name, print.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Coroutines.Start(this, Engine.Invoke(this, m, null) as IEnumerator, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => ReferenceEquals(c.routine, routine));
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => ReferenceEquals(c, routine));
        // Unity: stops only coroutines that were started by name.
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.methodName == methodName);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f)
            {
                Debug.LogError("Invoke repeat rate has to be larger than 0.00001F");
                return;
            }
            Invokes.Add(this, methodName, time, repeatRate);
        }
        public void CancelInvoke() => Invokes.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);
        public bool IsInvoking() => Invokes.Pending(this, null);
        public bool IsInvoking(string methodName) => Invokes.Pending(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
