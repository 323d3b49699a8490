/*
 * Runs callbacks once after a delay of game time. Each timer type T keeps its timers on one hidden
 * object of its own, kept across scenes. Register returns a non-zero id that Unregister takes;
 * 0 and unknown ids are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalvinix.Utils
{
    public abstract class TimerBase<T> : MonoBehaviour where T : TimerBase<T>
    {
        private class TimerData
        {
            public ulong id;
            public float time;
            public Action callback;
        }

        private static T s_Instance;
        private static ulong s_IdGen;

        private List<TimerData> mTimers = new List<TimerData>();

        public static ulong Register(float delay, Action callback)
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<T>();
            }
            var data = new TimerData() { id = ++s_IdGen, time = delay, callback = callback };
            s_Instance.mTimers.Add(data);
            return data.id;
        }

        public static void Unregister(ulong id)
        {
            if (id == 0 || s_Instance == null)
            {
                return;
            }
            s_Instance.mTimers.RemoveAll(data => data.id == id);
        }

        void Update()
        {
            var timers = mTimers.ToArray();
            for (int i = 0; i < timers.Length; i++)
            {
                var data = timers[i];
                if (!mTimers.Contains(data))
                {
                    continue;
                }
                data.time -= Time.deltaTime;
                if (data.time <= 0f)
                {
                    mTimers.Remove(data);
                    data.callback?.Invoke();
                }
            }
        }
    }

    public class Timer : TimerBase<Timer>
    {
    }
}
