/*
 * Adds game-specific message ids, as short constants, to the Krowten.Core Msg class it derives
 * from. Each value is distinct within this class, so a new id must pick an unused number.
 */
using Krowten.Core;
using MessagePack;
using UnityEngine;

namespace EvviDor.Shared.Type
{
    public class Msg : Krowten.Core.Msg
    {
        //Player
        public const short SyncTime = 1004;
        public const short Position = 1007;
        public const short Input = 1008;
        public const short JoinBattle = 1011;
        public const short Reconnect = 1012;
        public const short Statistic = 1013;
        public const short GameState = 1014;
        public const short BattleInfo = 1015;
        public const short BattleResult = 1017;
        public const short ChangePlayer = 1018;
        public const short Ping = 1020;
        public const short SyncPrivar = 1022;
        public const short KillInfo = 1023;
        /// <summary>
        /// Inside Msg, the simple name Exception refers to this constant rather than the Exception
        /// type in the same namespace.
        /// </summary>
        public const short Exception = 1030;
        public const short Finger = 1031;
        public const short SpawnBeans = 1040;
        public const short DestroyBeans = 1041;
        public const short Popcorn = 1042;
        public const short SuckBeans = 1043;
    }
}
