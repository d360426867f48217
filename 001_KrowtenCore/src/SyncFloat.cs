/*
 * Float sync value sent as one single-precision float; as a struct, Deserialize changes only the
 * copy it is called on.
 */
using UnityEngine.Networking;

namespace Krowten.Core
{
	public struct SyncFloat : ISyncEntry
	{
		public float value;


		public SyncFloat(float value)
		{
			this.value = value;
		}


		public void Serialize(NetworkWriter writer)
		{
			writer.Write(value);
		}

		public void Deserialize(NetworkReader reader)
		{
			value = reader.ReadSingle();
		}


		public static implicit operator float(SyncFloat entry) => entry.value;
	}
}
