/*
 * Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
 * MonoBehaviour, Transform, RectTransform). Unity is the host and cannot run here: this holds the
 * objects, their hierarchy and their lifecycle with Unity's meaning, and draws nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int sIdGen;
        internal readonly int mId = ++sIdGen;
        internal bool mDestroyed;
        string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.mDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) { return IsNull(a) && IsNull(b); }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other == null) { return mDestroyed; }
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return mId; }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go)
            {
                return (T)(object)EngineHost.Clone(go, out _);
            }
            var component = (Component)(object)original;
            EngineHost.Clone(component.gameObject, out var map);
            return (T)map[component];
        }

        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }

        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        /// <summary>
        /// In this stub a component or child object marks its whole root to be kept, whereas
        /// Unity's DontDestroyOnLoad works only on root objects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) { go.transform.root.gameObject.mKeep = true; }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal readonly bool mIsAsset = EngineHost.sBuildingAsset;
        internal bool mActiveSelf = true;
        internal bool mKeep;
        Transform mTransform;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mTransform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(mTransform);
            if (!mIsAsset) { EngineHost.sObjects.Add(this); }
            foreach (var type in components)
            {
                if (type != typeof(RectTransform)) { AddComponent(type); }
            }
        }

        public Transform transform { get { return mTransform; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) { return; }
            bool was = activeInHierarchy;
            mActiveSelf = value;
            if (was != activeInHierarchy) { EngineHost.OnActiveChanged(this, !was); }
        }

        void Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!mIsAsset) { EngineHost.OnAdded(c); }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in mComponents) { if (c is T t) { return t; } }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in mComponents) { if (type.IsInstanceOfType(c)) { return c; } }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in mComponents) { if (c is T t) { list.Add(t); } }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) { return default(T); }
            T found = GetComponent<T>();
            if (found != null) { return found; }
            foreach (var child in mTransform.mChildren)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) { return found; }
            }
            return default(T);
        }

        /// <summary>
        /// Unlike Unity's default GetComponentInParent, which finds components only on active
        /// objects, this stub searches inactive objects too.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = mTransform; t != null; t = t.mParent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) { return found; }
            }
            return default(T);
        }

        /// <summary>
        /// Compares only the whole name, whereas Unity's GameObject.Find also treats a name
        /// containing '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.sObjects)
            {
                if (go.name == name && go.activeInHierarchy) { return go; }
            }
            return null;
        }

        internal void SendMessage(string methodName, object value)
        {
            foreach (var c in mComponents.ToArray())
            {
                if (c is MonoBehaviour mb) { EngineHost.Call(mb, methodName, value); }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public string tag { get { return mGameObject.tag; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool mEnabled = true;

        internal bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) { return; }
                mEnabled = value;
                if (this is MonoBehaviour mb && mGameObject.activeInHierarchy)
                {
                    if (value) { EngineHost.Activate(mb); } else { EngineHost.Deactivate(mb); }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal bool mOnEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
    }

    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return mParent; } set { SetParent(value); } }

        internal Transform root { get { return mParent == null ? this : mParent.root; } }

        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return mChildren[index]; }

        Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (var p = mParent; p != null; p = p.mParent) { s = Vector3.Scale(s, p.localScale); }
                return s;
            }
        }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.position + mParent.rotation * Vector3.Scale(mParent.lossyScale, localPosition); }
            set { localPosition = mParent == null ? value : Vector3.Divide(Quaternion.Inverse(mParent.rotation) * (value - mParent.position), mParent.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (mParent != null) { mParent.mChildren.Remove(this); }
            mParent = (object)p == null ? null : p;
            if (mParent != null) { mParent.mChildren.Add(this); }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = mParent == null ? scale : Vector3.Divide(scale, mParent.lossyScale);
            }
            if (was != gameObject.activeInHierarchy) { EngineHost.OnActiveChanged(gameObject, !was); }
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }
}
