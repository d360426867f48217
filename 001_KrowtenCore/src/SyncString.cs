/*
 * String sync value sent through UNet's string write and read; a boxed ISyncEntry copy
 * deserializes apart from the original struct.
 */
using UnityEngine.Networking;

namespace Krowten.Core
{
	public struct SyncString : ISyncEntry
	{
		public string value;


		public SyncString(string value)
		{
			this.value = value;
		}

		public void Deserialize(NetworkReader reader)
		{
			value = reader.ReadString();
		}

		public void Serialize(NetworkWriter writer)
		{
			writer.Write(value);
		}

		public static implicit operator string(SyncString entry) => entry.value;
	}
}
