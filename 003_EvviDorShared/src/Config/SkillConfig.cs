/*
 * Skill data: cooldown, target type, damage, up to two buff effects, cost, shape, icon and timing.
 * BuildDamage turns the damage and effect fields into a Damage value with its buffs. castTime and
 * targetType derive from the timing and type fields.
 */
using UnityEngine;
using EvviDor.Shared.Type;
namespace EvviDor.Shared.Config
{
	public class SkillConfig : ConfigObject<SkillConfig>
	{
		[Header("技能名称")]
		public string skillName;
		[Header("CD时间")]
		public float cooldown;
		[Header("技能类型")]
		public int type;
		[Header("伤害值")]
		public int damage;
		[Header("效果类型")]
		public int effect;
		[Header("效果数值")]
		public float value;
		[Header("持续时间")]
		public float last;
		[Header("效果概率")]
		public float prob;
		[Header("间隔时间")]
		public float interval;

		[Header("效果类型2")]
		public int effect2;
		[Header("效果数值2")]
		public float value2;
		[Header("持续时间2")]
		public float last2;
		[Header("效果概率2")]
		public float prob2;
		[Header("间隔时间2")]
		public float interval2;

		[Header("关联技能")]
		public int next;
		[Header("能量消耗")]
		public int cost;

		[Header("弹道宽度")]
		public float width;
		[Header("释放半径")]
		public float launchRadius;
		[Header("技能半径")]
		public float skillRadius;
		[Header("释放夹角")]
		public float angle;
		[Header("角度间距")]
		public float angleSpace;

		[Header("产生位移")]
		public float moveDelta;

		[Header("图标")]
		public string icon;
		[Header("技能说明")]
		public string description;

		[Header("前置时间")]
		public float precastTime;
		[Header("时间长度")]
		public float timeLength;

		public override string Name => skillName;
		public override string Icon => icon;

		public Damage BuildDamage()
		{
			// The cast to short keeps only the low 16 bits, so damage outside the range
			// -32768..32767 changes value.
			Damage dmg = new Damage(){value=(short)damage};
			// An effect id of 0 or less leaves its slot out, so each effect slot adds at most one
			// buff.
			if (effect>0)
			{
				dmg.AddBuff(new BuffSeed(){
					type = (BuffType)effect,
					time = last,
					value = value,
					percent = prob
				});
			}
			// The second slot uses its own fields, so its duration, value and chance are
			// independent of the first.
			if (effect2>0)
			{
				dmg.AddBuff(new BuffSeed(){
					type = (BuffType)effect2,
					time = last2,
					value = value2,
					percent = prob2
				});
			}
			return dmg;
		}
		/// <summary>
		/// For example, timeLength 1.2 with precastTime 0.3 gives 0.9 s of casting.
		/// </summary>
		public float castTime => timeLength - precastTime;

		/// <summary>
		/// The stored int is cast to SkillTargetType without a check.
		/// </summary>
		public SkillTargetType targetType => (SkillTargetType)type;
	}
}
