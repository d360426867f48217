// Stand-in for the battle server's game, continued: hit points of the players' characters. Deaths, kills, rebirths
// and the end of the battle follow the hit points here.
using System;

namespace EvviDor.Stubs.Battle
{
    public sealed partial class Battle
    {
        /// <summary>
        /// target loses amount hit points (from: the hitting player, null for none): its HP var to every client and
        /// Player RPC 4 TakeDamage (i16) for the damage number.
        /// </summary>
        public void Damage(BattlePlayer target, int amount, BattlePlayer from)
        {
            if (target.state != BattlePlayer.Alive || amount <= 0)
                return;
            target.hitpoint = Math.Max(0, target.hitpoint - amount);
            Broadcast(HitpointVars(target));
            Broadcast(Wire.Rpc(target.netId, PrefabTable.Player, 4, w => w.Write((short)amount)));
        }
    }
}
