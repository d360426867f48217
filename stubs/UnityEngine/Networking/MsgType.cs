// Stand-in for Unity's UNET MsgType: the ids of the system messages that NetworkClient raises, Unity's values.
namespace UnityEngine.Networking
{
    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Error = 34;
    }
}
