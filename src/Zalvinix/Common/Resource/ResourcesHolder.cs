/*
 * Loads assets and prefab instances through AsyncLoader and remembers what it handed out, so that
 * ReleaseInstance can give each back: an instance it made is destroyed, and a loaded asset is
 * unloaded once no caller of this holder holds it any more.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalvinix.Common.Resource
{
    public class ResourcesHolder
    {
        public delegate void OnResourcesLoadedDelegate<T>(T obj);

        private HashSet<Object> mInstances = new HashSet<Object>();
        private Dictionary<Object, int> mAssets = new Dictionary<Object, int>();

        public void GetResources<T>(string folder, string name, OnResourcesLoadedDelegate<T> callback) where T : Object
        {
            AsyncLoader.Load<T>(folder + "/" + name, (asset) =>
            {
                if (asset != null)
                {
                    mAssets.TryGetValue(asset, out int count);
                    mAssets[asset] = count + 1;
                }
                callback(asset);
            });
        }

        public void GetInstance<T>(string path, OnResourcesLoadedDelegate<T> callback) where T : Object
        {
            AsyncLoader.Load<T>(path, (prefab) =>
            {
                if (prefab == null)
                {
                    Debug.LogError("ResourcesHolder fail to load : " + path);
                    return;
                }
                T obj = Object.Instantiate(prefab);
                mInstances.Add(obj);
                callback(obj);
            });
        }

        public void ReleaseInstance<T>(T obj) where T : Object
        {
            if (obj == null)
            {
                return;
            }
            if (mInstances.Remove(obj))
            {
                Component component = obj as Component;
                Object.Destroy(component != null ? component.gameObject : obj);
                return;
            }
            int count;
            if (!mAssets.TryGetValue(obj, out count))
            {
                return;
            }
            if (count > 1)
            {
                mAssets[obj] = count - 1;
                return;
            }
            mAssets.Remove(obj);
            AsyncLoader.UnloadAsset(obj);
        }
    }
}
