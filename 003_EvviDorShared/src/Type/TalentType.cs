/*
 * Byte ids for talents, most noted with a tier and effect. Ids 1 to 15 run consecutively, and 101
 * to 103 form a separate block, all within a byte.
 */
using System;

namespace EvviDor.Shared.Type
{
    public enum TalentType : byte
    {
        None = 0,
        // 强化技能Lv1.伤害减免8%
        Bleed = 1,
        // 强化技能Lv3.额外获得1.5射程
        BonusAttackRange = 2,
        // 强化技能Lv4.放慢敌人至35%50%，时间为1.5秒
        Slow = 3,
        // 强化技能Lv5.额外增加25%攻速
        BonusAttackSpeed = 4,
        // 强化技能Lv7.额外增加200点生命值
        BonusHitpoint = 5,
        // 强化技能Lv8.额外增加45%移速
        BonusMoveSpeed = 6,
        // 强化技能Lv9.额外增加20%技能伤害
        BonusSkillDamage = 7,
        // 强化技能Lv11.额外受到5%的伤害
        ReduceDamage = 8,
        // 寿命Lv2.每次增加10%（共3次）
        BonusStamina = 9,
        // 寿命Lv4.减少20%
        ReduceSkillCd = 10,
        // 寿命Lv5.减少10%
        ReduceWooden = 11,
        // 寿命Lv7.减少30%
        ReduceItemCd = 12,
        /// <summary>
        /// These three close the first block at 15, and the next id jumps to 101.
        /// </summary>
        BonusDamage = 13, BonusDefense = 14, BonusStaminaRecover = 15,
        // 强化技能Lv2.降低敌足持续回血5秒
        Headshot = 101,
        // 强化技能Lv6.降低敌方质量释放的技能伤害10%
        Bloodlust = 102,
        // 强化技能Lv10.每5次技能攻击第2次无消耗
        InfinitySkill = 103
    }
}
