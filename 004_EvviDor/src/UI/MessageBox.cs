/*
 * A popup with okay and cancel buttons and a message text. Each Action setter replaces its
 * button's click handlers, and a null action leaves the button with none. MissionComplete hides
 * the box when pool is set and destroys it otherwise.
 */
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
			// A pooled box is reused: it drops the earlier question's action.
			okay.onClick.RemoveAllListeners();
			if (action != null)
				okay.onClick.AddListener(action.Invoke);
		}

		public void ActionCancel(Action action)
		{
			cancel.onClick.RemoveAllListeners();
			if (action != null)
				cancel.onClick.AddListener(action.Invoke);
		}
	}
}
