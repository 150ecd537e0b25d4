// Stand-in for Unity's player loop: the objects of the running scenes, the life cycle in component
// order (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke,
// SendMessage, deferred Destroy, scene loading and frames. The host calls Engine.Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine keeps static lists of live and root objects, pending destroys, Invoke timers and
    /// registered scenes, and finds behaviours' message methods through cached reflection. Objects
    /// created inside Build are held in a shared list and get Awake and OnEnable together when the
    /// outermost Build ends. Each Frame advances a fixed step, starts new behaviours, steps
    /// physics, then runs FixedUpdate, Update, coroutines, timers, LateUpdate and OnGUI. It ends
    /// with deferred destroys and any requested scene load.
    /// </summary>
    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int yieldFrame, waitOrder;
        internal bool done;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Before a load finishes, progress reads 0.9 at once and never climbs, unlike Unity, where
        /// it rises from 0 during loading.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0.9f; } }
    }

    public static class Engine
    {
        class Timer { public MonoBehaviour owner; public string method; public float at, rate; }

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static string pendingScene;
        static float fixedTime;
        static AsyncOperation pendingOp;
        static int building;
        static readonly List<Component> awaiting = new List<Component>();

        public static string LoadedScene { get; private set; } = "";
        public static int LoadedSceneIndex { get { return sceneOrder.IndexOf(LoadedScene); } }
        public static bool QuitRequested { get; internal set; }
        public const float FrameTime = 1f / 30f;

        // --- registry ---
        internal static void Register(GameObject go) { all.Add(go); roots.Add(go); }
        internal static void AddRoot(GameObject go) { if (!go.isAsset && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static IEnumerable<GameObject> Roots() { return roots.Where(g => !g.destroyed).ToList(); }
        internal static IEnumerable<GameObject> AllObjects() { return all.Where(g => !g.destroyed && !g.isAsset).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type t)
        {
            if (t == typeof(GameObject) || t.IsSubclassOf(typeof(GameObject)))
                return AllObjects().Where(g => g.activeInHierarchy).Cast<Object>();
            return AllObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.Live()).Where(t.IsInstanceOfType).Cast<Object>();
        }

        /// <summary>Marks a GameObject as an asset (a prefab template): no life cycle, not found by lookups.</summary>
        public static void MakeAsset(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isAsset = true;
                all.Remove(t.gameObject);
                roots.Remove(t.gameObject);
            }
        }

        /// <summary>Objects created inside run their Awake/OnEnable together at the end, as a scene or a prefab does.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally
            {
                if (--building == 0)
                {
                    List<Component> list = awaiting.ToList();
                    awaiting.Clear();
                    foreach (Component c in list) if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
                }
            }
        }

        /// <summary>
        /// Gives every inspector field of an engine type that nothing set a blank placeholder: a child
        /// object named after the field, holding that component (or art of that type).
        /// </summary>
        public static void FillPlaceholders(Component c)
        {
            if (c.GetType().Assembly == typeof(Engine).Assembly) return;
            SerializedDefaults(c);
            for (Type k = c.GetType(); k != null && k.Assembly != typeof(Engine).Assembly; k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type t = f.FieldType;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(HideInInspector), false)
                        || f.IsNotSerialized || t.Assembly != typeof(Engine).Assembly || !typeof(Object).IsAssignableFrom(t)
                        || t.IsAbstract || t == typeof(Object) || !ReferenceEquals(f.GetValue(c), null)
                        || Resources.Nulls.Contains(Tuple.Create((object)c, f))) continue;
                    if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                    {
                        GameObject go = new GameObject(f.Name);
                        if (c.gameObject.isAsset) MakeAsset(go);
                        go.transform.SetParent(c.transform, false);
                        f.SetValue(c, t == typeof(GameObject) ? (object)go : typeof(Transform).IsAssignableFrom(t) ? go.transform : go.AddComponent(t));
                    }
                    else f.SetValue(c, Resources.Placeholder(t, f.Name));
                }
        }

        /// <summary>
        /// What Unity's serializer gives the fields it keeps: an empty string, array or list, and a
        /// new instance of a serializable class, never null.
        /// </summary>
        public static void SerializedDefaults(object o)
        {
            for (Type k = o.GetType(); k != null && k.Assembly != typeof(Engine).Assembly; k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type t = f.FieldType;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized || f.GetValue(o) != null) continue;
                    if (t == typeof(string)) f.SetValue(o, "");
                    else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                    else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && !t.IsAbstract && t != k)
                    {
                        object v = Activator.CreateInstance(t);
                        f.SetValue(o, v);
                        SerializedDefaults(v);
                    }
                }
        }

        // --- life cycle ---
        internal static MethodInfo FindMethod(Type t, string name)
        {
            var key = Tuple.Create(t, name);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type k = t; k != null && m == null; k = k.BaseType)
                    m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methods[key] = m;
            }
            return m;
        }

        internal static object Call(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            object[] a = m.GetParameters().Length == 0 ? new object[0] : new[] { args.Length > 0 ? args[0] : null };
            try
            {
                object r = m.Invoke(c, a);
                if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, null);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (building > 0) { awaiting.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledFlag && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                if (t.gameObject != go && !t.gameObject.activeSelfFlag) continue;
                foreach (Component c in t.gameObject.Live().ToList())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    if (active) { if (building > 0) awaiting.Add(mb); else Wake(mb); }
                    else
                    {
                        if (mb.enabledFlag && mb.awoken) Call(mb, "OnDisable");
                        StopCoroutines(mb, x => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null) return;
            if (enabled) Wake(mb);
            else if (mb.awoken) Call(mb, "OnDisable");
        }

        // --- messages ---
        internal static bool Send(GameObject go, string method, object value)
        {
            bool any = false;
            foreach (Component c in go.Live().ToList())
            {
                if (!(c is MonoBehaviour) || FindMethod(c.GetType(), method) == null) continue;
                any = true;
                Call(c, method, value);
            }
            return any;
        }

        // --- coroutines ---
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = name };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            owner.coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in owner.coroutines.Where(which).ToList()) { c.done = true; owner.coroutines.Remove(c); }
        }

        static void Step(Coroutine co)
        {
            co.waitingFor = null;
            while (!co.done && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.stack.Clear(); break; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds) { co.waitingFor = Time.time + ((WaitForSeconds)y).seconds; co.waitOrder = ++waits; }
                else co.waitingFor = y;
                return;
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= co.yieldFrame) return false;
            if (w is float) return Time.time >= (float)w;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        static int waits;
        static void RunCoroutines(bool endOfFrame)
        {
            List<Coroutine> all = AllObjects().SelectMany(go => go.Live().OfType<MonoBehaviour>().ToList()).SelectMany(mb => mb.coroutines.ToList()).ToList();
            // Waits for seconds end in the order of their end time, the first begun first, as Unity's
            // delayed calls do, whatever objects they run on; the others keep their places.
            Queue<Coroutine> timed = new Queue<Coroutine>(all.Where(c => c.waitingFor is float).OrderBy(c => (float)c.waitingFor).ThenBy(c => c.waitOrder));
            foreach (Coroutine co in all.Select(c => c.waitingFor is float ? timed.Dequeue() : c).ToList())
                if (!co.done && !co.owner.destroyed && Ready(co, endOfFrame)) Step(co);
        }

        // --- Invoke ---
        internal static void Invoke(MonoBehaviour mb, string method, float delay, float rate)
        {
            timers.Add(new Timer { owner = mb, method = method, at = Time.time + delay, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            timers.RemoveAll(t => t.owner == (object)mb && (method == null || t.method == method));
        }
        static void RunTimers()
        {
            foreach (Timer t in timers.ToList())
            {
                if (t.owner.destroyed) { timers.Remove(t); continue; }
                if (Time.time < t.at || !timers.Contains(t)) continue;
                if (t.rate >= 0) t.at += Math.Max(t.rate, FrameTime); else timers.Remove(t);
                if (t.owner.gameObject.activeInHierarchy || t.rate < 0) Call(t.owner, t.method);
            }
        }

        // --- Instantiate / Destroy ---
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject)
            {
                // MemberwiseClone is shallow, so the copy shares its arrays, lists and nested
                // objects with the original, unlike Unity, which copies serialized data deeply.
                Object so = (Object)Clone(original);
                so.name = original.name + "(Clone)";
                return so;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = CopyTree(src, null, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Value is Component && !(pair.Value is Transform)) Remap(pair.Value, map);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
                if (!position.HasValue && src.transform.parent != null && !src.isAsset) copy.transform.SetParent(src.transform.parent, false);
            });
            return original is GameObject ? (Object)copy : (Object)map[original];
        }

        static object Clone(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag; go.layer = src.layer; go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            Transform t = go.transform, st = src.transform;
            map[st] = t;
            if (parent != null) t.SetParent(parent, false);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            RectTransform rt = t as RectTransform, srt = st as RectTransform;
            if (rt != null && srt != null) { rt.anchoredPosition = srt.anchoredPosition; rt.sizeDelta = srt.sizeDelta; }
            foreach (Component c in src.Live().Skip(1))
            {
                // This copies every field, serialized or not, whereas Unity's Instantiate copies
                // only serialized fields. Remap later replaces arrays and lists of Objects, so any
                // other array or list field stays shared between the original and the copy, unlike
                // Unity.
                Component cc = (Component)Clone(c);
                cc.ResetCopy();
                cc.gameObject = go;
                cc.destroyed = false;
                map[c] = cc;
                go.components.Add(cc);
                ComponentAdded(cc);
            }
            foreach (Transform child in st.children.ToList()) CopyTree(child.gameObject, t, map);
            return go;
        }

        static void Remap(object target, Dictionary<object, object> map)
        {
            for (Type k = target.GetType(); k != null && k != typeof(Component); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.DeclaringType.Assembly == typeof(Engine).Assembly && f.Name.StartsWith("<")) continue;
                    object v = f.GetValue(target);
                    if (v == null) continue;
                    object m;
                    if (v is Object) { if (map.TryGetValue(v, out m)) f.SetValue(target, m); }
                    else if (v is Array && typeof(Object).IsAssignableFrom(v.GetType().GetElementType()))
                    {
                        Array a = (Array)((Array)v).Clone();
                        for (int i = 0; i < a.Length; i++)
                            if (a.GetValue(i) != null && map.TryGetValue(a.GetValue(i), out m)) a.SetValue(m, i);
                        f.SetValue(target, a);
                    }
                    else if (v is IList && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                    {
                        IList l = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in (IList)v) l.Add(e != null && map.TryGetValue(e, out m) ? m : e);
                        f.SetValue(target, l);
                    }
                }
        }

        internal static void Destroy(Object o, bool now)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (!now) { if (!toDestroy.Contains(o)) toDestroy.Add(o); return; }
            GameObject go = o as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                Transform[] tree = go.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in tree.Reverse())
                    foreach (Component c in t.gameObject.Live().ToList()) DestroyComponent(c, false);
                foreach (Transform t in tree) { t.gameObject.destroyed = true; all.Remove(t.gameObject); }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                return;
            }
            if (o is Component) DestroyComponent((Component)o, true);
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c, bool alone)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (alone && mb.awoken && mb.enabledFlag && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
            }
            c.destroyed = true;
        }

        // --- scenes ---
        /// <summary>Registers a scene: its name, its place in the build order, and the code that builds it.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; if (!sceneOrder.Contains(name)) sceneOrder.Add(name); }
        internal static string SceneName(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null; }

        internal static AsyncOperation RequestScene(string name)
        {
            if (name == null || !scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return new AsyncOperation { isDone = true }; }
            pendingScene = name;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        /// <summary>Unloads the scene's objects (not those kept with DontDestroyOnLoad) and builds the named scene.</summary>
        public static void LoadSceneNow(string name)
        {
            foreach (GameObject go in Roots()) if (!go.keepOnLoad) Destroy(go, true);
            LoadedScene = name;
            Build(scenes[name]);
            foreach (GameObject go in Roots()) Send(go, "OnLevelWasLoaded", LoadedSceneIndex);
        }

        // --- the frame ---
        /// <summary>Runs one frame of 1/30 s.</summary>
        public static void Frame()
        {
            // Every frame is exactly FrameTime long, unlike Unity, where deltaTime follows the
            // real time the previous frame took.
            Time.Advance(FrameTime);
            Input.BeginFrame();
            List<MonoBehaviour> live = AllObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.Live().OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && mb.awoken && mb.enabledFlag && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
            // Trigger messages come after Start, as in Unity's physics step.
            Physics.Step();
            // FixedUpdate once per Time.fixedDeltaTime of game time this frame covers; Time.deltaTime is that step inside it.
            float frameDelta = Time.deltaTime;
            // Physics is stepped once per frame, before all the FixedUpdate calls, unlike Unity,
            // which steps physics and sends trigger messages after each FixedUpdate.
            for (fixedTime += frameDelta; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                CallRunning(live, "FixedUpdate");
            }
            Time.deltaTime = frameDelta;
            CallRunning(live, "Update");
            RunCoroutines(false);
            RunTimers();
            CallRunning(live, "LateUpdate");
            GUI.RunOnGUI(live);
            RunCoroutines(true);
            foreach (Object o in toDestroy.ToList()) Destroy(o, true);
            toDestroy.Clear();
            if (pendingScene != null)
            {
                string name = pendingScene; AsyncOperation op = pendingOp;
                pendingScene = null; pendingOp = null;
                LoadSceneNow(name);
                op.isDone = true;
            }
        }

        /// <summary>Calls a per-frame message on each of those behaviours that has started and is still enabled and active.</summary>
        internal static void CallRunning(List<MonoBehaviour> live, string method)
        {
            foreach (MonoBehaviour mb in live)
                if (mb.started && mb.enabledFlag && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, method);
        }

        /// <summary>Sends a Unity message (OnApplicationPause, OnApplicationQuit…) to every active object.</summary>
        public static void Broadcast(string message, object value)
        {
            foreach (GameObject go in AllObjects().Where(g => g.activeInHierarchy)) Send(go, message, value);
        }
    }
}
