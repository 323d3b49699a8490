/*
 * Calls registered delegates once a frame, lower priority first, with the scaled or the unscaled
 * frame time. One hidden object, kept across scenes, drives it. A delegate may add or remove
 * delegates while it runs: those added start on the next frame, those removed are not called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalvinix.Utils
{
    public class GameUpdater : MonoBehaviour
    {
        public delegate void UpdateDelegate(float deltaTime);

        private class UpdateData
        {
            public UpdateDelegate func;
            public int priority;
            public bool unscaled;
        }

        private static GameUpdater s_Instance;

        private List<UpdateData> mUpdates = new List<UpdateData>();

        public static void Add(UpdateDelegate func, int priority = 0)
        {
            GetInstance().AddInternal(func, priority, false);
        }

        public static void AddUnScaled(UpdateDelegate func, int priority = 0)
        {
            GetInstance().AddInternal(func, priority, true);
        }

        public static void Remove(UpdateDelegate func)
        {
            if (s_Instance != null)
            {
                s_Instance.mUpdates.RemoveAll(data => data.func == func);
            }
        }

        private static GameUpdater GetInstance()
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("GameUpdater");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<GameUpdater>();
            }
            return s_Instance;
        }

        private void AddInternal(UpdateDelegate func, int priority, bool unscaled)
        {
            mUpdates.RemoveAll(data => data.func == func);
            int index = mUpdates.FindIndex(data => data.priority > priority);
            var newData = new UpdateData() { func = func, priority = priority, unscaled = unscaled };
            mUpdates.Insert(index < 0 ? mUpdates.Count : index, newData);
        }

        void Update()
        {
            var updates = mUpdates.ToArray();
            for (int i = 0; i < updates.Length; i++)
            {
                var data = updates[i];
                if (mUpdates.Contains(data))
                {
                    data.func(data.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
        }
    }
}
