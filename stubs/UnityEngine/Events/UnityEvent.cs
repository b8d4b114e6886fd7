// Stand-in for the Unity engine's UnityEngine.Events: UnityAction and UnityEvent, with runtime
// listeners (AddListener) and the persistent calls a scene wires (a target, a method and an optional
// argument), which Instantiate copies and points at the copied targets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall
        {
            internal object target;
            internal MethodInfo method;
            internal object[] arguments;
        }

        [NonSerialized] internal List<PersistentCall> persistent = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> calls = new List<Delegate>();

        internal UnityEventBase Copy(IDictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistent = persistent.Select(p => new PersistentCall
            {
                target = p.target != null && map.TryGetValue(p.target, out var m) ? m : p.target,
                method = p.method,
                arguments = p.arguments
            }).ToList();
            return copy;
        }

        internal void InvokePersistent()
        {
            foreach (var p in persistent.ToList()) p.method.Invoke(p.target, p.arguments);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveListener(UnityAction call) => calls.Remove(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (var d in calls.ToList()) ((UnityAction)d)();
        }
    }
}
