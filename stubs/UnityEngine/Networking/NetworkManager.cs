// Stand-in for Unity's UNET NetworkManager: only what Krowten's Client needs, a client made and connected by StartClient.
namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>Inspector values as in Unity (defaults "localhost", 7777): where StartClient connects.</summary>
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public NetworkClient client;

        public NetworkClient StartClient()
        {
            client = new NetworkClient();
            client.Configure(null, 1);
            client.Connect(networkAddress, networkPort);
            return client;
        }
    }
}
