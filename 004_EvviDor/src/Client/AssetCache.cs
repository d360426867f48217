/*
 * Loads assets by name, taking them from one of four static asset bundles when that bundle is set
 * and from Resources otherwise, and keeps each loaded object in one shared dictionary. The bundle
 * fields start null and are filled by AssetLoader before it loads the next scene. Until then,
 * every lookup falls through to Resources under the given folder. All the typed getters route
 * through GetAssetFromBunldeOrResource, except GetAsset, which always reads the bundle it is
 * given.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EvviDor.Client
{
    public static class AssetCache
    {
        public static AssetBundle uiBundle;
        public static AssetBundle mainBundle;
        public static AssetBundle soundBundle;
        public static AssetBundle emojiBundle;

        /// <summary>
        /// The key is the asset name alone, shared by all bundles, folders and types, and a load
        /// that finds nothing stores null.
        /// </summary>
        private static readonly Dictionary<string, Object> _assetCache = new Dictionary<string, Object>();

        public static AudioClip GetAudio(string name, string folder)
        {
            return GetAssetFromBunldeOrResource<AudioClip>(soundBundle, name, folder);
        }

        public static T GetMain<T>(string name, string folder) where T : Object
        {
            return GetAssetFromBunldeOrResource<T>(mainBundle, name, folder);
        }

        public static T GetEmoji<T>(string name) where T : Object
        {
            return GetAssetFromBunldeOrResource<T>(emojiBundle, name, AssetResPath.Emoji);
        }

        public static T GetUiAsset<T>(string name, string folder) where T : Object
        {
            return GetAssetFromBunldeOrResource<T>(uiBundle, name, folder);
        }

        public static T GetAsset<T>(AssetBundle bundle, string name) where T : Object
        {
            Object result;
            if (!_assetCache.TryGetValue(name, out result))
            {
                // The bundle must be non-null here, because unlike GetAssetFromBunldeOrResource
                // there is no Resources fallback.
                result = _assetCache[name] = bundle.LoadAsset<T>(name);
            }
            return (T)result;
        }

        public static Sprite GetAvatar(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                // A null or empty name falls back to avatar_001, and so does a name whose sprite
                // cannot be found.
                return GetAvatar("avatar_001");
            }
            return GetAssetFromBunldeOrResource<Sprite>(uiBundle, name, AssetResPath.Avatar) ?? GetAvatar("avatar_001");
        }

        public static T GetAssetFromBunldeOrResource<T>(AssetBundle bundle, string name, string folder = null) where T : Object
        {
            Object result;
            if (!_assetCache.TryGetValue(name, out result))
            {
                if (bundle)
                {
                    result = bundle.LoadAsset<T>(name);
                }
                else
                {
                    // Resources paths are relative to a Resources folder, so folder UI/Avatar/ and
                    // name a1 give UI/Avatar/a1. Path.Combine copes with folders written with or
                    // without a trailing slash.
                    if(!string.IsNullOrEmpty(folder))
                        name = Path.Combine(folder, name);
                    result = Resources.Load<T>(name);
                }
                _assetCache[name] = result;
            }
            return (T)result;
        }
    }
}
