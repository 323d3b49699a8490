/*
 * Stand-in for Unity's assets and services: Resources, ResourceRequest, WWW, Sprite, AudioClip,
 * AudioSource, Animation, ScriptableObject, PlayerPrefs, JsonUtility, Debug and the attributes the
 * scripts use. Unity is the host and cannot run here. Prefabs are the host's (EngineHost.RegisterPrefab);
 * a Sprite or AudioClip path gives a blank placeholder named after it, since the art is missing.
 * Nothing is drawn or heard: what plays is printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (EngineHost.sPrefabBuilders.TryGetValue(path, out var build))
            {
                if (!EngineHost.sAssets.TryGetValue(path, out var prefab))
                {
                    prefab = EngineHost.BuildAsset(build);
                    EngineHost.sAssets[path] = prefab;
                }
                var go = (GameObject)prefab;
                return typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : go;
            }
            if (systemTypeInstance != typeof(Sprite) && systemTypeInstance != typeof(AudioClip)) { return null; }
            string key = systemTypeInstance.Name + ":" + path;
            if (!EngineHost.sAssets.TryGetValue(key, out var asset))
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance);
                asset.name = Path.GetFileName(path);
                EngineHost.sAssets[key] = asset;
            }
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The stub loads at once while the request is made, whereas Unity loads in the
            // background.
            return new ResourceRequest { asset = Load(path, type) };
        }

        /// <summary>
        /// The stub only drops the asset from the cache, so the next Load builds a new object.
        /// Unity frees the asset's memory instead.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in new List<KeyValuePair<string, Object>>(EngineHost.sAssets))
            {
                if (ReferenceEquals(pair.Value, assetToUnload)) { EngineHost.sAssets.Remove(pair.Key); }
            }
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Reads a local file; done on the frame after it is made.</summary>
    public sealed class WWW : IDisposable
    {
        readonly int mFrame = EngineHost.sFrame;

        public WWW(string url)
        {
            try { text = File.ReadAllText(url); }
            catch (Exception e)
            {
                text = "";
                Debug.LogError("WWW " + url + ": " + e.Message);
            }
        }

        public string text { get; private set; }
        internal bool isDone { get { return EngineHost.sFrame > mFrame; } }

        /// <summary>The file is read whole when made, so nothing is left to release.</summary>
        public void Dispose() { }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class ScriptableObject : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public void Play()
        {
            Console.WriteLine("[AudioSource] Play {0} volume {1}{2}", clip?.name, volume, loop ? " loop" : "");
        }

        /// <summary>
        /// The stub's Stop does nothing, whereas Unity's Stop halts the source's playback.
        /// </summary>
        public void Stop() { }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Console.WriteLine("[AudioSource] PlayOneShot {0} volume {1}", clip?.name, volume * volumeScale);
        }
    }

    public sealed class Animation : Behaviour
    {
        /// <summary>
        /// The stub always returns true, whereas Unity returns false when the animation cannot be
        /// played.
        /// </summary>
        public bool Play(string animation)
        {
            Console.WriteLine("[Animation] Play {0} on {1}", animation, name);
            return true;
        }
    }

    /// <summary>Kept in a JSON file, written on each change, at the path in UNITY_PLAYERPREFS.</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static string sPath;
        static Store sStore;

        static Store store
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                if (string.IsNullOrEmpty(path)) { path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"); }
                if (sStore == null || path != sPath)
                {
                    sPath = path;
                    sStore = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return sStore;
            }
        }

        public static bool HasKey(string key)
        {
            var s = store;
            return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0) { return store.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return store.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return store.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { store.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { store.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { store.strings[key] = value; Save(); }

        public static void Save() { var s = store; File.WriteAllText(sPath, JsonSerializer.Serialize(s)); }
    }

    /// <summary>Public fields and nested serializable classes and lists, handed on to System.Text.Json.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions sPlain = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions sPretty = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Unlike Unity's JsonUtility, System.Text.Json here also writes public properties, not
        /// only fields.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) { return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? sPretty : sPlain); }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, sPlain); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("[Exception] " + exception); }
        public static void LogWarningFormat(string format, params object[] args) { Console.WriteLine("[Warning] " + string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Console.WriteLine("[Error] " + string.Format(format, args)); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}
