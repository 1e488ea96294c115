// Stand-in for Unity's MonoBehaviour (UnityEngine): coroutines, Invoke by method name, print.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => ReferenceEquals(c.routine, routine));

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
        public bool IsInvoking(string methodName) => Invokes.Pending(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
