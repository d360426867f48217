/*
 * WatchType byte enum, plus the serialize and deserialize contract for sync values.
 */
using UnityEngine.Networking;

namespace Krowten.Core
{
	public enum WatchType : byte
	{
		Public,
		Private
	}

	public interface ISyncEntry
	{
		void Serialize(NetworkWriter writer);
		void Deserialize(NetworkReader reader);
	}
}
