/*
 * Vector2 sync value sent as two floats through UNet's Vector2 write and read; converts implicitly
 * to Vector2.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Krowten.Core
{
	public struct SyncVector2 : ISyncEntry
	{
		public Vector2 value;


		public SyncVector2(Vector2 value)
		{
			this.value = value;
		}
		

		public void Deserialize(NetworkReader reader)
		{
			value = reader.ReadVector2();
		}

		public void Serialize(NetworkWriter writer)
		{
			writer.Write(value);
		}

		public static implicit operator Vector2(SyncVector2 entry) => entry.value;
	}
}
