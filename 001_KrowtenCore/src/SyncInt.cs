/*
 * Int sync value written with Write(int) and read back with ReadInt32; converts implicitly to int
 * when read.
 */
using UnityEngine.Networking;

namespace Krowten.Core
{
	public struct SyncInt : ISyncEntry
	{
		public int value;


		public SyncInt(int value)
		{
			this.value = value;
		}

		public void Deserialize(NetworkReader reader)
		{
			value = reader.ReadInt32();
		}

		public void Serialize(NetworkWriter writer)
		{
			writer.Write(value);
		}


		public static implicit operator int(SyncInt entry) => entry.value;
	}
}
