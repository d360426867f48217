/*
 * Integer RPC codes kept as constants, with None as 0. The values 7, 11 and 12 are not used, and a
 * new code must not repeat any number already listed, because each code is meant to be distinct.
 */
using System;
using UnityEngine;

namespace EvviDor.Shared.Type
{
    public class RpcCode
    {
        public const int None = 0;
        public const int Attack = 1;
        public const int Position = 2;
        public const int Skill = 3;
        public const int TakeDamage = 4;
        public const int Item = 5;
        public const int PushPosition = 6;
        public const int AttackHitAt = 8;
        public const int SkillHitAt = 9;
        public const int MoveSpeed = 10;
        public const int TalentPoint = 13;
        public const int SelectTalent = 14;
        public const int ResetTalent = 15;
        public const int SyncVar = 16;
        public const int TalentEffect = 17;
        public const int PlayerRebirth = 18;
        public const int PlayerDeath = 19;
        public const int PlayerKill = 20;
    }
}
