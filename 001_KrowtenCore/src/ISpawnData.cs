/*
 * Settable spawn record: SpawnId, NetId, two byte-array payloads, a position and a rotation.
 */
using UnityEngine;

namespace Krowten.Core
{
	public interface ISpawnData
	{
		int SpawnId { get; set; }
		int NetId { get; set; }
		byte[] Payload1 { get; set; }
		byte[] Payload2 { get; set; }
		Vector3 Position { get; set; }
		Quaternion Rotation { get; set; }
	}
}
