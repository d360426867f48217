// Stand-in for Unity's UNET NetworkTransport: Init accepts any config (null too) and has nothing to set up, since NetworkClient owns its socket.
namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
        public static void Init(GlobalConfig config) { }
    }
}
