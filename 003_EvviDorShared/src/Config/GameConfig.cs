/*
 * Per-mode match settings: battle length, preparation and respawn times, map size, prop spawn
 * time, player count and kill target. The entries are read through ConfigObject and named by the
 * mode name.
 */
using UnityEngine;
namespace EvviDor.Shared.Config
{
	public class GameConfig : ConfigObject<GameConfig>
	{
		[Header("战斗时长")]
		public int timeLength;
		[Header("准备时间")]
		public float prepareTime;
		[Header("模式名称")]
		public string modeName;
		[Header("复活时间")]
		public float rebornTime;
		[Header("地图宽度")]
		public float mapWidth;
		[Header("地图高度")]
		public float mapHeight;
		[Header("道具生成时间")]
		public float propSpawnTime;
		[Header("参加人数")]
		public int maxPlayer;
		[Header("击破要求")]
		public int killTarget;
		public override string Name
		{
			get
			{
				return modeName;
			}
		}
	}
}
