// Stand-in for the Unity engine's player loop: object registry, lifecycle messages (Awake,
// OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy) called by reflection, coroutines,
// Invoke, deferred destruction, Instantiate's deep copy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static void RemoveRef<T>(this List<T> list, T item)
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        internal static List<GameObject> Objects = new List<GameObject>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static string ActiveScene = string.Empty;
        internal static bool Loading;
        internal static bool InFrame;
        internal static int Frame;
        internal static string PendingScene;
        internal static event Action FrameUpdate;
        private static List<Coroutine> _coroutines = new List<Coroutine>();
        private static List<(MonoBehaviour target, string method, float at)> _invokes = new List<(MonoBehaviour, string, float)>();
        private static List<(Object target, float at)> _destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            foreach (var go in Objects) MarkDestroyed(go);
            Objects = new List<GameObject>();
            _coroutines = new List<Coroutine>();
            _invokes = new List<(MonoBehaviour, string, float)>();
            _destroys = new List<(Object, float)>();
            Scenes.Clear();
            ActiveScene = string.Empty;
            PendingScene = null;
            Loading = InFrame = false;
            Frame = 0;
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        internal static void Register(GameObject go)
        {
            go.pending = Loading;
            Objects.Add(go);
        }

        #region Messages

        internal static MethodInfo Find(Type type, string name)
        {
            if (Methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            return Methods[(type, name)] = found;
        }

        /// <summary>Calls a message method if the object has one; a Start returning IEnumerator becomes a coroutine.</summary>
        internal static bool Call(Object target, string name, object argument = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            try
            {
                var args = m.GetParameters().Length == 0 ? null : new[] { argument };
                var result = m.Invoke(target, args);
                // Any message whose method returns IEnumerator runs as a coroutine here, not only
                // Start; Unity does not do this for Awake or Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Makes a callback as the player does: an exception it throws is logged and the caller goes on.</summary>
        internal static void Guard(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
            }
        }

        #endregion

        #region Activation

        internal static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Call(c, "Awake");
            }
            if (c.IsEnabled && !c.enabledCalled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enabledCalled = true;
                c.EngineEnable();
                if (c is MonoBehaviour) Call(c, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            if (c is MonoBehaviour)
            {
                Call(c, "OnDisable");
            }
            c.EngineDisable();
        }

        private static void Activate(GameObject go)
        {
            if (!go.Live || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) Wake(c);
            foreach (var child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                Sleep(c);
                if (c is MonoBehaviour mb) StopCoroutine(mb, null, null);
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelfValue) Deactivate(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!go.Live) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.Live || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        #endregion

        #region Destruction

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null) return;
            _destroys.Add((obj, Time.time + delay));
        }

        /// <summary>Destroys what Destroy queued, once its delay has passed.</summary>
        private static void DestroyDue()
        {
            foreach (var d in _destroys.Where(d => Time.time >= d.at - 1e-5f).ToList())
            {
                _destroys.Remove(d);
                DestroyNow(d.target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            // Destroying a Transform does nothing here; Unity refuses it too, but logs an error.
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.Live && go.activeInHierarchy) Deactivate(go);
                go.transform.parentValue?.children.RemoveRef(go.transform);
                DestroyTree(go);
                go.transform.parentValue = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c.gameObject.Live) Sleep(c);
                if (c is MonoBehaviour mb) StopCoroutine(mb, null, null);
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                c.gameObject.components.RemoveRef(c);
                c.destroyed = true;
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToList()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutine(mb, null, null);
                    CancelInvoke(mb);
                    if (c.awoken) Call(c, "OnDestroy");
                }
                c.destroyed = true;
            }
            Objects.RemoveRef(go);
            go.destroyed = true;
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, startFrame = Frame };
            co.stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, IEnumerator enumerator)
        {
            foreach (var co in _coroutines.Where(c => !c.done && ReferenceEquals(c.owner, owner)))
            {
                if (routine != null && !ReferenceEquals(co, routine)) continue;
                if (enumerator != null && !ReferenceEquals(co.root, enumerator)) continue;
                co.done = true;
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = yielded;
                if (yielded is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                if (yielded is Coroutine other && other.done) continue;
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (co.startFrame == Frame) return false;
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-5f;
                case Coroutine other: return other.done;
                // Any other yielded value, null included, resumes on the next frame;
                // WaitForEndOfFrame, which Unity resumes at the end of the same frame, gets no
                // special handling.
                default: return true;
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float time) => _invokes.Add((target, method, Time.time + time));

        internal static void CancelInvoke(MonoBehaviour target) => _invokes.RemoveAll(i => ReferenceEquals(i.target, target));

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject source))
            {
                if (original is Component comp)
                    return ((GameObject)Instantiate(comp.gameObject, parent, position, rotation)).GetComponent(comp.GetType());
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    Serializer.CopyFields(from, (Component)pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            var all = map.Values.OfType<GameObject>().ToList();
            foreach (var go in all)
            {
                go.pending = Loading;
                Objects.Add(go);
            }
            if (!Loading) Activate(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var go = new GameObject(source.name, t) { activeSelfValue = source.activeSelfValue, pending = true };
            Serializer.CopyFields(source.transform, t, map);
            map[source] = go;
            map[source.transform] = t;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectValue = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentValue = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        #endregion

        #region Scenes

        internal static void LoadScene(string name)
        {
            if (!Scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            if (InFrame)
            {
                PendingScene = name;
                return;
            }
            foreach (var go in Objects.Where(o => o.transform.parentValue == null && !o.keptOnLoad).ToList()) DestroyNow(go);
            ActiveScene = name;
            Loading = true;
            try
            {
                build();
            }
            finally
            {
                Loading = false;
            }
            var created = Objects.Where(o => o.pending).ToList();
            foreach (var go in created) go.pending = false;
            foreach (var go in created.Where(o => o.transform.parentValue == null)) Activate(go);
            SceneManagement.SceneManager.RaiseLoaded(name);
            // The load is its own frame: objects destroyed while it woke are gone before any Start.
            DestroyDue();
        }

        #endregion

        #region Frame

        private static IEnumerable<Component> LiveComponents() =>
            Objects.Where(o => o.Live && o.activeInHierarchy).SelectMany(o => o.components.ToList()).ToList();

        internal static void Step()
        {
            WWW.WaitForRequests();
            Time.Advance();
            Frame++;
            InFrame = true;
            try
            {
                foreach (var mb in LiveComponents().OfType<MonoBehaviour>())
                {
                    if (mb.started || !mb.enabledCalled || mb.destroyed) continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
                // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
                // times at the fixed timestep; LateUpdate is never called, though Unity calls it
                // after Update.
                foreach (var name in new[] { "FixedUpdate", "Update" })
                    foreach (var mb in LiveComponents().OfType<MonoBehaviour>())
                        if (mb.started && mb.enabledCalled && !mb.destroyed) Call(mb, name);

                foreach (var co in _coroutines.ToList())
                    if (!co.done && Ready(co)) Advance(co);
                _coroutines.RemoveAll(c => c.done);

                foreach (var inv in _invokes.Where(i => Time.time >= i.at - 1e-5f).ToList())
                {
                    _invokes.Remove(inv);
                    if (inv.target) Call(inv.target, inv.method);
                }

                FrameUpdate?.Invoke();
                foreach (var c in LiveComponents()) c.Tick();

                DestroyDue();
            }
            finally
            {
                InFrame = false;
            }
            if (PendingScene != null)
            {
                var scene = PendingScene;
                PendingScene = null;
                LoadScene(scene);
            }
        }

        #endregion
    }
}
