/*
 * Item data whose Name and Icon come from its own fields and whose itemType is exposed as an
 * ItemUseType.
 */
using UnityEngine;
using EvviDor.Shared.Type;
namespace EvviDor.Shared.Config
{
	public class ItemConfig : ConfigObject<ItemConfig>
	{
		[Header("名称")]
		public string itemName;
		[Header("类型")]
		public int itemType;
		[Header("道具图标")]
		public string icon;

		[Header("道具说明")]
		public string description;

		[Header("数值")]
		public float value;
		[Header("使用次数")]
		public int useTimes;
		/// <summary>
		/// The stack flag is stored as a signed byte, not as a bool.
		/// </summary>
		[Header("是否叠加")]
		public sbyte stack;
		[Header("CD时间")]
		public float cooldown;
		[Header("效果ID")]
		public int effectId;

		[Header("预置ID")]
		public int prefabId;
		public override string Name
		{
			get
			{
				return itemName;
			}
		}
		public override string Icon
		{
			get
			{
				return icon;
			}
		}
		public ItemUseType UseType
		{
			get
			{
				// The plain cast does not check the value, so numbers without a matching enum
				// member pass through unchanged.
				return (ItemUseType)itemType;
			}
		}
	}
}
