// Stand-in for Unity's DownloadHandlerAssetBundle: the downloaded body is a bundle (a zip of the bundle's
// folder, see AssetBundle) made into an AssetBundle.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle assetBundle;

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            assetBundle = AssetBundle.FromZip(body);
        }

        /// The bundle of a finished request, or null.
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }
}
