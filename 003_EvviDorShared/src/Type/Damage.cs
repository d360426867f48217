/*
 * Holds a damage amount plus buff seeds and merges them with other damage. Only value and buffs
 * are serialized by MessagePack; position, source, type, source id and target stay local.
 * Combining two damages sums their values and merges their buffs by type.
 */
using System;
using System.Collections.Generic;
using Krowten.Core;
using MessagePack;
using UnityEngine;

namespace EvviDor.Shared.Type
{
	[Serializable, MessagePackObject()]
    public struct Damage
    {
        [Key(0)]
        public short value;

        [IgnoreMember]
        public Vector2 pos { get; set; }

        [IgnoreMember]
        public IDamager from { get; set; }

        [IgnoreMember]
        public DamageType type { get; set; }

        [IgnoreMember]
        public byte fromId { get; set; }

        [IgnoreMember]
        public GameObject to { get; set; }

        [Key(1)]
        public List<BuffSeed> buffs;

        public bool HasBuff()
        {
            return buffs != null && buffs.Count > 0;
        }

        public void AddBuff(BuffSeed buffSeed)
        {
            // Buffs of the same type collapse into one entry that keeps the larger time and the
            // larger value. For example, times 2 and 5 with values 3 and 1 become time 5 and value
            // 3; buffs of a new type are appended.
            if( buffs == null) buffs = new List<BuffSeed>(3);
			for (int i = 0; i < buffs.Count; i++)
			{
				var buff = buffs[i];
				if(buff.type == buffSeed.type)
				{
					buff.time = Mathf.Max(buff.time, buffSeed.time);
					buff.value = Mathf.Max(buff.value, buffSeed.value);
					buffs[i] = buff;
					return;
				}
			}
			buffs.Add(buffSeed);
		}

        public Damage(Damage other)
        {
            value = other.value;
            pos = other.pos;
            from = other.from;
            fromId = other.fromId;
            type = other.type;
            // The copy gets its own list, so stacking onto it leaves other's buffs untouched; an
            // empty list becomes null.
            buffs = other.HasBuff() ? new List<BuffSeed>(other.buffs) : null;
            to = other.to;
        }

        public Damage(short dmg)
        {
            value = dmg;
            to = null;
            buffs = null;
            pos = Vector2.zero;
            fromId = 0;
            from = null;
            type = DamageType.Standard;
        }

        public void Stack(Damage damage)
        {
            value += damage.value;
            if (damage.HasBuff())
            {
                foreach(var buff in damage.buffs)
                {
                    AddBuff(buff);
                }
            }
        }

        public void AddBonus(short dmg)
        {
            value += dmg;
        }

        public static Damage operator +(Damage lhs, Damage rhs)
        {
            // Copying first keeps lhs's buff list from being changed by the merge.
            lhs = new Damage(lhs);
            lhs.Stack(rhs);
            return lhs;
        }

        public static Damage operator +(Damage lhs, short rhs)
        {
            // Only the value is summed here; the buff list reference is still shared with the
            // caller's damage.
            lhs.AddBonus(rhs);
            return lhs;
        }

        public static Damage operator +(Damage lhs, int rhs)
        {
            lhs.AddBonus((short)rhs);
            return lhs;
        }
    }
}
