/*
 * Skin entry linking an owner id to a sprite, a prefab and a file name. Free status is stored as
 * an int, and IsFree treats any positive value as free.
 */
using UnityEngine;
namespace EvviDor.Shared.Config
{
	public class SkinConfig : ConfigObject<SkinConfig>
	{
		[Header("名称")]
		public string alias;
		[Header("属于")]
		public int owner;
		[Header("默认")]
		public bool isDefault;
		[Header("免费")]
		public int isFree;
		[Header("缩略图")]
		public Sprite sprite;
		[Header("预制")]
		public GameObject prefab;
		[Header("文件名")]
		public string file;

		public bool IsFree()
		{
			return isFree > 0;
		}
		public override string Name
		{
			get
			{
				return alias;
			}
		}
	}
}
