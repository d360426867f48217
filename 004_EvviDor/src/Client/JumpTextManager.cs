/*
 * Shows floating numbers: on awake it builds a JumpText pool from jumpPrefab. Each SpawnText takes
 * one text from the pool, parents it under this RectTransform at the given world position and
 * starts its jump.
 */
using UnityEngine;
using EvviDor.Shared.Tool;
using EvviDor.UI;

namespace EvviDor.Client
{
	/// <summary>
	/// 跳字管理
	/// </summary>
	public class JumpTextManager : Singleton<JumpTextManager>
	{
		RectTransform           _transform;
		ComponentPool<JumpText> _jumpPool;

		public JumpText jumpPrefab;

		protected override void OnAwake()
		{
			_transform = GetComponent<RectTransform>();
			_jumpPool  = new ComponentPool<JumpText>(jumpPrefab, 100);
		}

		public void SpawnText(Vector2 pos, int value)
		{
			var jumpText = _jumpPool.Spawn();
			var textTransform = jumpText.transform;
			textTransform.SetParent(_transform, false);
			textTransform.position = pos;
			jumpText.StartJump(value);
		}
	}
}
