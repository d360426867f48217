using UnityEngine;
using UnityEngine.UI;
using System;

namespace EvviDor.UI
{
	/// <summary>
	/// 通用弹框.
	/// </summary>
	public class MessageBox : MonoBehaviour
	{
		public bool    pool;
		public Button  okay;
		public Button  cancel;
		public Text    message;

		/// <summary>
		/// Pooled boxes are only hidden for reuse; others are destroyed.
		/// </summary>
		public void MissionComplete()
		{
			if (pool)
			{
				gameObject.SetActive(false);
			}
			else
			{
				Destroy(gameObject);
			}
		}

		public void ActionOkay(Action action)
		{
			// Listeners add up, so a pooled box reused without clearing fires earlier actions too.
			if (action != null)
				okay.onClick.AddListener(action.Invoke);
		}

		public void ActionCancel(Action action)
		{
			if (action != null)
				cancel.onClick.AddListener(action.Invoke);
		}
	}
}
