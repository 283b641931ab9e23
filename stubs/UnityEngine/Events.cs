// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent with 0-2 arguments):
// listeners added, removed and invoked in order. Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> calls = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) calls.Add(d); }
        protected void Remove(Delegate d) => calls.RemoveAll(c => c.Equals(d));
        public void RemoveAllListeners() => calls.Clear();
        // Listeners added while invoking are called from the next Invoke on.
        protected Delegate[] Calls => calls.ToArray();

        /// <summary>Instantiate: a new event whose listeners on objects of the copied hierarchy point at the copies.</summary>
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in calls)
                e.calls.Add(d.Target is Object o && map.TryGetValue(o, out var copy) ? Delegate.CreateDelegate(d.GetType(), copy, d.Method) : d);
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction c in Calls) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> c in Calls) c(arg0, arg1); }
    }
}
