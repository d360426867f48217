/*
 * Death screen that counts down a respawn timer and lets the local player pick another role. Awake
 * clones the roleSlot toggle once per enabled PlayerConfig. OnEnter marks the role in use and
 * shows the timer board, and the change-role buttons swap between the timer and role boards.
 * OnClickConfirmChange asks BattleClient to switch Player.local to the selected config.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EvviDor.Shared.Config;
using EvviDor.Client;

namespace EvviDor.UI {
	public class DeathUiew : BaseUiew<DeathUiew> {

		public GameObject timeBoard;
		public GameObject roleBoard;
		public Toggle roleSlot;
		public Text deathTime;

		private List<RoleSlot> _roleSlots;
		private RoleSlot _selectedSlot;
		private float _deathTimer;
		private int _lastDeathTime;

		public RectTransform BarrageParent;
		public float BarrageInterval = 0.2f;
		public float MinSpeed = 0.5f;
		public float MaxSpeed = 1f;

		public int MinFontSize = 30;
		public int MaxFontSize = 60;

		protected override void Awake () {
			base.Awake ();
			SpawnRoleSlots ();
		}
		/// <summary>
		/// Does not call base.OnEnter, so uiewState and the active flag are left as they are. The
		/// same holds for the empty OnExit.
		/// </summary>
		public override void OnEnter () {
			MarkUsingRole ();
			SwitchingBoard (true);
		}
		public override void OnExit () {
		}

		void MarkUsingRole () {
			for (int i = 0; i < _roleSlots.Count; i++) {
				var slot = _roleSlots[i];
				// Needs Player.local to be set whenever the panel is entered.
				if (slot.config.id == Player.local.playerConfig.id) {
					slot.usingMark.gameObject.SetActive (true);
				} else {
					slot.usingMark.gameObject.SetActive (false);
				}
			}
		}

		void SpawnRoleSlots () {
			var configs = PlayerConfig.configs;
			var count = configs.Length;
			_roleSlots = new List<RoleSlot> (count);
			for (int i = 0; i < count; i++) {
				var config = configs[i];
				if (config.enabled) {
					// The template toggle stays as it is. Each clone goes under the same parent
					// and is switched on, and its index counts enabled configs only, not all
					// configs.
					var slot = Instantiate (roleSlot, roleSlot.transform.parent, false);
					slot.transform.Find ("role_name").GetComponent<Text> ().text = config.Name;
					slot.transform.Find ("role_mask/role_icon").GetComponent<Image> ().sprite = Util.Icon(config);
					var rs = new RoleSlot {
						index = _roleSlots.Count,
						toggle = slot,
						config = config,
						usingMark = slot.transform.Find ("role_mask/using_mark")
					};
					_roleSlots.Add (rs);
					slot.gameObject.SetActive (true);
				}
			}
		}

		/// <summary>
		/// Both lookups return the first match, or null when none matches.
		/// </summary>
		RoleSlot FindSlot (Toggle slot) {
			for (int i = 0; i < _roleSlots.Count; i++) {
				var rs = _roleSlots[i];
				if (rs.toggle == slot) {
					return rs;
				}
			}
			return null;
		}

		RoleSlot FindSlot (int configId) {
			for (int i = 0; i < _roleSlots.Count; i++) {
				var rs = _roleSlots[i];
				if (rs.config.id == configId) {
					return rs;
				}
			}
			return null;
		}

		void SwitchingBoard (bool showTimeBoard) {
			timeBoard.SetActive (showTimeBoard);
			roleBoard.SetActive (!showTimeBoard);
		}

		public void OnClickChangeRole () {
			SwitchingBoard (false);
		}

		public void OnClickRoleSlot (Toggle toggle) {
			var slot = FindSlot (toggle);
			if (slot != null) {
				_selectedSlot = slot;
			}
		}

		public void OnClickConfirmChange () {
			if (_selectedSlot == null) {
				return;
			}
			// Picking the role already in use does nothing and keeps the role board open.
			if (_selectedSlot.config.id == Player.local.playerConfig.id) {
				return;
			}
			BattleClient.instance.ChangePlayer (Player.local, _selectedSlot.config.id);
			SwitchingBoard (true);
		}

		public void OnClickCancelChange () {
			SwitchingBoard (true);
		}

		public void StartDeathTime (float time) {
			_deathTimer = time;
		}

		/// <summary>
		/// Counts down to zero and never below. The label changes only when the whole seconds
		/// change, so 3.4 shows "3s" until it drops under 3. While _lastDeathTime is 0, a timer
		/// under one second leaves the label untouched.
		/// </summary>
		void Update () {
			_deathTimer = Mathf.Max (0, _deathTimer - Time.deltaTime);

			var showTime = (int) _deathTimer;
			if (_lastDeathTime != showTime) {
				_lastDeathTime = showTime;
				deathTime.text = showTime.ToString () + "s";
			}
		}

		public class RoleSlot {
			public Toggle toggle;
			public int index;
			public PlayerConfig config;
			public Transform usingMark;
		}
	}
}
