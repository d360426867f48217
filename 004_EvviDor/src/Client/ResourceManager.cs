/*
 * Loads assets from Resources by path, with an optional per-path cache that OnInit must create
 * first.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EvviDor.Client
{
    public class ResourceManager : BaseManager
    {
        private Hashtable _cache;

        public ResourceManager(GameController controller) : base(controller)
        {
        }

        public override void OnInit()
        {
            _cache = new Hashtable();
        }

        public T LoadResource<T>(string path, bool isCatch = false) where T : Object
        {
            // A cache hit is cast to T, so a path cached under another type gives null.
            if (_cache.Contains(path))
            {
                return _cache[path] as T;
            }
            T res = Resources.Load<T>(path);
            if (res == null)
            {
                Debug.LogError("Can not load resource, path=" + path);
                return null;
            }
            // Only successful loads are cached, and only when isCatch is set; otherwise every call
            // loads again.
            if (isCatch)
            {
                _cache.Add(path, res);
            }
            return res;
        }

        /// <summary>
        /// Instantiates the prefab at path and returns the clone's T component; a missing prefab or
        /// component is logged and gives null.
        /// </summary>
        public T LoadAsset<T>(string path, bool isCatch = false) where T : Object
        {
            GameObject res = LoadResource<GameObject>(path, isCatch);

            GameObject item = res == null ? null : Object.Instantiate(res);
            if (item == null)
            {
                Debug.LogError("Resource clone failed, path=" + path);
                return null;
            }
            if (item.GetComponent<T>() == null)
            {
                Debug.LogError("Resource does not exist " + typeof(T) + " component");
                return null;
            }
            return item.GetComponent<T>();
        }
    }
}
