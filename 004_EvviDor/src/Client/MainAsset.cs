/*
 * Loads named templates from the main asset bundle or from Resources, and hands out either the
 * template itself or instances of it. Subclasses supply the name and folder: MainAssetVfx and
 * MainAssetMisc read the name from a serialized field and fix the folder to Main/Vfx/ or
 * Main/Misc/. entry keeps one lazy copy. The GameObject variant's spawn methods create a new copy
 * on every call and remember only the latest one for Destroy.
 */
using UnityEngine;

namespace EvviDor.Client
{
    public abstract class MainAsset<T> where T : Object
    {
        protected abstract string name { get; }
        protected abstract string path { get; }

        protected T _entry;
        protected T _asset;

        public T entry
        {
            get
            {
                if (!_entry)
                {
                    _entry = Object.Instantiate(asset);
                }
                return _entry;
            }
        }
        public T asset
        {
            get
            {
                if (!_asset)
                {
                    // While the asset is not found, it is requested again on every access, and an
                    // error is logged each time.
                    _asset = AssetCache.GetMain<T>(name, path);
                    if (!_asset)
                    {
                        Debug.LogError("asset not found:" + name);
                    }
                }
                return _asset;
            }
        }

        /// <summary>
        /// Yields the template from asset, never the instance held in entry.
        /// </summary>
        public static implicit operator T(MainAsset<T> entry)
        {
            return entry.asset;
        }
    }

    public abstract class MainAssetGameObject : MainAsset<GameObject>
    {
        [System.NonSerialized]
        public Transform transform;

        public GameObject Spawn(Vector2 pos)
        {
            _entry = Object.Instantiate(asset, pos, Quaternion.identity);
            transform = _entry.transform;
            return _entry;
        }

        public GameObject SpawnThenHide(Transform parent)
        {
            // With worldPositionStays false, the copy keeps the template's local position under
            // parent. The copy starts inactive, so the caller must activate it.
            _entry = Object.Instantiate(asset, parent, false);
            transform = _entry.transform;
            _entry.SetActive(false);
            return _entry;
        }

        public void Destroy()
        {
            if (_entry)
            {
                Object.Destroy(_entry);
                transform = null;
                _entry = null;
            }
        }
    }

    [System.Serializable]
    public class MainAssetVfx : MainAssetGameObject
    {
        [EvviDor.Shared.Type.Asset(AssetResPath.MainVfx)]
        [SerializeField]
        private string _fileName;

        protected override string name
        {
            get { return _fileName; }
        }

        protected override string path
        {
            get { return AssetResPath.MainVfx; }
        }
    }

    [System.Serializable]
    public class MainAssetMisc : MainAssetGameObject
    {
        [EvviDor.Shared.Type.Asset(AssetResPath.MainMisc)]
        [SerializeField]
        private string _fileName;

        protected override string name
        {
            get { return _fileName; }
        }

        protected override string path
        {
            get { return AssetResPath.MainMisc; }
        }
    }
}
