/*
 * Carries one uid as a packed uint, so small ids take a single byte on the wire.
 */
using UnityEngine.Networking;

namespace EvviDor.Client
{
	public class JoinBattleMessage : MessageBase
	{
		public int uid;

		public override void Serialize(NetworkWriter writer)
		{
			writer.WritePackedUInt32((uint)this.uid);
		}

		public override void Deserialize(NetworkReader reader)
		{
			this.uid = (int)reader.ReadPackedUInt32();
		}
	}
}
