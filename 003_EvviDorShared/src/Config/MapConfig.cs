/*
 * Map entry with a name, a spawn-point string and a size, named by its map name.
 */
using UnityEngine;
namespace EvviDor.Shared.Config
{
	public class MapConfig : ConfigObject<MapConfig>
	{
		[Header("地图名称")]
		public string mapName;

		[Header("出生点")]
		public string spawns;
		[Header("宽度")]
		public float width;
		[Header("高度")]
		public float height;
		public override string Name
		{
			get
			{
				return mapName;
			}
		}
	}
}
