// Stand-in for the Unity engine's player loop and its static services (Time, Input, Screen,
// Application, SceneManager). Host plays the engine: it runs the life cycle, coroutines, fixed
// steps and frames (ending each with Cinemachine's camera drive), and delivers the collision and
// trigger callbacks that a test or example asks for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> AllObjects = new List<GameObject>();
        internal static readonly List<Component> AllComponents = new List<Component>();
        internal static readonly List<Object> PendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float _fixedTime, _levelLoadTime;
        static string _pendingScene;
        static bool _quit;

        /// <summary>Exceptions thrown by the game's code during frames: logged, as Unity does, and kept.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Called after each physics step: the host's stand-in for contact solving.</summary>
        public static Action Contacts;

        /// <summary>Makes a template object (a prefab): no life cycle, not found by Find; Instantiate copies it.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { _isPrefab = true };

        /// <summary>Removes every object and listener and starts a new scene of the given name at time zero.</summary>
        public static void Reset(string sceneName = "Scene")
        {
            foreach (var g in AllObjects) g._destroyed = true;
            foreach (var c in AllComponents) c._destroyed = true;
            AllObjects.Clear();
            AllComponents.Clear();
            PendingDestroys.Clear();
            Coroutines.Clear();
            Exceptions.Clear();
            MoreMountains.Tools.MMEventManager.Clear();
            Contacts = null;
            Time.Reset();
            Input.Reset();
            Random.InitState(0);
            _fixedTime = _levelLoadTime = 0;
            _pendingScene = null;
            _quit = false;
            SceneManager._active = sceneName;
        }

        /// <summary>Advances one frame by the given real seconds.</summary>
        public static void Frame(float realSeconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = realSeconds;
            Time.realtimeSinceStartup += realSeconds;
            float frameTime = Time._time + realSeconds * Time.timeScale;
            RunStarts();
            // Fixed steps run with no cap on how many one frame may take, unlike Unity, whose
            // Time.maximumDeltaTime limits them; a frame of 1 second at the default 0.02 step runs
            // all 50 steps here.
            while (_fixedTime + Time.fixedDeltaTime <= frameTime + 1e-5f)
            {
                _fixedTime += Time.fixedDeltaTime;
                Time._time = _fixedTime;
                Time._inFixedStep = true;
                CallAll("FixedUpdate");
                foreach (var body in AllComponents.OfType<Rigidbody2D>().ToArray())
                    if (!body._destroyed && body.gameObject.activeInHierarchy) body.Step(Time.fixedDeltaTime);
                Contacts?.Invoke();
                ResumeCoroutines(true);
                Time._inFixedStep = false;
            }
            Time._time = frameTime;
            Time._deltaTime = realSeconds * Time.timeScale;
            RunStarts();
            CallAll("Update");
            ResumeCoroutines(false);
            CallAll("LateUpdate");
            Cinemachine.CinemachineVirtualCamera.DriveMainCamera();
            while (PendingDestroys.Count > 0)
            {
                var batch = PendingDestroys.ToArray();
                PendingDestroys.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            // A scene load here only destroys the root objects not kept on load and creates no new
            // content, so the new scene holds just the kept objects, where Unity loads the scene's
            // own objects.
            if (_pendingScene != null)
            {
                _pendingScene = null;
                foreach (var root in AllObjects.Where(g => g.transform.parent == null && !g._keptOnLoad).ToArray())
                    DestroyNow(root);
                _levelLoadTime = Time._time;
            }
            AllComponents.RemoveAll(c => c._destroyed);
            Input.EndFrame();
        }

        /// <summary>Sends a message (a collision or trigger callback) to every script on the object.</summary>
        public static void Send(GameObject target, string message, object argument)
        {
            if (!target.activeInHierarchy) return;
            foreach (var c in target._components.ToArray())
                if (c is MonoBehaviour && !c._destroyed)
                    Call(c, message, argument);
        }

        internal static float TimeSinceLevelLoad => Time._time - _levelLoadTime;

        internal static void LoadScene(string sceneName)
        {
            SceneManager._active = sceneName;
            _pendingScene = sceneName;
        }

        /// <summary>The player quits once: OnApplicationQuit is sent on the first call only, until Reset.</summary>
        internal static void Quit()
        {
            // Unlike a Unity player, which shuts down after OnApplicationQuit, nothing is disabled
            // or destroyed here and later frames still run.
            if (_quit) return;
            _quit = true;
            foreach (var c in AllComponents.ToArray())
                if (c is MonoBehaviour && !c._destroyed && c.gameObject.activeInHierarchy)
                    Call(c, "OnApplicationQuit");
        }

        internal static IEnumerable<Component> Live(Type type) =>
            AllComponents.Where(c => !c._destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToArray();

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                list.AddRange(list[i].transform._children.Select(t => t.gameObject));
            return list;
        }

        // ----- life cycle -----

        internal static void RefreshActivation(GameObject root)
        {
            foreach (var g in Subtree(root))
            {
                bool now = g.activeInHierarchy;
                if (now == g._wasActive) continue;
                g._wasActive = now;
                if (!now) Coroutines.RemoveAll(co => co.Owner.gameObject == g);
                foreach (var c in g._components.ToArray()) Activate(c);
            }
        }

        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || b._destroyed) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Call(b, "Awake");
            }
            bool enabled = active && b.enabled && !b._destroyed;
            if (enabled && !b._enableSent)
            {
                b._enableSent = true;
                Call(b, "OnEnable");
            }
            else if (!enabled && b._enableSent)
            {
                b._enableSent = false;
                Call(b, "OnDisable");
            }
        }

        static void RunStarts()
        {
            foreach (var c in AllComponents.ToArray())
                if (c is MonoBehaviour b && !b._startSent && b._awoken && !b._destroyed && b.isActiveAndEnabled)
                {
                    b._startSent = true;
                    Call(b, "Start");
                }
        }

        static void CallAll(string message)
        {
            foreach (var c in AllComponents.ToArray())
                if (c is MonoBehaviour b && b._startSent && !b._destroyed && b.isActiveAndEnabled)
                    Call(b, message);
        }

        static void DestroyNow(Object o)
        {
            if (o._destroyed) return;
            if (o is GameObject g)
            {
                foreach (var each in Subtree(g))
                {
                    foreach (var c in each._components.ToArray()) DestroyComponent(c);
                    each._destroyed = true;
                }
                g.transform.parent?._children.Remove(g.transform);
                AllObjects.RemoveAll(x => x._destroyed);
            }
            else if (o is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject._components.Remove(c);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b._enableSent) { b._enableSent = false; Call(b, "OnDisable"); }
                if (b._awoken) Call(b, "OnDestroy");
            }
            c._destroyed = true;
            Coroutines.RemoveAll(co => co.Owner == c);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argumentCount)
        {
            if (Methods.TryGetValue((type, name, argumentCount), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argumentCount);
            return Methods[(type, name, argumentCount)] = found;
        }

        static void Call(Component target, string message, params object[] arguments)
        {
            var method = FindMethod(target.GetType(), message, arguments.Length);
            if (method == null) return;
            try { method.Invoke(target, arguments); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        // ----- coroutines -----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            // Returns null silently for an inactive object, where Unity also logs an error.
            if (!owner.gameObject.activeInHierarchy) return null;
            var co = new Coroutine { Owner = owner, Name = name };
            co.Routines.Push(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.Frame = Time.frameCount;
            while (Coroutines.Contains(co))
            {
                if (co.Routines.Count == 0) { Coroutines.Remove(co); return; }
                var top = co.Routines.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); Coroutines.Remove(co); return; }
                if (!more) { co.Routines.Pop(); continue; }
                if (top.Current is IEnumerator nested) { co.Routines.Push(nested); continue; }
                co.Waiting = top.Current;
                if (co.Waiting is WaitForSeconds wait) co.Until = Time._time + wait.Seconds;
                if (co.Waiting is WaitForSecondsRealtime real) co.Until = Time.realtimeSinceStartup + real.Seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool fixedStep)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (!Coroutines.Contains(co)) continue;
                if (co.Owner._destroyed || !co.Owner.gameObject.activeInHierarchy) { Coroutines.Remove(co); continue; }
                bool ready = co.Waiting switch
                {
                    WaitForFixedUpdate _ => fixedStep,
                    WaitForSeconds _ => !fixedStep && Time._time >= co.Until - 1e-6f,
                    WaitForSecondsRealtime _ => !fixedStep && Time.realtimeSinceStartup >= co.Until - 1e-6f,
                    _ => !fixedStep && co.Frame < Time.frameCount,
                };
                if (ready) Step(co);
            }
        }

        // ----- prefabs and copies -----

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
            && IsSerializable(f.FieldType);

        /// <summary>
        /// Broader than Unity's serializer: any struct passes without [Serializable], and nested
        /// collections such as arrays of arrays or lists of lists pass, which Unity does not
        /// serialize.
        /// </summary>
        static bool IsSerializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && IsSerializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]))
            || (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)));

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>Gives null serialized fields the empty values Unity's serializer gives them.</summary>
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType) continue;
                object value = f.FieldType == typeof(string) ? ""
                    : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0)
                    : Activator.CreateInstance(f.FieldType, true);
                if (!(value is string) && !f.FieldType.IsArray && !(value is IList)) FillSerializedDefaults(value, depth + 1);
                f.SetValue(target, value);
            }
        }

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(source, null, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform))
                    foreach (var f in SerializedFields(c.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(c), map));
            copy.name = source.name + "(Clone)";
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            RefreshActivation(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, _activeSelf = source._activeSelf };
            if (source.transform is RectTransform)
            {
                var rect = new RectTransform { _gameObject = copy };
                copy.ReplaceTransform(rect);
                AllComponents.Add(rect);
            }
            var t = copy.transform;
            t._localPosition = source.transform._localPosition;
            t._localRotation = source.transform._localRotation;
            t._localScale = source.transform._localScale;
            if (parent != null) { t.RawParent(parent); }
            map[source] = copy;
            map[source.transform] = t;
            foreach (var c in source._components)
                if (!(c is Transform) && !c._destroyed)
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(n);
                    map[c] = n;
                }
            foreach (var child in source.transform._children.ToArray())
                if (!child._destroyed) CopyTree(child.gameObject, t, map);
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var copy = Activator.CreateInstance(type, true);
            foreach (var f in SerializedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
            return copy;
        }
    }

    public static class Time
    {
        internal static float _time, _deltaTime;
        internal static bool _inFixedStep;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time => _time;
        public static float deltaTime => _inFixedStep ? fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Advances only by the seconds passed to Host.Frame, not by the wall clock as in Unity,
        /// and is internal rather than public.
        /// </summary>
        internal static float realtimeSinceStartup { get; set; }
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad => Host.TimeSinceLevelLoad;

        internal static void Reset()
        {
            _time = _deltaTime = 0;
            _inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
        }
    }

    /// <summary>The input device, set by the host: named keys and buttons, axes, mouse buttons and position.</summary>
    public static class Input
    {
        static readonly HashSet<string> Held = new HashSet<string>(), HeldLastFrame = new HashSet<string>();
        static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }

        public static void SetKey(string name, bool held) { if (held) Held.Add(name); else Held.Remove(name); }
        public static void SetAxis(string name, float value) => Axes[name] = value;

        /// <summary>
        /// Unknown names give false or 0 here, where Unity throws an ArgumentException for key
        /// names it does not know and for buttons and axes not set up in its input settings.
        /// </summary>
        public static bool GetKey(string name) => Held.Contains(name);
        public static bool GetButton(string name) => Held.Contains(name);
        public static float GetAxis(string name) => Axes.TryGetValue(name, out var v) ? v : 0f;
        public static bool GetMouseButtonDown(int button) => Held.Contains("mouse " + button) && !HeldLastFrame.Contains("mouse " + button);

        internal static void EndFrame()
        {
            HeldLastFrame.Clear();
            HeldLastFrame.UnionWith(Held);
        }

        internal static void Reset()
        {
            Held.Clear();
            HeldLastFrame.Clear();
            Axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, where Unity reports the real window or screen size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        static string _persistentDataPath;

        /// <summary>
        /// Starts as a folder under the system temp path and can be set, where Unity's is read-only
        /// and derived from the project's company and product names.
        /// </summary>
        static Application() => persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Brirario");

        /// <summary>Where saves go, a folder made when the path is set, as Unity's always exists; the host may point it at another. Like Unity, no trailing separator.</summary>
        public static string persistentDataPath
        {
            get => _persistentDataPath;
            set { System.IO.Directory.CreateDirectory(value); _persistentDataPath = value; }
        }
        public static void Quit() => Host.Quit();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>
    /// Has no members, unlike Unity's, which offers isDone, progress and allowSceneActivation; the
    /// load it starts runs at the end of the frame just as LoadScene's does.
    /// </summary>
    public sealed class AsyncOperation { }

    public static class SceneManager
    {
        internal static string _active = "Scene";
        public static Scene GetActiveScene() => new Scene { name = _active };
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Host.LoadScene(sceneName);
            return new AsyncOperation();
        }
    }
}
