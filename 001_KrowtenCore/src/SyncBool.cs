/*
 * Bool sync value written and read as one bool through UNet's writer and reader; converts
 * implicitly to bool.
 */
using UnityEngine.Networking;

namespace Krowten.Core
{
	public struct SyncBool : ISyncEntry
	{
		public bool value;

		public SyncBool(bool value)
		{
			this.value = value;
		}

		public void Deserialize(NetworkReader reader)
		{
			value = reader.ReadBoolean();
		}

		public void Serialize(NetworkWriter writer)
		{
			writer.Write(value);
		}


		public static implicit operator bool(SyncBool entry) => entry.value;
	}
}
