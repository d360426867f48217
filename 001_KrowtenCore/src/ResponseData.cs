/*
 * Reply body for Messager requests: an error code where 0 means success, a message string and a
 * byte payload, written and read in that order.
 */
using UnityEngine.Networking;

namespace Krowten.Core
{
	public class ResponseData : MessageBase
	{
		public byte error;
		public string message;
		public byte[] payload;


		public bool Success()
		{
			return error == 0;
		}


		public override void Serialize(NetworkWriter writer)
		{
			writer.Write(error);
			writer.Write(message);
			writer.WriteBytesFull(payload);
		}


		public override void Deserialize(NetworkReader reader)
		{
			error = reader.ReadByte();
			message = reader.ReadString();
			payload = reader.ReadBytesAndSize();
		}
	}
}
