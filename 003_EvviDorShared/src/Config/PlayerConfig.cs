/*
 * Per-character stats: health, stamina, movement, the three phases of a normal attack, combat
 * values, score rewards, decay and attack-speed bursts. It also holds two skill ids that point
 * into SkillConfig. The two helper methods add up the attack phases, and the character's display
 * name and icon come from its alias and head icon.
 */
using System;
using UnityEngine;
using EvviDor.Shared.Type;
namespace EvviDor.Shared.Config
{
	public class PlayerConfig : ConfigObject<PlayerConfig>
	{
		[Header("名称")]
		public string alias;
		
		[Header("角色头像")]
		public string headIcon;

		[Header("缩略图")]
		public Sprite sprite;

		[Header("基础生命值")]
		public int hitpoint = 100;
		[Header("最大能量值")]
		public int maxStamina = 20;
		[Header("能量恢复")]
		public float staminaSpeed = 1f;
		/// <summary>
		/// Marks the int as an id into the SkillConfig table, not a free number.
		/// </summary>
		[ConfigId(typeof(SkillConfig))]
		[Header("角色技能编号1")]
		public int skill1Id;
		[ConfigId(typeof(SkillConfig))]
		[Header("角色技能编号2")]
		public int skill2Id;

		[Header("移动速度")]
		public float moveSpeed = 2f;
		[Header("普攻能量消耗")]
		public int attackStaminaCost = 2;
		/// <summary>
		/// Range only limits the inspector slider; values set in code are not clamped.
		/// </summary>
		[Header("普通攻击间隔")]
		[Range(0,2)]
		public float attackInterval = 0.5f;
		[Header("普通攻击前置时长")]
		public float preAttackLength = 0.1f;
		[Header("普通攻击时长")]
		public float attackingLength = 0.4f;
		[Header("普通攻击后置时长")]
		public float postAttackLength = 0.2f;

		[Header("攻击伤害")]
		public int damage;
		[Header("防御值")]
		public int defense;
		[Header("攻击距离")]
		public float attackRange;
		[Header("攻击速度")]
		public float attackSpeed;

		[Header("描述")]
		public string description;

		[Header("击杀积分")]
		public int killScore;
		[Header("助攻积分")]
		public int supportScore;
		[Header("终结积分")]
		public int shutScore;
		[Header("衰减开始")]
		public float attenStart;
		[Header("衰减间隔")]
		public float attenInterval;
		[Header("衰减值")]
		public float attenValue;
		[Header("升级积分")]
		public float atkBurstStep;
		[Header("攻速提升值")]
		public float atkBurstAdd;

		[Header("启用角色")]
		public bool enabled;
		public float AttackLength()
		{
			// With the defaults this is 0.1 + 0.4 + 0.2 = 0.7 s, the whole attack cycle.
			return preAttackLength + attackingLength + postAttackLength;
		}
		public float AttackTime()
		{
			// Leaves out the post phase, so with the defaults the active part ends at 0.5 s.
			return preAttackLength + attackingLength;
		}
		public override string Name
		{
			get
			{
				return alias;
			}
		}
		public override string Icon
		{
			get
			{
				return headIcon;
			}
		}
	}
}
