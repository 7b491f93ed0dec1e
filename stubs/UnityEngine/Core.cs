// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour with coroutines, plus the player loop that a host drives frame by frame
// (EngineLoop). Only what the plug-in calls; no rendering, physics or asset loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        private static int _nextId;
        internal static readonly List<Object> All = new();
        private int _id = ++_nextId;
        internal bool Destroyed;
        private string _name = "";

        public Object() { All.Add(this); }

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => _id;
        public override string ToString() => name;

        private static bool IsNull(Object o) => o is null || o.Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o is null && IsNull(this);
        public override int GetHashCode() => _id;

        internal virtual void DestroyNow() { Destroyed = true; All.Remove(this); }
        /// <summary>
        /// Destroys at once, so the object reads as null on the very next line, unlike Unity, which
        /// defers destruction to the end of the current frame.
        /// </summary>
        public static void Destroy(Object o) { if (!IsNull(o)) o.DestroyNow(); }
        /// <summary>Destroys the object once t seconds of game time have passed.</summary>
        public static void Destroy(Object o, float t) { if (t <= 0f) Destroy(o); else EngineLoop.Timed.Add((o, Time.time + t)); }
        public static void DontDestroyOnLoad(Object o)
        {
            if (o is GameObject go) go.scene = new UnityEngine.SceneManagement.Scene { name = "DontDestroyOnLoad" };
            else if (o is Component c) DontDestroyOnLoad(c.gameObject);
        }

        internal Object CloneShallow()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++_nextId;
            All.Add(copy);
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => original switch
        {
            GameObject go => (T)(Object)go.Clone(null),
            Component c => (T)(Object)c.gameObject.Clone(null).GetComponent(c.GetType()),
            _ => (T)original.CloneShallow(),
        };

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T copy = Instantiate(original);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            go?.transform.SetParent(parent, false);
            return copy;
        }

        /// <summary>Objects of type T that are alive, in an active GameObject where they are components.</summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object =>
            All.OfType<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).ToArray();

        /// <summary>
        /// FindObjectsByType here ignores the sort mode and keeps a GameObject even when it is
        /// inactive, unlike Unity, which by default leaves inactive objects out.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        private bool _active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) { this.name = name; AddComponent<Transform>(); }
        public UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            // Deactivating sends OnDisable to every MonoBehaviour below, disabled or already
            // inactive ones included, unlike Unity, which sends it only to enabled behaviours that
            // were active in the hierarchy.
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>(true))
                if (value && mb.gameObject.activeInHierarchy) mb.Awaken(); else if (!value) mb.Call("OnDisable");
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Awaken();
            return c;
        }

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault(c => !((Component)(object)c).Destroyed);
        /// <summary>
        /// Destroyed components stay in the list and are returned here, unlike Unity, where a
        /// destroyed component no longer appears.
        /// </summary>
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.Components.Where(c => !c.Destroyed).OfType<T>());
            foreach (var child in go.transform.Children) Collect(child.gameObject, list, includeInactive);
        }

        /// <summary>
        /// Matches the name only, so a path with slashes finds nothing, unlike Unity, which also
        /// resolves hierarchy paths.
        /// </summary>
        public static GameObject Find(string name) =>
            All.OfType<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            All.OfType<GameObject>().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name + "(Clone)") { tag = tag, layer = layer, _active = _active };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.rotation = transform.rotation;
            foreach (var c in Components.Skip(1))
            {
                // Components are copied field by field, so reference-typed fields such as lists
                // are shared with the original, unlike Unity, which rebuilds the copy from
                // serialized data.
                var cc = (Component)c.CloneShallow();
                cc.gameObject = copy;
                copy.Components.Add(cc);
            }
            foreach (var child in transform.Children.ToList()) child.gameObject.Clone(copy.transform);
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var mb in copy.GetComponents<MonoBehaviour>()) { mb.Reset(); if (copy.activeInHierarchy) mb.Awaken(); }
            return copy;
        }

        internal override void DestroyNow()
        {
            foreach (var child in transform.Children.ToList()) child.gameObject.DestroyNow();
            foreach (var c in Components.ToList()) c.DestroyNow();
            transform.SetParent(null);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject?.name ?? base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public bool TryGetComponent<T>(out T c) { c = GetComponent<T>(); return c != null; }
        internal override void DestroyNow()
        {
            // OnDestroy runs even if Awake never ran and with no OnDisable before it, unlike
            // Unity, which disables an enabled, active behaviour first and calls OnDestroy only
            // after Awake.
            if (this is MonoBehaviour mb) mb.Call("OnDestroy");
            base.DestroyNow();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new();
        private Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// The rotation is stored once, so localRotation equals rotation whatever the parent,
        /// unlike Unity, where local rotation is relative to the parent's.
        /// </summary>
        public Quaternion localRotation { get => rotation; set => rotation = value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Vector3 position
        {
            // World position is the parent's plus the local offset, ignoring the parent's rotation
            // and scale, which Unity applies.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }
        public int childCount => Children.Count;
        public Transform GetChild(int i) => Children[i];
        public Transform Find(string n) => Children.FirstOrDefault(c => c.name == n);
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            _parent?.Children.Remove(this);
            _parent = p;
            p?.Children.Add(this);
            if (worldPositionStays) position = world;
        }
        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy) mb.Call(value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy && !Destroyed;
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> Frames = new();
        internal MonoBehaviour Owner;
        internal bool Done;
    }
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSecondsRealtime(float seconds) { Seconds = seconds; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> Predicate;
        public WaitUntil(Func<bool> predicate) { Predicate = predicate; }
    }
    public class WaitWhile : WaitUntil
    {
        public WaitWhile(Func<bool> predicate) : base(() => !predicate()) { }
    }

    public class MonoBehaviour : Behaviour
    {
        private bool _awake, _started;
        internal readonly List<Coroutine> Coroutines = new();

        internal void Reset() { _awake = _started = false; Coroutines.Clear(); }

        internal void Awaken()
        {
            if (!_awake) { _awake = true; EngineLoop.Behaviours.Add(this); Call("Awake"); }
            if (enabled) Call("OnEnable");
        }

        internal void Call(string method)
        {
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(this, null); return; }
            }
        }

        internal void Tick(string phase)
        {
            if (!isActiveAndEnabled) return;
            if (!_started) { _started = true; Call("Start"); }
            Call(phase);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { Owner = this };
            co.Frames.Push(routine);
            Coroutines.Add(co);
            EngineLoop.Step(co, 0f, 0f); // runs up to its first yield at once, as the engine does
            return co;
        }

        public void StopCoroutine(Coroutine co) { if (co != null) { co.Done = true; Coroutines.Remove(co); } }
        public void StopAllCoroutines() { foreach (var c in Coroutines) c.Done = true; Coroutines.Clear(); }

        public void Invoke(string method, float time) => StartCoroutine(InvokeLater(method, time));
        private IEnumerator InvokeLater(string method, float time) { yield return new WaitForSeconds(time); Call(method); }

        internal override void DestroyNow()
        {
            StopAllCoroutines();
            EngineLoop.Behaviours.Remove(this);
            base.DestroyNow();
        }
    }

    /// <summary>
    /// The engine's player loop, driven by the host: each Frame advances Time, runs Update, the
    /// coroutines, LateUpdate and one OnGUI pass on every live, enabled behaviour, then ends the
    /// frame's input.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> Behaviours = new();
        private static readonly Dictionary<Coroutine, (float scaled, float real)> Waits = new();
        private static readonly Dictionary<Coroutine, Func<bool>> Conditions = new();
        internal static readonly List<(Object obj, float at)> Timed = new();

        public static void Frame(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            foreach (var t in Timed.Where(t => t.at <= Time.time).ToList()) { Timed.Remove(t); Object.Destroy(t.obj); }
            Input.BeginFrame();
            foreach (var mb in Behaviours.ToList()) mb.Tick("Update");
            // Coroutines pause while their behaviour is disabled or inactive and resume later,
            // unlike Unity, which keeps them running on a disabled behaviour and stops them when
            // the GameObject is deactivated.
            foreach (var mb in Behaviours.ToList())
                foreach (var co in mb.Coroutines.ToList())
                    if (mb.isActiveAndEnabled) Step(co, dt * Time.timeScale, dt);
            foreach (var mb in Behaviours.ToList()) mb.Tick("LateUpdate");
            GUI.BeginFrame();
            foreach (var mb in Behaviours.ToList()) mb.Tick("OnGUI");
            GUI.EndFrame();
            Input.EndFrame();
        }

        internal static void Step(Coroutine co, float scaledDt, float realDt)
        {
            if (co.Done) return;
            if (Waits.TryGetValue(co, out var w))
            {
                w = (w.scaled - scaledDt, w.real - realDt);
                if (w.scaled > 0 && w.real > 0) { Waits[co] = w; return; }
                Waits.Remove(co);
            }
            if (Conditions.TryGetValue(co, out var cond))
            {
                if (!cond()) return;
                Conditions.Remove(co);
            }
            while (co.Frames.Count > 0)
            {
                IEnumerator top = co.Frames.Peek();
                if (!top.MoveNext()) { co.Frames.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds s: Waits[co] = (s.Seconds, float.MaxValue); return;
                    case WaitForSecondsRealtime s: Waits[co] = (float.MaxValue, s.Seconds); return;
                    case WaitUntil u: if (u.Predicate()) continue; Conditions[co] = u.Predicate; return;
                    case Coroutine inner: if (inner.Done) continue; Conditions[co] = () => inner.Done; return;
                    case IEnumerator nested: co.Frames.Push(nested); continue;
                    // WaitForEndOfFrame lands here and waits until the next frame, unlike Unity,
                    // which resumes it at the end of the same frame.
                    default: return; // null or any other value waits one frame
                }
            }
            co.Done = true;
            co.Owner.Coroutines.Remove(co);
        }
    }
}
