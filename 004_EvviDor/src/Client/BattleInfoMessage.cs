/*
 * Carries a battle's game mode and player count over UNET. Deserialize reads the fields in the
 * same order Serialize writes them: mode as a full int, then the count as a packed uint.
 */
using UnityEngine.Networking;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
	public class BattleInfoMessage : MessageBase
	{
		public GameMode mode;
		public int playerCount;

		public override void Serialize(NetworkWriter writer)
		{
			writer.Write((int)this.mode);
			writer.WritePackedUInt32((uint)this.playerCount);
		}
			
		public override void Deserialize(NetworkReader reader)
		{
			this.mode = (GameMode)reader.ReadInt32();
            this.playerCount = (int)reader.ReadPackedUInt32();
		}
	}
}
