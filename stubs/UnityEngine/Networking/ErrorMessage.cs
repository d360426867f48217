// Stand-in for Unity's UNET NetworkSystem.ErrorMessage: the body of a MsgType.Error message, errorCode as an i32.
namespace UnityEngine.Networking.NetworkSystem
{
    public class ErrorMessage : MessageBase
    {
        public int errorCode;

        public override void Serialize(NetworkWriter writer) { writer.Write(errorCode); }
        public override void Deserialize(NetworkReader reader) { errorCode = reader.ReadInt32(); }
    }
}
