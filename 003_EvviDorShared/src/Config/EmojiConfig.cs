/*
 * Emoji entry data, with a lookup that accepts an entry only if its type matches and, by default,
 * it is not animated.
 */
using UnityEngine;
namespace EvviDor.Shared.Config
{
	public class EmojiConfig : ConfigObject<EmojiConfig>
	{
		[Header("类型")]
		public int type;
		[Header("名称")]
		public string alias;
		[Header("文件名")]
		public string file;
		[Header("动画")]
		public bool animation = false;
		[Header("免费")]
		public bool free;
		public override string Name
		{
			get
			{
				return alias;
			}
		}
		public static EmojiConfig FindOfType(int id, int type, bool ignoreAnim = true)
		{
			// Returns null when the id is missing, the type differs, or ignoreAnim is set and the
			// entry is animated.
			var result = Find(id);
			if (result && result.type == type)
			{
				if (ignoreAnim && result.animation)return null;
				return result;
			}
			return null;
		}
	}
}
