// Stand-in for the Unity engine's Component, Behaviour, MonoBehaviour (coroutines, Invoke) and
// ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectValue;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enabledCalled;

        public GameObject gameObject => gameObjectValue;

        public Transform transform => gameObjectValue?.transform;

        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => gameObjectValue.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectValue.GetComponentsInChildren<T>(includeInactive);

        internal virtual bool IsEnabled => true;

        /// <summary>Engine-side reactions of the stand-in's own components to lifecycle steps.</summary>
        internal virtual void EngineEnable() { }

        internal virtual void EngineDisable() { }

        /// <summary>Per-frame work of the stand-in's own components (animators, audio, physics).</summary>
        internal virtual void Tick() { }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                Engine.EnabledChanged(this);
            }
        }

        internal override bool IsEnabled => enabledValue;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        /// <summary>
        /// Only the IEnumerator form exists here; Unity can also start a coroutine by method name.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine, null);

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, null, routine);

        public void StopAllCoroutines() => Engine.StopCoroutine(this, null, null);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);

        public void CancelInvoke() => Engine.CancelInvoke(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            // Only OnEnable is sent; Unity calls Awake on a new ScriptableObject as well, before
            // OnEnable.
            Engine.Call(so, "OnEnable");
            return so;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeAt;
        internal int startFrame;
        internal bool done;
    }
}
