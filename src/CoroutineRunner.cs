/*
 * Runs coroutines for static code, which can't start them itself, on one hidden object kept
 * across scenes.
 */
using System.Collections;
using UnityEngine;

public class CoroutineRunner : MonoBehaviour
{
    private static CoroutineRunner instance;

    public static Coroutine Start(IEnumerator routine)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("CoroutineRunner");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<CoroutineRunner>();
        }
        return instance.StartCoroutine(routine);
    }
}
