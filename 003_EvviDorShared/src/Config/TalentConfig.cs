/*
 * Talent entry with type, level, value, duration and trigger chance, plus a random roll against
 * that chance.
 */
using System;
using UnityEngine;
using EvviDor.Shared.Type;
namespace EvviDor.Shared.Config
{
	public class TalentConfig : ConfigObject<TalentConfig>
	{
		[Header("名称")]
		public string alias;
		[Header("类型")]
		public int type;
		[Header("等级层")]
		public int level;
		[Header("值")]
		public float value;
		[Header("时长")]
		public float time;
		[Header("触发概率")]
		public float probability;
		[Header("描述")]
		public string desc;
		[Header("图标")]
		public string pic;

		public override string Name
		{
			get
			{
				return alias;
			}
		}
		public TalentType Type
		{
			get
			{
				return (TalentType)type;
			}
		}
		public override string Icon
		{
			get { return pic; }
		}
		public bool IsTrue()
		{
			// Rolls a float from 0 to 99 and compares it with the chance in percent. For
			// probability 0.3 this is true when the roll is 30 or less, about 30/99 of the time,
			// and probability 0.99 or higher always passes.
			return UnityEngine.Random.Range(0f,99f) <= probability * 100f;
		}
	}
}
