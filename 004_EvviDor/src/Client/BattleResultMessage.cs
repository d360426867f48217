/*
 * Carries a rank and an int array of members. The rank goes as a packed uint and the array goes
 * through the shared array helpers, and both are read back in the same order.
 */
using UnityEngine.Networking;
using Unity;

namespace EvviDor.Client
{
	public class BattleResultMessage : MessageBase
	{
		public int rank;
		public int[] members;

		public override void Serialize(NetworkWriter writer)
		{
			writer.WritePackedUInt32((uint)this.rank);
            GeneratedNetworkCode._WriteArrayInt32_None(writer, this.members);
		}

		public override void Deserialize(NetworkReader reader)
		{
			this.rank = (int)reader.ReadPackedUInt32();
            this.members = GeneratedNetworkCode._ReadArrayInt32_None(reader);
		}
	}
}
