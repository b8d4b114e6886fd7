// Stand-in for the Unity engine's UnityEngine.Events: UnityAction and UnityEvent, with runtime
// listeners (AddListener) and the persistent ones a scene wires (copied and re-pointed by Instantiate).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> persistent = new List<Delegate>();
        [NonSerialized] internal List<Delegate> calls = new List<Delegate>();

        internal UnityEventBase Copy(IDictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in persistent)
                copy.persistent.Add(d.Target is Object t && map.TryGetValue(t, out var m)
                    ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveListener(UnityAction call) => calls.Remove(call);

        public void Invoke()
        {
            foreach (var d in persistent.Concat(calls).ToList()) ((UnityAction)d)();
        }
    }
}
