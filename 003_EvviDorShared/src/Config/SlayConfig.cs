/*
 * Kill-announcement entries sorted by a type code and a kill count. The lookups pick the entry
 * that fits a given count.
 */
using UnityEngine;
namespace EvviDor.Shared.Config
{
	public class SlayConfig : ConfigObject<SlayConfig>
	{
		[Header("文字")]
		public string content;
		[Header("类型")]
		public int type;
		[Header("击倒数")]
		public int kills;
		[Header("间隔时间")]
		public float interval;
		[Header("语音文件")]
		public string file;

		/// <summary>
		/// These type codes are matched against each entry's type field.
		/// </summary>
		public const int Series = 1;
		public const int Stack = 2;
		public const int FirstBlood = 3;
		public const int Shutdown = 4;
		public override string Name
		{
			get
			{
				return content;
			}
		}
		public static SlayConfig Find(int sort, int kill)
		{
			// highestIndex stays -1 if no entry has this type, which forces a null result.
			int highestIndex = -1;
			var highest = int.MinValue;

			for (int i = 0; i < configs.Length; i++)
			{
				var slay = configs[i];
				if (slay.type == sort)
				{
					// An exact match returns right away; otherwise the entry with the most kills
					// is tracked, and on a tie the first one is kept.
					if (slay.kills == kill)
						return slay;
					else if (slay.kills > highest)
					{
						highestIndex = i;
						highest = slay.kills;
					}
				}
			}
			// Counts beyond the top entry reuse it. With entries for 2, 3 and 5 kills, 4 gives
			// null, while 7 gives the 5-kill entry.
			if (kill > highest && highestIndex != -1)
				return configs[highestIndex];
			else
				return null;
		}
		public static SlayConfig FindMax(int sort)
		{
			int index = -1;
			// Starting at -1 means an entry with a negative kill count is never chosen.
			int highest = -1;
			for (int i = 0; i < configs.Length; i++)
			{
				var slay = configs[i];
				if (slay.type == sort && slay.kills > highest)
				{
					index = i;
					highest = slay.kills;
				}
			}
			return index != -1 ? configs[index] : null;
		}
		public static SlayConfig FindSeries(int kill)
		{
			return Find(Series, kill);
		}
		public static SlayConfig FindStack(int kill)
		{
			return Find(Stack, kill);
		}
		public static SlayConfig FindFirst()
		{
			return Find(FirstBlood, 1);
		}
	}
}
