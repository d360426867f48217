// Stand-in for Unity's Resources: data assets are read from JSON files (JsonUtility form, one file per
// asset, `<path>.json`) under the repository's 004_EvviDor/Resources folder, or the folder that the
// environment variable UNITY_RESOURCES names. An asset's type is the ScriptableObject type named by the
// nearest folder of its path (Configs/GameConfig/gameconfig_1 is a GameConfig), else the type asked for.
// Missing art (Sprite, Texture, ...) comes back as a blank placeholder. A prefab asked for as a component type T
// (or as a GameObject whose file name is a component type's name) comes back as a blank placeholder prefab: a root
// holding T (and what T's [RequireComponent] asks), each serialized field of a Component or GameObject type (also
// inside [Serializable] class fields) filled by a blank child of that type named after the field, then dressed by
// the player program (prefabMade); asked for as an abstract type, it holds the type the player program names for that
// path (prefabType). The same path gives the same instance.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static string root;
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, System.Type> scriptTypes = new Dictionary<string, System.Type>();

        /// Set by the player program: dresses a placeholder prefab just made (its root, and the component type it was
        /// made for) with what the prefab file would hold and the type cannot tell.
        public static Action<GameObject, System.Type> prefabMade;

        /// Set by the player program: the component type of the prefab file at a path, for a prefab asked for as an
        /// abstract component type (its file name names no type); null when it holds none.
        public static Func<string, System.Type> prefabType;

        /// The Resources folder: UNITY_RESOURCES if set, else 004_EvviDor/Resources in the nearest folder up
        /// from the program that holds it.
        internal static string Root
        {
            get
            {
                if (root != null) return root;
                root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                for (; root == null && dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "004_EvviDor", "Resources")))
                        root = Path.Combine(dir.FullName, "004_EvviDor", "Resources");
                return root ??= "";
            }
        }

        public static T Load<T>(string path) where T : Object => Load<T>(Root, path);

        /// The asset at path under folder (the Resources folder, or an AssetBundle's). One load at a time: the battle
        /// server stand-in reads the shared configs on its own thread when it runs in one process with the player.
        internal static T Load<T>(string folder, string path) where T : Object
        {
            lock (assets)
                return LoadOne<T>(folder, path);
        }

        static T LoadOne<T>(string folder, string path) where T : Object
        {
            path = path.Replace('\\', '/').Trim('/');
            string id = folder == Root ? path : Path.Combine(folder, path);
            if (assets.TryGetValue(id, out var asset) && asset)
                return asset is GameObject prefab && typeof(Component).IsAssignableFrom(typeof(T)) ? prefab.GetComponent<T>() : asset as T;
            if (typeof(T) == typeof(TextAsset)) return LoadText(folder, path, id) as T;
            string file = Path.Combine(folder, path + ".json");
            if (File.Exists(file))
            {
                var type = ScriptType(path) ?? typeof(T);
                if (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
                var data = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), data);
                data.name = Path.GetFileName(path);
                assets[id] = data;
                return data as T;
            }
            if (typeof(GameObject) == typeof(T) || typeof(Component).IsAssignableFrom(typeof(T)))
                return Prefab<T>(path, id);
            if (!IsArt(typeof(T))) return null;
            string key = id + ":" + typeof(T).FullName;
            if (assets.TryGetValue(key, out asset) && asset) return (T)asset;
            var blank = (T)Activator.CreateInstance(typeof(T), true);
            blank.name = Path.GetFileName(path);
            assets[key] = blank;
            return blank;
        }

        /// The placeholder prefab at path for T (a component type, or for a GameObject the component type named by
        /// the file name); null when there is no such type.
        static T Prefab<T>(string path, string id) where T : Object
        {
            string name = Path.GetFileName(path);
            var type = typeof(T) != typeof(GameObject) ? typeof(T) : AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                .FirstOrDefault(t => t.Name == name && !t.IsAbstract && typeof(Component).IsAssignableFrom(t));
            if (type != null && type.IsAbstract) type = prefabType?.Invoke(path);
            if (type == null || type.IsAbstract) return null;
            var root = new GameObject(name);
            Host.MarkPrefab(root);
            var main = root.AddComponent(type);
            Fill(main);
            prefabMade?.Invoke(root, type);
            assets[id] = root;
            return root as T ?? root.GetComponent<T>();
        }

        /// The stand-in's own, for the player program's prefab and scene data: fills the empty Component and
        /// GameObject fields of a project's component as a placeholder prefab's are, with blank children named after
        /// the fields.
        public static void Fill(Component component) => Fill(component.transform, component, 0);

        static void Fill(Transform parent, object target, int depth)
        {
            if (depth > 3 || target.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (var f in SerializedFields.Of(target.GetType()))
            {
                var type = f.FieldType;
                var value = f.GetValue(target);
                if (value is Object o && o) continue;
                if (type == typeof(GameObject)) f.SetValue(target, Child(parent, f.Name).gameObject);
                else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    var c = Child(parent, f.Name).gameObject.AddComponent(type);
                    f.SetValue(target, c);
                    Fill(c.transform, c, depth + 1);
                }
                else if (value != null && !type.IsValueType && SerializedFields.IsSerializableClass(type))
                {
                    var holder = Child(parent, f.Name);
                    Fill(holder, value, depth + 1);
                    if (holder.childCount == 0) Object.DestroyImmediate(holder.gameObject);
                }
            }
        }

        static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// A text file at path with any extension (.txt, .json, ...), as a TextAsset.
        static TextAsset LoadText(string folder, string path, string id)
        {
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault()
                : null;
            if (file == null) return null;
            var text = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            assets[id] = text;
            return text;
        }

        /// Art is what is neither data, a prefab (GameObject, Component) nor any Object at all.
        static bool IsArt(System.Type type)
        {
            return type != typeof(Object) && !type.IsAbstract && !typeof(ScriptableObject).IsAssignableFrom(type)
                && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type);
        }

        /// Every asset of type T in the folder at path and its subfolders (or the one file at path).
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll<T>(Root, path);

        internal static T[] LoadAll<T>(string folder, string path) where T : Object
        {
            path = path.Replace('\\', '/').Trim('/');
            string dir = Path.Combine(folder, path);
            if (!Directory.Exists(dir))
            {
                var one = File.Exists(dir + ".json") ? Load<T>(folder, path) : null;
                return one != null ? new[] { one } : new T[0];
            }
            return Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/'))
                .Select(f => f.Substring(0, f.Length - ".json".Length))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(folder, f)).Where(a => a != null).ToArray();
        }

        /// The ScriptableObject type named by the nearest folder of path, or null.
        static System.Type ScriptType(string path)
        {
            var folders = path.Split('/');
            for (int i = folders.Length - 2; i >= 0; i--)
            {
                if (!scriptTypes.TryGetValue(folders[i], out var type))
                {
                    type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                        .FirstOrDefault(t => t.Name == folders[i] && !t.IsAbstract
                            && typeof(ScriptableObject).IsAssignableFrom(t));
                    if (type != null) scriptTypes[folders[i]] = type;
                }
                if (type != null) return type;
            }
            return null;
        }

        static IEnumerable<System.Type> Types(System.Reflection.Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
