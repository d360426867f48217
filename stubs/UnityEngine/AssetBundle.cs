// Stand-in for Unity's AssetBundle: a bundle holds the data assets that the Resources stand-in reads (the
// files under 004_EvviDor/Resources), so its assets are the same instances as those of Resources.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public T[] LoadAllAssets<T>() where T : Object
        {
            return Resources.LoadAll<T>("");
        }
    }
}
