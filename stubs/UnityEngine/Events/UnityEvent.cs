// Stand-in for Unity's UnityEvent (UnityEngine.Events): listener lists that Invoke calls in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Unity keeps the calls saved in the scene (persistent) apart from those added by code:
        // RemoveAllListeners drops only the latter, and Invoke calls the persistent ones first.
        public abstract int GetPersistentEventCount();
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> persistent = new List<UnityAction>();
        List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) => runtime.Add(call);
        public void RemoveListener(UnityAction call) => runtime.Remove(call);
        public override void RemoveAllListeners() => runtime.Clear();
        public override int GetPersistentEventCount() => persistent.Count;
        // Host side (not Unity's runtime API): a call wired in the scene file, as the editor saves it.
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);

        public void Invoke()
        {
            var calls = new List<UnityAction>(persistent);
            calls.AddRange(runtime);
            foreach (UnityAction call in calls) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> persistent = new List<UnityAction<T0>>();
        List<UnityAction<T0>> runtime = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => runtime.Remove(call);
        public override void RemoveAllListeners() => runtime.Clear();
        public override int GetPersistentEventCount() => persistent.Count;
        // Host side (not Unity's runtime API): a call wired in the scene file, as the editor saves it.
        public void AddPersistentListener(UnityAction<T0> call) => persistent.Add(call);

        public void Invoke(T0 arg0)
        {
            var calls = new List<UnityAction<T0>>(persistent);
            calls.AddRange(runtime);
            foreach (UnityAction<T0> call in calls) call(arg0);
        }
    }
}
