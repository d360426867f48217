// Stand-in for Unity's DownloadHandler: keeps the downloaded body; text is it read as UTF-8.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data;
        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] body) => data = body;
    }
}
