/*
 * Base for ScriptableObject config tables keyed by configId, with a generic layer that loads all
 * assets of one type once and caches them. The first read of configs calls LoadAll, which uses
 * configBundle if one is set and otherwise Resources under Configs/<type name>. The array is kept
 * until Reload clears it, so a bundle assigned after the first read is only used after Reload.
 * Find and head both read that cached array.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using Krowten.Core;
namespace EvviDor.Shared.Config
{
    public abstract class ConfigObject : ScriptableObject, IIdentifier
    {
		[Header("ID")]
        public int configId;
        public int id
        {
            get{ return configId; }
        }
        /// <summary>
        /// This lives on the non-generic base, so one bundle serves every config type.
        /// </summary>
        public static AssetBundle configBundle;

        public const string ResFolder = "Configs";
        public const string FullResFolder1 = "Assets/TempAssets/Resources/Configs";
        public const string FullResFolder2 = "Assets/Resources/Configs";

        public virtual string Name
        {
            get { return id.ToString(); }
        }
        public virtual string Icon
        {
            get { return null; }
        }
    }
    public abstract class ConfigObject<T> : ConfigObject where T : ConfigObject
    {
        /// <summary>
        /// The static field exists once per closed generic type, so each T keeps its own cache.
        /// </summary>
        static T[] _configs = null;
        public static T[] configs{
            get{ return _configs != null ? _configs : (_configs = LoadAll()); }
        }
        public static T head{
            // Returns null when no assets were loaded.
            get{ return configs.Length > 0 ? configs[0] : default(T); }
        }
        public static void Reload(){
            _configs = null;
        }
        /// <summary>
        /// Linear scan: the first entry with a matching id wins, and null is returned if none
        /// matches.
        /// </summary>
        public static T Find(int id){
            for (int i = 0; i < configs.Length; i++)
            {
                var t = configs[i];
                if (t.id == id) return t;
            }
            return default(T);
        }
        static internal T[] LoadAll()
        {
            string type = typeof(T).Name;
            if (!configBundle)
            {
                Debug.LogWarning("[config]load all from resource:" + type);
                return Resources.LoadAll<T>(Path.Combine(ResFolder, type));
            }
            else
            {
                Debug.LogWarning("[config]load all from assetbundle:" + type);
                return configBundle.LoadAllAssets<T>();
            }
        }
    }
}
