/*
 * Keeps one lazily created copy of a prefab per field. entry instantiates the copy on first
 * access, or after it has been destroyed, and Destroy removes it so that the next access builds a
 * fresh one.
 */
using UnityEngine;
using EvviDor.Shared.Component;

namespace EvviDor.Client
{
    [System.Serializable]
    public class CacheObject<T> where T : UnityEngine.Object
    {
        public T prefab;

        protected T instance;

        public T entry
        {
            get
            {
                if (!instance)
                {
                    instance = Object.Instantiate(prefab);
                }
                return instance;
            }
        }

        public virtual void Destroy()
        {
            if (instance)
            {
                Object.Destroy(instance);
                instance = null;
            }
        }
    }

    public class CacheComponent<T> : CacheObject<T> where T : UnityEngine.Component
    {
        public override void Destroy()
        {
            if(instance)
            {
                // A component cannot stand alone, so the whole GameObject it sits on is destroyed.
                Object.Destroy(instance.gameObject);
                instance = null;
            }
        }
    }

    [System.Serializable]
    public class CacheGameObject : CacheObject<GameObject>
    {
        public GameObject Spawn(Vector2 pos)
        {
            // Reuses the single cached copy and only moves it; the Vector2 becomes a position with
            // z at 0.
            var prefabObj = entry;
            prefabObj.transform.position = pos;
            return prefabObj;
        }
    }

    [System.Serializable]
    public class CacheTimeObject : CacheComponent<Destroyer>
    {

    }
}
