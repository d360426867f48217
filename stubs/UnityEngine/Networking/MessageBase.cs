// Stand-in for Unity's UNET MessageBase: a message body that writes and reads itself; empty by default.
namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }
}
