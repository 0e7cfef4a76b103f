// Plain stand-in for the Unity engine's object model and frame loop: objects, game objects, components,
// transforms, messages, coroutines, Invoke, destruction and Instantiate, run for real by Engine.Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        internal int _id = ++_nextId;
        internal bool _destroyed;
        string _name;

        public virtual string name { get => _name; set => _name = value; }
        /// <summary>
        /// This gives the bare type name in brackets, as in "Player (Rigidbody)", unlike Unity,
        /// which writes the type's full name with its namespace.
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => _id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.ScheduleDestroy(obj, t); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored here, so any object is destroyed at once,
        /// unlike Unity, which refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (obj) Engine.DestroyNow(obj); }
        /// <summary>
        /// The body is empty in this stub, unlike Unity, which marks the object so that it outlives
        /// the next scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object
            => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Engine.Clone(original, parent, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.LiveComponents().FirstOrDefault(c => type.IsInstanceOfType(c));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; internal set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.AllObjects.Add(this);
            transform = new Transform();
            Engine.Attach(this, transform);
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t2) { Engine.ReplaceTransform(this, t2); return t2; }
            Engine.Attach(this, c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Engine.Walk(this, go => { if (includeInactive || go.activeInHierarchy) result.AddRange(go.GetComponents<T>()); return true; });
            return result.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal bool _awoken, _started, _enableCalled;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public GameObject gameObject => _go;
        public Transform transform => _go?.transform;
        /// <summary>
        /// Only the getter is overridden, so assigning a component's name stores it in a field that
        /// this getter never reads and leaves the game object's name unchanged, unlike Unity, where
        /// it renames the game object.
        /// </summary>
        public override string name => _go?.name;
        public string tag { get => _go.tag; set => _go.tag = value; }
        public bool CompareTag(string t) => _go.tag == t;
        public T GetComponent<T>() => _go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => _enabled && _go != null && _go.activeInHierarchy;
        internal override bool IsEnabled => _enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) { foreach (var c in _coroutines.Where(c => c.MethodName == methodName).ToList()) Engine.StopCoroutine(c); }

        public void Invoke(string methodName, float time) => Engine.Invokes.Add(new Engine.PendingInvoke { Target = this, Method = methodName, Due = Time.time + time });
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition = Vector3.zero, _localScale = Vector3.one;
        Quaternion _localRotation = Quaternion.identity;

        /// <summary>
        /// The parent is read-only here and changes only through SetParent, unlike Unity, where
        /// assigning parent reparents the transform.
        /// </summary>
        public Transform parent => _parent;
        public int childCount => _children.Count;

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, _parent)) return;
            Vector3 wp = position, ls = lossyScale;
            Quaternion wr = rotation;
            bool was = _go != null && _go.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
            }
            if (_go != null && was != _go.activeInHierarchy) Engine.ActivationChanged(_go, !was);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        /// <summary>
        /// The Euler angles can only be read here, unlike Unity, where assigning them sets the
        /// rotation.
        /// </summary>
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = (_parent == null ? p : _parent.InverseTransformPoint(p)) - _localPosition;
            local = Quaternion.Inverse(_localRotation) * local;
            return new Vector3(Div(local.x, _localScale.x), Div(local.y, _localScale.y), Div(local.z, _localScale.z));
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    // Base of what a coroutine can wait on.
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float Seconds; public WaitForSeconds(float seconds) { Seconds = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal bool Done;
        internal object Wait;
        internal float WaitUntilTime;
        internal int LastFrame;
        internal Coroutine Parent;
    }

    public static class Time
    {
        public static float deltaTime => Engine.InFixedUpdate ? fixedDeltaTime * timeScale : unscaledDeltaTime * timeScale;
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// In this stub, this is the unscaled clock that Engine.Step advances by FrameTime each
        /// frame, so it stands still between steps, unlike Unity, which reads the real time elapsed
        /// since startup. WaitForSecondsRealtime therefore also counts stepped frames.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>The host's side of the engine: scene loading and stepping frames.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        public static readonly List<GameObject> AllObjects = new List<GameObject>();
        static readonly List<Component> AllComponents = new List<Component>();
        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        static readonly List<(Object obj, float due)> PendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> MethodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static int _suspended;
        static float _fixedAccumulator;
        internal static bool InFixedUpdate;

        /// <summary>Raised at the start of each frame, before any script runs (input and native answers land here).</summary>
        public static event Action BeforeUpdate;

        internal class PendingInvoke { public MonoBehaviour Target; public string Method; public float Due; }

        /// <summary>Clears the world: every object, coroutine, invoke and the clock.</summary>
        public static void Reset()
        {
            foreach (var go in AllObjects) { go._destroyed = true; foreach (var c in go._components) c._destroyed = true; }
            AllObjects.Clear(); AllComponents.Clear(); Coroutines.Clear(); Invokes.Clear(); PendingDestroys.Clear();
            _suspended = 0; _fixedAccumulator = 0f; BeforeUpdate = null; Application.QuitRequested = false;
            Time.time = Time.unscaledTime = Time.unscaledDeltaTime = 0f; Time.frameCount = 0; Time.timeScale = 1f;
            Random.InitState(0);
        }

        /// <summary>While a scene loads, components wait for EndSceneLoad before Awake/OnEnable, as a loaded scene does.</summary>
        public static void BeginSceneLoad() => _suspended++;
        public static void EndSceneLoad()
        {
            _suspended--;
            if (_suspended == 0) foreach (var c in AllComponents.ToList()) Wake(c);
        }

        /// <summary>Turns an object built in code into a prefab asset: out of the live world, active, only ever instantiated.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            Walk(root, go => { AllObjects.Remove(go); foreach (var c in go._components) AllComponents.Remove(c); return true; });
            root._activeSelf = true;
            return root;
        }

        internal static IEnumerable<Component> LiveComponents() => AllComponents.Where(c => !c._destroyed && c._go.activeInHierarchy);

        internal static void Attach(GameObject go, Component c)
        {
            c._go = go;
            go._components.Add(c);
            AllComponents.Add(c);
            if (_suspended == 0) Wake(c);
        }

        internal static void ReplaceTransform(GameObject go, Transform t)
        {
            var old = go.transform;
            t._go = go;
            t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
            t._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
            foreach (var ch in old._children) { ch._parent = t; t._children.Add(ch); }
            go._components[go._components.IndexOf(old)] = t;
            AllComponents[AllComponents.IndexOf(old)] = t;
            go.transform = t;
            old._destroyed = true;
        }

        static void Wake(Component c)
        {
            if (c._destroyed || !c._go.activeInHierarchy) return;
            if (!c._awoken) { c._awoken = true; Send(c, "Awake"); }
            if (c.IsEnabled && !c._enableCalled && !c._destroyed && c._go.activeInHierarchy) { c._enableCalled = true; Send(c, "OnEnable"); }
        }

        static void Sleep(Component c)
        {
            if (c._enableCalled) { c._enableCalled = false; Send(c, "OnDisable"); }
        }

        internal static void Walk(GameObject go, Func<GameObject, bool> visit)
        {
            if (!visit(go)) return;
            foreach (var ch in go.transform._children.ToList()) Walk(ch.gameObject, visit);
        }

        internal static void ActivationChanged(GameObject root, bool active)
        {
            if (_suspended > 0) return;
            Walk(root, go =>
            {
                if (go != root && !go._activeSelf) return false;
                foreach (var c in go._components.ToList())
                {
                    if (active) Wake(c);
                    else
                    {
                        Sleep(c);
                        foreach (var co in c._coroutines.ToList()) StopCoroutine(co);
                    }
                }
                return true;
            });
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (_suspended > 0 || b._destroyed || !b._go.activeInHierarchy) return;
            if (b.enabled) Wake(b); else Sleep(b);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (MethodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return MethodCache[key] = m;
        }

        /// <summary>Sends a message as the engine does: the method by name, any visibility; an exception is logged.</summary>
        public static bool Send(object target, string message, params object[] args)
        {
            var m = FindMethod(target.GetType(), message, args.Length);
            if (m == null) return false;
            try { m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        /// <summary>Sends a message to every live component (e.g. OnApplicationFocus, OnApplicationPause).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var c in LiveComponents().ToList()) Send(c, message, args);
        }

        // ---------------- frame ----------------

        /// <summary>Runs one frame of FrameTime seconds: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, destruction.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.time += FrameTime * Time.timeScale;
            BeforeUpdate?.Invoke();

            foreach (var c in Active()) if (!c._started) { c._started = true; Send(c, "Start"); }

            _fixedAccumulator += FrameTime * Time.timeScale;
            while (_fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                InFixedUpdate = true;
                foreach (var c in Active()) if (c._started && Alive(c)) Send(c, "FixedUpdate");
                Rigidbody.SimulateAll(Time.fixedDeltaTime);
                InFixedUpdate = false;
            }

            foreach (var c in Active()) if (c._started && Alive(c)) Send(c, "Update");

            foreach (var inv in Invokes.Where(i => i.Due <= Time.time).ToList())
            {
                Invokes.Remove(inv);
                if (inv.Target) Send(inv.Target, inv.Method);
            }

            RunCoroutines();
            foreach (var c in Active()) if (c._started && Alive(c)) Send(c, "LateUpdate");

            foreach (var d in PendingDestroys.Where(d => d.due <= Time.time).ToList())
            {
                PendingDestroys.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

        static List<Component> Active() => AllComponents.Where(c => c is MonoBehaviour && Alive(c)).ToList();
        static bool Alive(Component c) => !c._destroyed && c.IsEnabled && c._go.activeInHierarchy;

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName, Coroutine parent = null)
        {
            if (!owner._go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName, Parent = parent };
            owner._coroutines.Add(co);
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.Done = true;
            co.Owner._coroutines.Remove(co);
            Coroutines.Remove(co);
            if (co.Wait is Coroutine child && child.Parent == co) StopCoroutine(child);
        }

        static void Advance(Coroutine co)
        {
            co.LastFrame = Time.frameCount;
            bool more;
            try { more = co.Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.Done) return;
            if (!more) { Finish(co); return; }
            co.Wait = co.Routine.Current;
            if (co.Wait is WaitForSeconds w) co.WaitUntilTime = Time.time + w.Seconds;
            else if (co.Wait is IEnumerator nested && !(co.Wait is CustomYieldInstruction))
                co.Wait = StartCoroutine(co.Owner, nested, null, co);
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            co.Owner._coroutines.Remove(co);
            Coroutines.Remove(co);
            if (co.Parent != null && !co.Parent.Done && co.Parent.Wait == co) Advance(co.Parent);
        }

        static void RunCoroutines()
        {
            foreach (var co in Coroutines.ToList())
            {
                if (co.Done || co.LastFrame == Time.frameCount) continue;
                bool ready = co.Wait switch
                {
                    null => true,
                    WaitForSeconds _ => Time.time >= co.WaitUntilTime,
                    CustomYieldInstruction cy => !cy.keepWaiting,
                    Coroutine child => child.Done,
                    _ => true,
                };
                if (ready) Advance(co);
            }
        }

        // ---------------- destruction ----------------

        internal static void ScheduleDestroy(Object obj, float t) => PendingDestroys.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform._children.ToList()) DestroyNow(ch.gameObject);
                foreach (var c in go._components.ToList()) DestroyComponent(c);
                go.transform._parent?._children.Remove(go.transform);
                go._destroyed = true;
                AllObjects.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c._go._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            Sleep(c);
            foreach (var co in c._coroutines.ToList()) StopCoroutine(co);
            if (c._awoken) Send(c, "OnDestroy");
            c._destroyed = true;
            AllComponents.Remove(c);
            Invokes.RemoveAll(i => ReferenceEquals(i.Target, c));
        }

        // ---------------- Instantiate ----------------

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is GameObject || original is Component)
            {
                var srcGo = original is GameObject g ? g : ((Component)original)._go;
                var map = new Dictionary<object, object>();
                _suspended++;
                var copy = CloneTree(srcGo, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
                copy.name = srcGo.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
                _suspended--;
                if (_suspended == 0)
                    foreach (var c in map.Values.OfType<Component>().ToList()) Wake(c);
                return original is GameObject ? copy : (Object)map[original];
            }
            var clone = (Object)CloneValue(original, new Dictionary<object, object>(), true);
            clone._id = Guid.NewGuid().GetHashCode();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, _activeSelf = src._activeSelf };
            map[src] = go;
            foreach (var c in src._components)
            {
                if (c._destroyed) continue;
                Component nc;
                if (c is Transform)
                {
                    nc = c.GetType() == typeof(Transform) ? go.transform : go.AddComponent(c.GetType());
                    CopyFields(c, nc, map);
                    ((Transform)nc)._parent = null;
                }
                else
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    Attach(go, nc);
                    if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                }
                map[c] = nc;
            }
            foreach (var ch in src.transform._children)
            {
                var cc = CloneTree(ch.gameObject, map);
                cc.transform._parent = go.transform;
                go.transform._children.Add(cc.transform);
            }
            return go;
        }

        static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly;

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, false));
        }

        static object CloneValue(object v, Dictionary<object, object> map, bool cloneAsset)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            var type = v.GetType();
            if (v is Object && !cloneAsset) return v;
            if (type.IsValueType) return v;
            if (v is Array arr)
            {
                var a = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) a.SetValue(CloneValue(arr.GetValue(i), map, false), i);
                return a;
            }
            if (v is IList list && type.IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var item in list) l.Add(CloneValue(item, map, false));
                return l;
            }
            if (!(v is Object) && !type.IsSerializable && !IsEngineType(type)) return v;
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[v] = copy;
            for (var t = type; t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) f.SetValue(copy, CloneValue(f.GetValue(v), map, false));
            return copy;
        }
    }

    /// <summary>
    /// Assert is missing here, so Warning, Log and Exception have smaller numeric values than in
    /// Unity, which puts Assert after Error.
    /// </summary>
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }
        /// <summary>
        /// Every log method here ignores its context argument, unlike Unity, which links the
        /// console entry to that object.
        /// </summary>
        public static void Log(object message, Object context = null) => Write(LogType.Log, message);
        public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message);
        public static void LogError(object message, Object context = null) => Write(LogType.Error, message);
        public static void LogException(Exception exception, Object context = null) => Write(LogType.Exception, exception);
        /// <summary>
        /// The body is empty here, so nothing is drawn, unlike Unity, which draws the line in the
        /// Scene view for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// This stub always passes an empty stack trace to listeners, unlike Unity, which supplies
        /// the trace for the message.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
        public static bool isPlaying = true;
        public static int targetFrameRate = -1;
        public static string version = "1.0";
        public static bool QuitRequested { get; internal set; }
        /// <summary>
        /// This stub only sets QuitRequested and writes a log line, unlike a Unity player, which
        /// closes the application.
        /// </summary>
        public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is a fixed, assignable pair of fields here, unlike Unity, which reports
        /// the current display resolution through read-only properties.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    // The host's touches come as the mouse, so the touch list stays empty.
    public struct Touch
    {
        /// <summary>
        /// Only the position is kept here, unlike Unity's Touch, which also carries fingerId,
        /// phase, deltaPosition and other data.
        /// </summary>
        public Vector2 position;
    }

    public enum KeyCode
    {
        Escape = 27, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323,
    }

    /// <summary>Input as the host feeds it: Down and Up hold only for the frame they happen in.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
        static readonly List<Touch> Touches = new List<Touch>();
        public static Vector3 mousePosition;
        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetMouseButtonDown(int button) => Down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => Up.Contains(KeyCode.Mouse0 + button);

        /// <summary>Host side: press or release a key (KeyCode.Mouse0 for the mouse button / touch).</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && Held.Add(key)) Down.Add(key);
            else if (!pressed && Held.Remove(key)) Up.Add(key);
        }
        internal static void EndFrame() { Down.Clear(); Up.Clear(); }
        public static void Reset() { Held.Clear(); Down.Clear(); Up.Clear(); Touches.Clear(); mousePosition = Vector3.zero; }
    }

    // Attributes the scripts carry; the engine reads only RequireComponent.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t0, Type t1 = null, Type t2 = null) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
    }
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    /// <summary>
    /// The tooltip text is dropped here, unlike Unity, which keeps it in the attribute's tooltip
    /// field.
    /// </summary>
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// The range bounds are dropped here, unlike Unity, which keeps them in the attribute's min and
    /// max fields.
    /// </summary>
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// This enum has no members here, unlike Unity, which defines Off, On, TwoSided and
    /// ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode { }
}

namespace UnityEngine.Scripting.APIUpdating
{
    public sealed class MovedFromAttribute : Attribute { }
}
