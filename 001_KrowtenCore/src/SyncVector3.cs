/*
 * Vector3 sync value sent as three floats through UNet's Vector3 write and read; converts
 * implicitly to Vector3.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Krowten.Core
{
	public struct SyncVector3 : ISyncEntry
	{
		public Vector3 value;


		public SyncVector3(Vector3 value)
		{
			this.value = value;
		}
		

		public void Deserialize(NetworkReader reader)
		{
			value = reader.ReadVector3();
		}

		public void Serialize(NetworkWriter writer)
		{
			writer.Write(value);
		}

		public static implicit operator Vector3(SyncVector3 entry) => entry.value;
	}
}
