/*
 * Caches Unity Resources loads in static per-type dictionaries so each asset is loaded once per
 * process. Load fetches single paths on demand, keyed by a caller's id or by the hash of path plus
 * name. PreLoadAll and PreLoadAllByName load every asset of a type once, keyed by its IIdentifier
 * id or by its name hash. LoadObject looks up those full sets.
 */
using System;
using System.Collections.Generic;
using Krowten.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EvviDor.Shared.Tool
{
    public class ResourceLoader
    {
        /// <summary>
        /// _preloadsById holds full preloads per type by id and _preloadsByName by name; _pathLoads
        /// caches loads one path at a time.
        /// </summary>
        private static Dictionary<System.Type, Dictionary<int, Object>> _preloadsById = new Dictionary<System.Type, Dictionary<int, Object>>();
        private static Dictionary<System.Type, Dictionary<int, Object>> _preloadsByName = new Dictionary<System.Type, Dictionary<int, Object>>();
        private static Dictionary<System.Type, Dictionary<int, Object>> _pathLoads = new Dictionary<System.Type, Dictionary<int, Object>>();
        
        /// <summary>
        /// The id alone is the key. The path is used only on the first call, so a later call with
        /// the same id and another path gets the first asset.
        /// </summary>
        public static T Load<T>(int id, string path) where T : Object
        {
            var type = typeof(T);
            if (!_pathLoads.TryGetValue(type, out var dict))
            {
                dict = _pathLoads[type] = new Dictionary<int, Object>();
            }

            if (!dict.TryGetValue(id, out var res))
            {
                // A failed load stores null, which later calls return without retrying.
                res = dict[id] = Resources.Load<T>(path);
            }

            return (T)res;
        }
        
        public static T Load<T>(string name, string path) where T: Object
        {
            var type = typeof(T);
            // The parts are joined with no separator, so path must end with one, as in "Icons/" +
            // "sword".
            var file = path + name;

            if (!_pathLoads.TryGetValue(type, out var dict))
            {
                dict = _pathLoads[type] = new Dictionary<int, Object>();
            }

            // The hash goes into the same per-type dictionary as the id overload, so a hash equal
            // to an id used there returns that entry.
            var hash = file.GetHashCode();
            if (!dict.TryGetValue(hash, out var res))
            {
                res = dict[hash] = Resources.Load<T>(file);
            }

            return (T)res;
        }

        public static Dictionary<int, Object> PreLoadAll<T>() where T : Object, IIdentifier
        {
            var type = typeof(T);
            if (!_preloadsById.TryGetValue(type, out var dict))
            {
                // An empty path loads every T from all Resources folders. This runs once per type,
                // and later calls return the cached set.
                var objs = Resources.LoadAll<T>("");
                var loaded = new Dictionary<int, Object>();
                for (var index = 0; index < objs.Length; index++)
                {
                    var asset = objs[index];
                    // The first asset with an id is kept; later duplicates are logged and left
                    // out.
                    if (loaded.ContainsKey(asset.id))
                    {
                        Debug.LogError("resource id duplicated:" + asset.name);
                        continue;
                    }

                    loaded[asset.id] = asset;
                }

                _preloadsById[type] = dict = loaded;
            }

            return dict;
        }
        
        public static Dictionary<int, Object> PreLoadAllByName<T>() where T : Object
        {
            var type = typeof(T);
            if (!_preloadsByName.TryGetValue(type, out var dict))
            {
                var objs = Resources.LoadAll<T>("");
                var loaded = new Dictionary<int, Object>();
                for (var index = 0; index < objs.Length; index++)
                {
                    var asset = objs[index];
                    // Two different names with the same hash also count as a duplicate.
                    var hash = asset.name.GetHashCode();
                    if (loaded.ContainsKey(hash))
                    {
                        Debug.LogError("resource name duplicated:" + asset.name);
                        continue;
                    }

                    loaded[hash] = asset;
                }

                _preloadsByName[type] = dict = loaded;
            }

            return dict;
        }
        
        public static T LoadObject<T>(int id) where T : Object, IIdentifier
        {
            // A missing id leaves res null, so null is returned.
            PreLoadAll<T>().TryGetValue(id, out var res);
            return (T) res;
        }
        
        public static T LoadObject<T>(string name) where T : Object
        {
            PreLoadAllByName<T>().TryGetValue(name.GetHashCode(), out var res);
            return (T)res;
        }
    }
}
