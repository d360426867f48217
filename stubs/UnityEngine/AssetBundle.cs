// Stand-in for Unity's AssetBundle: a bundle is a folder of data assets read as the Resources stand-in reads
// its own (JSON files in JsonUtility form, missing art as blank placeholders). The bundle of a file path is that
// folder, or a zip of one (extracted to a temporary folder), as is the bundle of downloaded bytes. The bundle of
// the Resources folder itself gives the same instances as Resources.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        /// The folder the assets are read from.
        readonly string folder;

        AssetBundle(string folder) { this.folder = folder; }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return Resources.LoadAll<T>(folder, "");
        }

        /// The asset of that name (a file name without extension, searched through the bundle's folders, or a
        /// path inside the bundle).
        public T LoadAsset<T>(string name) where T : Object
        {
            name = name.Replace('\\', '/').Trim('/');
            string found = Directory.Exists(folder) && !File.Exists(Path.Combine(folder, name + ".json"))
                ? Directory.GetFiles(folder, Path.GetFileName(name) + ".*", SearchOption.AllDirectories)
                    .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/'))
                    .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault()
                : null;
            return Resources.Load<T>(folder, found == null ? name : found.Substring(0, found.Length - Path.GetExtension(found).Length));
        }

        /// The bundle at path (a folder, or a zip file of one); null, with an error logged, when there is none.
        public static AssetBundle LoadFromFile(string path)
        {
            if (Directory.Exists(path))
            {
                string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
                bool resources = Resources.Root != "" && full == Path.GetFullPath(Resources.Root).TrimEnd(Path.DirectorySeparatorChar);
                return new AssetBundle(resources ? Resources.Root : full) { name = Path.GetFileName(full) };
            }
            var bundle = File.Exists(path) ? FromZip(File.ReadAllBytes(path)) : null;
            if (bundle == null) Debug.LogError("Unable to open archive file: " + path);
            else bundle.name = Path.GetFileName(path);
            return bundle;
        }

        /// A bundle from the bytes of a zip file of its folder, or null when they are not one.
        internal static AssetBundle FromZip(byte[] bytes)
        {
            string dir = Path.Combine(Path.GetTempPath(), "UnityAssetBundles", Guid.NewGuid().ToString("N"));
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read)) zip.ExtractToDirectory(dir);
                return new AssetBundle(dir);
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle.");
                return null;
            }
        }
    }
}
