// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, with runtime listeners and the scene's persistent calls.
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
        readonly List<Delegate> listeners = new List<Delegate>();
        readonly List<UnityAction> persistent = new List<UnityAction>();
        protected void Add(Delegate d) => listeners.Add(d);
        protected void Remove(Delegate d) => listeners.Remove(d);
        /// <summary>Runs the persistent calls, then gives the runtime listeners to call, as Invoke does.</summary>
        protected T[] Invoking<T>() where T : Delegate
        {
            foreach (UnityAction call in persistent.ToArray()) call();
            return listeners.ConvertAll(d => (T)d).ToArray();
        }

        internal void AddPersistent(UnityAction call) => persistent.Add(call);

        /// <summary>Instantiate's copy: the persistent calls only, pointed at the copied objects.</summary>
        internal UnityEventBase CopyFor(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (UnityAction call in persistent)
                copy.persistent.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map((Object)call.Target), call.Method));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (var call in Invoking<UnityAction>()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var call in Invoking<UnityAction<T0>>()) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var call in Invoking<UnityAction<T0, T1>>()) call(arg0, arg1); }
    }

    /// <summary>Wires a call as the scene's inspector holds it: kept by Instantiate and pointed at the copy.</summary>
    public static class UnityEventTools
    {
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) => unityEvent.AddPersistent(call);
    }
}
