/*
 * Stand-in for Unity's player loop and its static services (Time, Input, Application, Screen,
 * SceneManager, coroutines). Unity is the host and cannot run here: EngineHost is the handle the
 * example host and the tests drive it with. Time is simulated and advances only when a frame runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<Component> sComponents = new List<Component>();
        internal static bool sBuildingAsset;
        internal static int sFrame;

        static int sDefer;
        static readonly List<MonoBehaviour> sDeferred = new List<MonoBehaviour>();
        static readonly List<Object> sToDestroy = new List<Object>();
        static readonly List<Action> sLater = new List<Action>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> sPrefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
        static HashSet<long> sTouching = new HashSet<long>();
        internal static string sPendingScene;

        /// <summary>Registers the code that builds a scene's objects, as the scene file would hold them.</summary>
        public static void RegisterScene(string name, Action build) { sScenes[name] = build; }

        /// <summary>Registers the code that builds a prefab; Resources loads it under this path.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { sPrefabBuilders[path] = build; }

        /// <summary>Every live scene object, for the host's commands.</summary>
        public static List<GameObject> objects { get { return new List<GameObject>(sObjects); } }

        public static bool quit { get { return Application.sQuit; } }

        /// <summary>Feeds a key that Input reports as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.sDown.Add(key); }

        /// <summary>A new world: objects, coroutines, scenes, prefabs, time and input are cleared.</summary>
        public static void Reset()
        {
            foreach (var go in sObjects) { go.mDestroyed = true; }
            foreach (var c in sComponents) { c.mDestroyed = true; }
            sObjects.Clear(); sComponents.Clear(); sDeferred.Clear(); sToDestroy.Clear();
            sLater.Clear(); sCoroutines.Clear(); sScenes.Clear(); sPrefabBuilders.Clear();
            sAssets.Clear(); sTouching.Clear(); Input.sDown.Clear();
            sDefer = 0; sFrame = 0; sPendingScene = null; Application.sQuit = false;
            Time.Reset();
        }

        /// <summary>Runs frames of dt seconds until the given simulated time has passed.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-4f && !quit; t += dt) { Frame(dt); }
        }

        public static void Frame(float dt = 1f / 30f)
        {
            if (quit) { return; }
            sFrame++;
            var later = sLater.ToArray();
            sLater.Clear();
            foreach (var action in later) { action(); }
            if (sPendingScene != null) { LoadSceneNow(); }

            Time.sDeltaTime = dt;
            Time.sTime += Time.sDeltaTime;
            RunStarts();
            while (Time.sFixedTime + Time.fixedDeltaTime <= Time.sTime + 1e-5f)
            {
                Time.sFixedTime += Time.fixedDeltaTime;
                Time.sInFixed = true;
                CallAll("FixedUpdate");
                Triggers();
                Time.sInFixed = false;
            }
            RunStarts();
            CallAll("Update");
            StepCoroutines();
            var doomed = sToDestroy.ToArray();
            sToDestroy.Clear();
            foreach (var obj in doomed) { DestroyNow(obj); }
            Input.sDown.Clear();
        }

        /// <summary>Runs an action at the start of the next frame, as a native answer arrives.</summary>
        internal static void Later(Action action) { sLater.Add(action); }

        #region lifecycle
        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            var method = FindMethod(mb.GetType(), name, args.Length);
            if (method == null) { return null; }
            try
            {
                return method.Invoke(mb, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            if (sMethods.TryGetValue(key, out var found)) { return found; }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && (count == argCount || (count == 0 && argCount == 1))) { found = m; break; }
                }
            }
            sMethods[key] = found;
            return found;
        }

        static bool Alive(MonoBehaviour mb)
        {
            return !mb.mDestroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void CallAll(string name)
        {
            foreach (var c in sComponents.ToArray())
            {
                if (c is MonoBehaviour mb && mb.mStarted && Alive(mb)) { Call(mb, name); }
            }
        }

        static void RunStarts()
        {
            foreach (var c in sComponents.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.mStarted && mb.mAwoken && Alive(mb))
                {
                    mb.mStarted = true;
                    if (Call(mb, "Start") is IEnumerator routine) { StartCoroutine(mb, routine); }
                }
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.mAwoken)
            {
                mb.mAwoken = true;
                Call(mb, "Awake");
            }
            if (!mb.mOnEnabled && Alive(mb))
            {
                mb.mOnEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (mb.mOnEnabled)
            {
                mb.mOnEnabled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void OnAdded(Component c)
        {
            sComponents.Add(c);
            if (c is MonoBehaviour mb)
            {
                if (sDefer > 0) { sDeferred.Add(mb); }
                else if (mb.gameObject.activeInHierarchy) { Activate(mb); }
            }
        }

        static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.mChildren.ToArray()) { Subtree(child.gameObject, list); }
        }

        static List<GameObject> Subtree(GameObject go)
        {
            var objects = new List<GameObject>();
            Subtree(go, objects);
            return objects;
        }

        static List<MonoBehaviour> Behaviours(List<GameObject> objects)
        {
            var list = new List<MonoBehaviour>();
            foreach (var o in objects)
            {
                foreach (var c in o.mComponents) { if (c is MonoBehaviour mb) { list.Add(mb); } }
            }
            return list;
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            if (go.mIsAsset || sDefer > 0) { return; }
            foreach (var mb in Behaviours(Subtree(go)))
            {
                if (mb.mDestroyed) { continue; }
                if (active) { Activate(mb); } else { Deactivate(mb); }
            }
        }

        static void EndDefer()
        {
            if (--sDefer > 0) { return; }
            var list = sDeferred.ToArray();
            sDeferred.Clear();
            foreach (var mb in list)
            {
                if (!mb.mDestroyed && mb.gameObject.activeInHierarchy) { Activate(mb); }
            }
        }
        #endregion

        #region create and destroy
        internal static GameObject BuildAsset(Func<GameObject> build)
        {
            sBuildingAsset = true;
            try { return build(); }
            finally { sBuildingAsset = false; }
        }

        /// <summary>
        /// Clones a hierarchy as Unity's Instantiate does: serialized fields (public or
        /// [SerializeField]) are copied, and those that point inside the original point at the clone.
        /// </summary>
        internal static GameObject Clone(GameObject original, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            sDefer++;
            try
            {
                var root = CloneTree(original, null, map);
                root.name = original.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform)) { CopyFields(c, pair.Value, typeof(Component), map); }
                }
                return root;
            }
            finally { EndDefer(); }
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var src = source.transform;
            var go = src is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.tag = source.tag;
            go.mActiveSelf = source.mActiveSelf;
            var t = go.transform;
            map[source] = go;
            map[src] = t;
            t.localPosition = src.localPosition;
            t.localRotation = src.localRotation;
            t.localScale = src.localScale;
            if (src is RectTransform rs && t is RectTransform rt)
            {
                rt.offsetMin = rs.offsetMin;
                rt.offsetMax = rs.offsetMax;
            }
            if (parent != null)
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            foreach (var c in source.mComponents)
            {
                if (!(c is Transform)) { map[c] = go.AddComponent(c.GetType()); }
            }
            foreach (var child in src.mChildren) { CloneTree(child.gameObject, t, map); }
            return go;
        }

        static void CopyFields(object src, object dst, Type stop, Dictionary<object, object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = src.GetType(); type != null && type != stop; type = type.BaseType)
            {
                foreach (var f in type.GetFields(flags))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (serialized && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) { return null; }
            if (value is Object o) { return map.TryGetValue(o, out var mapped) ? mapped : o; }
            var type = value.GetType();
            if (type.IsValueType || value is string) { return value; }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { copy.SetValue(CopyValue(array.GetValue(i), map), i); }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) { copy.Add(CopyValue(item, map)); }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, typeof(object), map);
                return copy;
            }
            // Any other reference object is handed over as the same instance, so the original and
            // the clone share it. Unity does not serialize a field of a class without
            // [Serializable], so in Unity the clone keeps its own initial value for such a field.
            return value;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !sToDestroy.Contains(obj)) { sToDestroy.Add(obj); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) { return; }
            if (obj is GameObject go)
            {
                var objects = Subtree(go);
                var behaviours = Behaviours(objects);
                foreach (var mb in behaviours) { Deactivate(mb); }
                foreach (var mb in behaviours) { if (mb.mAwoken) { Call(mb, "OnDestroy"); } }
                foreach (var o in objects)
                {
                    foreach (var c in o.mComponents) { c.mDestroyed = true; sComponents.Remove(c); }
                    o.mDestroyed = true;
                    sObjects.Remove(o);
                }
                var parent = go.transform.mParent;
                if (parent != null) { parent.mChildren.Remove(go.transform); }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb);
                    if (mb.mAwoken) { Call(mb, "OnDestroy"); }
                }
                // Unity refuses to destroy a Transform and logs an error. This branch has no such
                // check: it just marks the Transform destroyed and drops it from the lists.
                c.mDestroyed = true;
                sComponents.Remove(c);
                c.gameObject.mComponents.Remove(c);
            }
            else
            {
                obj.mDestroyed = true;
            }
        }
        #endregion

        #region scenes
        static void LoadSceneNow()
        {
            string name = sPendingScene;
            sPendingScene = null;
            foreach (var go in sObjects.ToArray())
            {
                if (go.transform.mParent == null && !go.mKeep) { DestroyNow(go); }
            }
            if (!sScenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded");
                return;
            }
            sDefer++;
            try { build(); }
            finally { EndDefer(); }
        }
        #endregion

        #region physics 2D
        /// <summary>
        /// Every pair of enabled circle colliders on active objects is tested here, with no
        /// isTrigger or Rigidbody2D condition. Only OnTriggerEnter2D is sent, on the first fixed
        /// step a pair overlaps. Unity needs a trigger collider and a Rigidbody2D for these
        /// messages, and it also sends OnTriggerStay2D and OnTriggerExit2D.
        /// </summary>
        static void Triggers()
        {
            var colliders = new List<CircleCollider2D>();
            foreach (var c in sComponents)
            {
                if (c is CircleCollider2D col && col.enabled && col.gameObject.activeInHierarchy) { colliders.Add(col); }
            }
            var touching = new HashSet<long>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    Vector3 d = a.transform.position - b.transform.position;
                    // Overlap is measured in x and y against the plain sum of the radii. Transform
                    // scale doesn't enlarge a circle here as it does in Unity.
                    if (new Vector2(d.x, d.y).magnitude > a.radius + b.radius) { continue; }
                    long key = ((long)Math.Min(a.mId, b.mId) << 32) | (uint)Math.Max(a.mId, b.mId);
                    touching.Add(key);
                    if (sTouching.Contains(key)) { continue; }
                    a.gameObject.SendMessage("OnTriggerEnter2D", b);
                    b.gameObject.SendMessage("OnTriggerEnter2D", a);
                }
            }
            sTouching = touching;
        }
        #endregion

        #region coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            sCoroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                var top = co.mStack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.mDone = true;
                    return;
                }
                if (!more)
                {
                    co.mStack.Pop();
                    if (co.mStack.Count == 0) { co.mDone = true; return; }
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.mStack.Push(nested); continue; }
                co.mWait = top.Current;
                co.mFrame = sFrame;
                if (co.mWait is WaitForSeconds w) { co.mUntil = Time.time + w.mSeconds; }
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.mWait)
            {
                case WaitForSeconds _: return Time.time >= co.mUntil - 1e-5f;
                case Coroutine other: return other.mDone;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                default: return sFrame > co.mFrame;
            }
        }

        static void StepCoroutines()
        {
            foreach (var co in sCoroutines.ToArray())
            {
                if (!co.mDone && (co.mOwner == null || !co.mOwner.gameObject.activeInHierarchy)) { co.mDone = true; }
                if (!co.mDone && Ready(co)) { Step(co); }
                if (co.mDone) { sCoroutines.Remove(co); }
            }
        }
        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal int mFrame;
        internal float mUntil;
        internal bool mDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mStack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int mFrame = EngineHost.sFrame;
        /// <summary>
        /// isDone turns true once any frame has passed since the operation was created, with no
        /// real work behind it. Unity's AsyncOperation exposes isDone publicly and tracks the
        /// actual load.
        /// </summary>
        internal bool isDone { get { return EngineHost.sFrame > mFrame; } }
    }

    public static class Time
    {
        internal static float sTime, sFixedTime, sDeltaTime;
        internal static bool sInFixed;

        public static float time { get { return sTime; } }
        public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDeltaTime; } }
        public static float unscaledDeltaTime { get { return sDeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            sTime = sFixedTime = sDeltaTime = 0f;
            sInFixed = false;
            fixedDeltaTime = 0.02f;
        }
    }

    /// <summary>
    /// Only None and Escape exist in this stub, with Unity's values. Unity's KeyCode holds every
    /// key and button.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// These start at a fixed 1080 by 1920 here. Unity reports the real window or device size.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        /// <summary>
        /// The fullscreen argument is ignored in this stub, while Unity applies it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        internal static bool sQuit;

        /// <summary>
        /// This gives the program's own base folder. Unity points dataPath at the game's data
        /// folder.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>
        /// Here Quit calls OnApplicationQuit at once on each awoken behaviour, writes a line to the
        /// console and sets a flag that makes every later frame do nothing. Unity ends the player
        /// instead.
        /// </summary>
        public static void Quit()
        {
            if (sQuit) { return; }
            foreach (var c in EngineHost.sComponents.ToArray())
            {
                if (c is MonoBehaviour mb && mb.mAwoken) { EngineHost.Call(mb, "OnApplicationQuit"); }
            }
            Console.WriteLine("[Application] Quit");
            sQuit = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads on the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) { EngineHost.sPendingScene = sceneName; }
    }
}
