/*
 * Tuning data for one bullet type, loaded through ConfigObject, plus two derived values: how far
 * the bullet flies and how long it lingers after its flight ends.
 */
using UnityEngine;
namespace EvviDor.Shared.Config
{
	public class BulletConfig : ConfigObject<BulletConfig>
	{
		[Header("名称")]
		public string bulletName;
		[Header("类型")]
		public int bulletType;
		[Header("伤害值")]
		public int damageValue;
		[Header("飞行速度")]
		public float speed;
		[Header("冲击力")]
		public float impulse;
		[Header("飞行时间")]
		public float flyTime;
		[Header("生存时间")]
		public float lifeTime;
		[Header("范围")]
		public float range;
		public override string Name
		{
			get
			{
				return bulletName;
			}
		}
		public float distance
		{
			// For example, flyTime 0.5 at speed 10 gives 5 units.
			get{ return flyTime * speed; }
		}
		public float leftTime
		{
			// This is negative if lifeTime is shorter than flyTime.
			get{ return lifeTime - flyTime; }
		}
	}
}
