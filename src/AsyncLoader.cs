/*
 * Loads assets from Resources asynchronously and hands each result to a callback. The static Load
 * methods lazily create one scene-persistent AsyncLoader object and run every load as a coroutine
 * on it, because static code can't start coroutines itself. Once the application starts quitting,
 * no object is created and requests are dropped.
 */
using System.Collections;
using System;
using UnityEngine;

public class AsyncLoader : MonoBehaviour
{

    private static AsyncLoader instance;
    /// <summary>
    /// Set in OnApplicationQuit so GetInstance won't create a new object during shutdown.
    /// </summary>
    private static bool mQuited = false;

    public static void Load<T>(string path, Action<T> callback) where T : UnityEngine.Object
    {
        // An empty path or a null callback is ignored, so the callback never runs.
        if (string.IsNullOrEmpty(path) || callback == null)
        {
            return;
        }
        AsyncLoader scb = GetInstance();
        if (scb == null)
        {
            return;
        }
        scb.StartCoroutine(scb.LoadInternal<T>(path, callback));
    }
    public static void Load(string path, Type type, Action<UnityEngine.Object> callback)
    {
        if (string.IsNullOrEmpty(path) || callback == null)
        {
            return;
        }
        AsyncLoader scb = GetInstance();
        if (scb == null)
        {
            return;
        }
        scb.StartCoroutine(scb.LoadInternal(path, type, callback));
    }

    public static void UnloadAsset(UnityEngine.Object obj)
    {
        Resources.UnloadAsset(obj);
    }

    static AsyncLoader GetInstance()
    {
        if (mQuited)
        {
            return null;
        }
        if (instance == null)
        {
            GameObject go = new GameObject("AsyncLoader");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<AsyncLoader>();
        }

        return instance;
    }

    IEnumerator LoadInternal<T>(string path, Action<T> callback) where T : UnityEngine.Object
    {
        ResourceRequest req = Resources.LoadAsync<T>(path);
        yield return req;

        // The as cast yields null when the asset is missing or isn't a T, so callbacks must handle
        // null.
        callback(req.asset as T);
    }

    IEnumerator LoadInternal(string path, Type type, Action<UnityEngine.Object> callback)
    {
        ResourceRequest req = Resources.LoadAsync(path, type);
        yield return req;

        callback(req.asset);
    }

    void OnApplicationQuit()
    {
        mQuited = true;
    }
}
