// Stand-in for Unity's UNET NetworkTransport: Init accepts any config (null too) and has nothing to set up, since
// NetworkClient owns its socket. The transport's ping is the stand-in's own frame: a client sends one every
// PingInterval ms carrying its clock, the other end sends it straight back, and the round-trip time comes of it.
namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
        /// The frame type of the transport's ping, never handed to a message handler; its body is the sender's clock (i32 ms).
        public const short PingMsgType = -1;

        /// How often a client pings (ms): UNET's default ping timeout.
        internal const int PingInterval = 500;

        public static void Init(GlobalConfig config) { }
    }
}
