// Stand-in for Unity's engine (UnityEngine.dll): Object, GameObject, Component, Behaviour, MonoBehaviour,
// messages by name, coroutines and Instantiate. Plain C#: nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objName = "";
        public virtual string name { get { return objName; } set { objName = value; } }

        static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool x = Dead(a), y = Dead(b); return x || y ? x && y : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return (o == null || o is Object) && this == (o as Object); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object o) { if (o) Frame.destroyQueue.Add(o); }
        public static void DestroyImmediate(Object o) { Frame.DestroyNow(o); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }

        public static Object FindObjectOfType(Type type)
        {
            var found = Frame.Live(type, true);
            return found.Count > 0 ? found[0] : null;
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Frame.Live(type, false);
            var typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> comps = new List<Component>();
        [NonSerialized] internal bool activeSelf = true;
        [NonSerialized] internal bool persistent, prefab;
        [NonSerialized] internal int layerValue;
        [NonSerialized] internal bool shownHidden = true; // not rendered yet: the first render sends OnBecameVisible
        [NonSerialized] internal Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform();
            comps.Add(tr);
            tr.go = this;
            Frame.objects.Add(this);
            Frame.layerChanged.Add(this);
        }

        /// <summary>
        /// Matches the whole name only, so a path with '/' finds nothing unless an object has that
        /// exact name; Unity's GameObject.Find also accepts hierarchy paths.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in Frame.objects)
                if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public int layer
        {
            get { return layerValue; }
            set
            {
                layerValue = value;
                Frame.layerChanged.Add(this);
            }
        }

        internal bool activeInHierarchy { get { return activeSelf && !destroyed && !prefab && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy); } }
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }
        void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Frame.ActiveChanged(this);
        }
        public void SetActiveRecursively(bool state)
        {
            var all = new List<GameObject>();
            Collect(all);
            foreach (var g in all) g.activeSelf = state;
            Frame.ActiveChanged(this);
        }
        internal void Collect(List<GameObject> list)
        {
            list.Add(this);
            foreach (var c in tr.children.ToArray()) c.go.Collect(list);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in comps) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public T GetComponentInChildren<T>() where T : Component
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }
        internal T[] GetComponentsInChildren<T>(bool inactive = false) where T : Component
        {
            var list = new List<GameObject>();
            Collect(list);
            var found = new List<T>();
            foreach (var g in list)
                if (inactive || g.activeInHierarchy)
                    foreach (var c in g.comps) if (!c.destroyed && c is T) found.Add((T)c);
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { return AddComponent(Messages.FindType(className)); }
        public Component AddComponent(Type type)
        {
            var c = Attach(type);
            c.TryAwake();
            return c;
        }
        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is Renderer) Frame.layerChanged.Add(this); // its visibility is sent when it is first rendered
            return c;
        }

        /// <summary>
        /// When no component has the method, nothing happens here; Unity's SendMessage by default
        /// logs an error that the message has no receiver.
        /// </summary>
        public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false); }
        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, started;

        public override string name { get { return go.name; } set { go.name = value; } }
        public Transform transform { get { return go.tr; } }
        public GameObject gameObject { get { return go; } }
        public Renderer renderer { get { return go.renderer; } }
        public Collider collider { get { return go.collider; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Animation animation { get { return go.animation; } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName) { Messages.Send(go, methodName, null, false); }
        public void SendMessage(string methodName, object value) { Messages.Send(go, methodName, value, true); }
        public void SendMessageUpwards(string methodName) { SendUp(methodName, null, false); }
        public void SendMessageUpwards(string methodName, object value) { SendUp(methodName, value, true); }
        void SendUp(string methodName, object value, bool withArg)
        {
            for (var t = transform; t != null; t = t.parentTr) Messages.Send(t.go, methodName, value, withArg);
        }

        internal void TryAwake()
        {
            if (awoken || destroyed || !go.activeInHierarchy) return;
            awoken = true;
            Messages.Call(this, "Awake", null, false);
        }
        internal virtual void Tick() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        /// <summary>
        /// Setting enabled only flips the flag here; Unity also calls OnEnable or OnDisable when
        /// the value changes.
        /// </summary>
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
    }

    public sealed class Coroutine
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal string methodName;
        internal bool done, endOfFrame;
        internal float waitUntil;
        internal Coroutine waitFor;
        internal int steppedFrame = -1;

        // Runs the coroutine up to its next yield.
        internal void Step()
        {
            steppedFrame = Frame.frameCount;
            waitFor = null; waitUntil = 0; endOfFrame = false;
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Messages.Report(ex); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                var y = e.Current;
                if (y is WaitForSeconds) { waitUntil = Frame.gameTime + ((WaitForSeconds)y).seconds; return; }
                if (y is WaitForEndOfFrame) { endOfFrame = true; return; }
                // A WWW yield is passed over at once here, while Unity waits until the download
                // finishes.
                if (y is WWW) continue;
                if (y is Coroutine) { waitFor = (Coroutine)y; return; }
                if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                return;
            }
        }
        internal bool Ready { get { return (waitFor == null || waitFor.done) && Frame.gameTime + 1e-4f >= waitUntil; } }
    }

    public sealed class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(GetType(), methodName, false);
            return m == null ? null : Run((IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in Frame.coroutines) if (c.owner == this && c.methodName == methodName) c.done = true;
        }
        internal Coroutine Run(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, methodName = methodName };
            c.stack.Push(routine);
            c.Step();
            if (!c.done) Frame.coroutines.Add(c);
            return c;
        }
    }

    // Looks up and calls methods by name (cached per type and name), as Unity's messages do.
    static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();
        static readonly Dictionary<MethodInfo, bool> oneArg = new Dictionary<MethodInfo, bool>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 1 && withArg) { found = m; break; }
                    if (n == 0 && (found == null || !withArg)) { found = m; if (!withArg) break; }
                }
            cache[key] = found;
            if (found != null) oneArg[found] = found.GetParameters().Length == 1;
            return found;
        }

        internal static bool Call(Component c, string name, object arg, bool withArg)
        {
            var m = Find(c.GetType(), name, withArg);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(c, oneArg[m] ? new[] { arg } : null);
                if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).Run((IEnumerator)r, null);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
            catch (ArgumentException ex) { Report(ex); }
            return true;
        }

        internal static void Send(GameObject go, string name, object arg, bool withArg)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var c in go.comps.ToArray())
                if (!c.destroyed && c is MonoBehaviour) Call(c, name, arg, withArg);
        }

        internal static void Report(Exception ex) { Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace); }

        internal static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var x in all)
                    if (x != null && x.Name == name && typeof(Component).IsAssignableFrom(x)) t = x;
                if (t != null) break;
            }
            if (t == null) throw new ArgumentException("AddComponent: no component type named " + name);
            return types[name] = t;
        }
    }
}
