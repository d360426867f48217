// Stand-in for Unity's UnityWebRequest: a GET over HTTP(S) (System.Net.Http) or of a file (file:// URL or
// absolute path), run off the main thread; its results are set and its operation completes on the main thread
// during the frame loop (Host.Post). The asset bundle version and crc are not used (no cache).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        UnityWebRequestAsyncOperation operation;

        readonly string url;
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
            => new UnityWebRequest(uri, new DownloadHandlerAssetBundle());

        /// Starts the request (once); the operation completes in a later frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            string target = url;
            Task.Run(() => Fetch(target)).ContinueWith(t => Host.Post(() => Finish(t.Result)));
            return operation;
        }

        /// The body, the status code (0 for a file) and an error for a network failure.
        static async Task<(byte[] body, long code, string error)> Fetch(string target)
        {
            try
            {
                if (!Uri.TryCreate(target ?? "", UriKind.Absolute, out var uri)) return (null, 0, "Malformed URL");
                if (uri.IsFile) return File.Exists(uri.LocalPath) ? (File.ReadAllBytes(uri.LocalPath), 0, null) : (null, 0, "Cannot connect to destination host");
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return (null, 0, "Unsupported Protocol");
                using (var response = await http.GetAsync(uri))
                    return (await response.Content.ReadAsByteArrayAsync(), (long)response.StatusCode, null);
            }
            catch (HttpRequestException e) { return (null, 0, e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host"); }
            catch (Exception e) { return (null, 0, e.Message); }
        }

        void Finish((byte[] body, long code, string error) result)
        {
            if (result.error != null)
            {
                isNetworkError = true;
                error = result.error;
            }
            else if (result.code >= 400)
            {
                isHttpError = true;
                error = "HTTP/1.1 " + result.code + " " + (System.Net.HttpStatusCode)result.code;
            }
            else downloadHandler?.Receive(result.body);
            operation.Complete();
        }

        public void Dispose() => downloadHandler = null;
    }
}
