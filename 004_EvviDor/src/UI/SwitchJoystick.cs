/*
 * Target-switch joystick. UpdateTarget moves a selection mark onto the chosen Player's canvas and
 * raises onTarget. Shot turns the target into an aim axis and angle, or falls back to the move
 * joystick's last axis when there is no target. Shutdown and Launch hide and show the joystick;
 * while it is shut down, target updates and OnUpdate are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EvviDor.Shared.Tool;
using EvviDor.Client;

namespace EvviDor.UI
{
	/// <summary>
	/// 切换目标摇杆
	/// </summary>
	public class SwitchJoystick : BaseJoystick
	{

		public Color NormalColor;
		public Color LowHpColor;
		public Color SelectColor;
		public RectTransform SelectMark;

		Transform _playerTransform;
		ShotButton _button;
		Player _currTarget;
		bool _isActive = true;

		public event Action<Player> onTarget;
		public bool IsShot { get; set; }

		public Vector2 SwitchAxis { get; set; }

		#region Unity

		protected override void Awake()
		{
			base.Awake();
			_button = GetComponentInChildren<ShotButton>();
		}

		protected override void Start()
		{
			PadImage.enabled = false;
		}

		public void Shutdown()
		{
			DisableMark();
			_isActive = false;
			gameObject.SetActive(false);
		}

		public void Launch()
		{
			_isActive = true;
			gameObject.SetActive(true);
		}

		private void DisableMark()
		{
			SelectMark.gameObject.SetActive(false);
			// Reparenting the mark back to this joystick keeps it from staying under a former
			// target's canvas.
			SelectMark.transform.SetParent(transform, false);
		}

		public void UpdateTarget(Player target)
		{
			if (!_isActive)
				return;

			if (target == null)
			{
				if (_currTarget)
				{
					DisableMark();
					_currTarget = null;
				}
				return;
			}

			_currTarget = target;

			SelectMark.gameObject.SetActive(true);
			SelectMark.SetParent(target.canvas.transform, false);
			SelectMark.localPosition = new Vector3(0, 0, -20);

			// 选中敌人的高亮显示
			if (onTarget != null)
				onTarget(target);
		}

		#endregion

		public override void OnUpdate()
		{
			if (!_isActive)
				return;
			_button.OnUpdate();
		}

		#region implemented abstract members of BaseJoystick

		public override void OnPointerDown(PointerEventData eventData)
		{
		}

		public void RegisterPlayer(Player player)
		{
			_playerTransform = player.transform;
		}

		public void Shot()
		{
			if (_currTarget != null)
			{
				// Needs RegisterPlayer to have run first. The angle is measured from straight up:
				// a direction of (0,1) gives 0 and (1,0) gives -90 degrees.
				var dir = (_currTarget.position - (Vector2)_playerTransform.position);
				SwitchAxis = dir;
				float magnitude = dir.magnitude;
				var axis = Axis = dir / magnitude;
				if (magnitude >= 0.00001f)
				{
					_eulerAngle = Mathf.Atan2(axis.y, axis.x) / Mathf.Deg2Rad - 90;
				}
				IsShot = true;
			}
			else
			{
				Axis = BaseUiew<PadUiew>.current.MoveJoystick.OldAxis; //移动摇杆决定方向 
				IsShot = true;
			}
		}
		#endregion

        /// <summary>
        /// 首页遥感切换, 重置相关状态.
        /// </summary>
        public override void ClearState()
        {
            base.ClearState();

            // Shot only ever sets IsShot to true, and this class clears it here.
            IsShot = false;

            DisableMark();
        }
    }
}
