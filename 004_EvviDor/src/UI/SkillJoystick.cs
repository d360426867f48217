/*
 * Drives one skill button on the touch pad. SetSkill binds a SkillBehaviour and subscribes to its
 * usability and cooldown-start events. The button then shows cooldown, tap-window and charge
 * progress through coroutines, each keeping one handle so that a restart stops the earlier run.
 * Pressing inside the button shows the aiming pad and takes an initial aim from another joystick.
 * Releasing over the cancel button cancels instead of passing the release to the base joystick.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EvviDor.Client;
using EvviDor.Shared;
using EvviDor.Shared.Config;
using EvviDor.Shared.Type;

namespace EvviDor.UI
{
	public class SkillJoystick : BaseJoystick
	{
		public Text cdNumber;
		public RectTransform buttonRect;
		public RectTransform CancelBtn;

		public Image border;

		public float PadTouchAlpha = 1f;
		public float ThumbTouchAlpha = 1f;
		public float PadNormalAlpha;
		public float ThumbNormalAlpha;
		public Image CdImage;
		public Image SkillIcon;
		public Image ChargeImage;
		public Text ChargeCntText;
		public Animator CdOverAnim;

		bool _isShowPad;

		InputType inputType;
		MoveJoystick _moveJoystick;
		SwitchJoystick _switchJoystick;
		int _curChargeCnt = 1;

		[NonSerialized]
		public SkillBehaviour bindSkill;
		protected IJoystickOption joystickOption;

		private Coroutine _cooldownCoroutine;
		private Coroutine _nextPhaseCoroutine;
		private Coroutine _chargeCoroutine;
		private bool _enoughMp = true;

		#region Unity

		protected override void Awake()
		{
			base.Awake();
			Type = JoystickType.Skill;
		}

		protected override void Start()
		{
			base.Start();

			if (!Application.isPlaying) return;

			_moveJoystick = BaseUiew<PadUiew>.current.MoveJoystick;
			_switchJoystick = BaseUiew<PadUiew>.current.SwitchJoystick;
			PadImage.CrossFadeAlpha(PadNormalAlpha, 0, true);
			_initSize = buttonRect.sizeDelta;
			// The pressed size is 80% of the initial size; for example, 120x120 becomes 96x96
			// while held.
			_pressSize = buttonRect.sizeDelta * 0.8f;

			border = buttonRect.GetComponent<Image>();
			Radius = Pad.rect.height * 0.5f;

			PadImage.enabled = false;
		}

		#endregion

		/// <summary>
		/// Returns true if any state enabled in inputType is set. With PressDown|PressUp, either a
		/// press or a release counts; with neither flag it always returns false.
		/// </summary>
		public bool Input()
		{
			var output = false;

			if ((inputType & InputType.PressDown) != 0)
				output |= isPressDown;

			if ((inputType & InputType.PressUp) != 0)
				output |= IsPressUp;

			return output;
		}

		protected virtual bool CanUse()
		{
			return _enoughMp && bindSkill != null && bindSkill.cooldown && _curChargeCnt > 0;
		}

		/// <summary>
		/// Flips _enoughMp only when value crosses the skill's cost and tints the border to match.
		/// Example with cost 20: a value of 15 gives blue and false, and a later 20 gives white and
		/// true.
		/// </summary>
		public void StaminaUpdate(float value)
		{
			if (bindSkill == null) return;

			var cost = bindSkill.cost;
			if (!_enoughMp && value >= cost) // 无法使用技能，但是mp点已经恢复
			{
				border.color = Color.white;
				_enoughMp = true;

			}

			if (_enoughMp && value < cost) //技能可以使用，但是mp点下降
			{
				border.color = Color.blue;
				_enoughMp = false;
			}

		}

		#region IPointerDownHandler implementation

		public override void OnPointerDown(PointerEventData eventData)
		{
			// isPressDown is not set for a skill that CanUse rejects.
			if (!CanUse()) return;
			isPressDown = true;

			Vector2 eventPos = CalcUguiLocalPos(buttonRect, eventData);
			var tempPos = eventPos - new Vector2(Thumb.localPosition.x, Thumb.localPosition.y);

			// The aiming pad only opens when the touch is within half the button's height of the
			// thumb's position.
			if (tempPos.magnitude <= buttonRect.rect.height / 2f)
			{
				_isShowPad = true;
				PadImage.enabled = true;
				buttonRect.sizeDelta = _pressSize;
				CancelBtn.gameObject.SetActive(true);
				PadImage.CrossFadeAlpha(PadTouchAlpha, 0.01f, true);
				ThumbImage.CrossFadeAlpha(ThumbTouchAlpha, 0.01f, true);

				// While the switch joystick is shown, the joystick option chooses between the move
				// joystick's last axis and the switch joystick's target axis as the initial aim.
				if (_switchJoystick.gameObject.activeSelf)
				{
					if (joystickOption != null)
					{
						if (joystickOption.autoAimAffectByMove) //自动方向受move影响
						{
							DefaultFollowHandler(_moveJoystick.OldAxis, _moveJoystick.EulerAngle); // 显示ras的方向
						}
						else
						{
							DefaultFollowHandler(_switchJoystick.SwitchAxis, _switchJoystick.EulerAngle); // 显示ras的方向
						}
					}
				}
				else
				{
					DefaultFollowHandler(_moveJoystick.OldAxis, _moveJoystick.EulerAngle); // 显示ras的方向
				}

			}
		}

		#endregion

		#region IPointerUpHandler implementation

		public override void OnPointerUp(PointerEventData eventData)
		{
			if (!_isShowPad) return;
			var cancelEventPos = CalcUguiLocalPos(GoupRectTransform, eventData);
			var cancelTempPos = cancelEventPos - new Vector2(CancelBtn.localPosition.x, CancelBtn.localPosition.y);

			// 重置技能按钮的大小
			buttonRect.sizeDelta = _initSize;

			// On a release over the cancel button, the colour is reset for the next drag and the
			// control is dropped; base.OnPointerUp is not called.
			if (cancelTempPos.magnitude <= CancelBtn.rect.height / 2f)
			{
				PadImage.color = Color.white;
				DoJoystickEvent(JoystickEvent.OnCancelRelease);
				Group.SetNullControl();
				CancelControl();
			}
			else
			{
				_isShowPad = false;
				CancelBtn.gameObject.SetActive(false);
				PadImage.CrossFadeAlpha(PadNormalAlpha, 0.01f, true);
				ThumbImage.CrossFadeAlpha(ThumbNormalAlpha, 0.01f, true);
				PadImage.enabled = false;

				base.OnPointerUp(eventData);
			}
		}

		#endregion

		#region IDragHandler implementation

		/// <summary>
		/// PadImage.color doubles as the over-cancel state. OnCancelStay fires only on a change
		/// from white to red, and OnCancelExit only on a change from red to white, not on every
		/// drag event.
		/// </summary>
		public override void OnDrag(PointerEventData eventData)
		{
			base.OnDrag(eventData);
			var eventPos = CalcUguiLocalPos(GoupRectTransform, eventData);
			var tempPos = eventPos - new Vector2(CancelBtn.localPosition.x, CancelBtn.localPosition.y);

			// 极坐标公式求出距离
			if (tempPos.magnitude <= CancelBtn.rect.height / 2f)
			{
				if (PadImage.color == Color.white)
				{
					DoJoystickEvent(JoystickEvent.OnCancelStay);
				}
				PadImage.color = Color.red;
			}
			else
			{
				if (PadImage.color == Color.red)
				{
					DoJoystickEvent(JoystickEvent.OnCancelExit);
				}
				PadImage.color = Color.white;
			}
		}

		#endregion

		/// <summary>
		/// 技能CD遮罩的颜色
		/// </summary>
		/// <param name="color"></param>
		/// <param name="time">控制颜色持续时间</param>
		public void SetCdMaskColor(Color color, float time)
		{
			CdImage.color = color;
			Invoke("CdImageDefaultColor", time);
		}

		void CdImageDefaultColor()
		{
			CdImage.color = Color.white;
		}

		/// <summary>
		/// 开始CD
		/// </summary>
		/// <param name="cd">cd时间</param>
		public void StartSkillCd(Interval cd)
		{
			// Subscribed to the skill's cooldown.onStart in SetSkill; a new cooldown stops any
			// running one before it starts.
			if (_cooldownCoroutine != null)
				StopCoroutine(_cooldownCoroutine);
			_cooldownCoroutine = StartCoroutine(CooldownCoroutine(cd));
		}

		protected void StopCooldown()
		{
			if (_cooldownCoroutine != null)
			{
				StopCoroutine(_cooldownCoroutine);
				_cooldownCoroutine = null;
				CdImage.fillAmount = 0;
				cdNumber.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Each frame the mask fill is 1 - percent and the label shows left rounded to a whole
		/// number; for example, percent 0.25 and left 2.6 give fill 0.75 and "3". When the interval
		/// ends, CdOverAnim is shown for 0.25 s.
		/// </summary>
		IEnumerator CooldownCoroutine(Interval cooldown)
		{
			CdImage.fillAmount = 1;
			cdNumber.gameObject.SetActive(true);
			while (cooldown.inside)
			{
				CdImage.fillAmount = 1 - cooldown.percent;
				cdNumber.text = cooldown.left.ToString("f0");
				yield return null;
			}
			CdImage.fillAmount = 0;
			cdNumber.gameObject.SetActive(false);
			CdOverAnim.gameObject.SetActive(true);
			Invoke("CdEffectDone", 0.25f);
			_cooldownCoroutine = null;
		}

		/// <summary>
		/// 连点技能
		/// </summary>
		/// <param name="length"> 连点技能时长</param>
		public void StartNextPhase(float length)
		{
			if (_nextPhaseCoroutine != null)
				StopCoroutine(_nextPhaseCoroutine);
			_nextPhaseCoroutine = StartCoroutine(NextPhaseCoroutine(length));
		}

		public void StopNextPhase()
		{
			if (_nextPhaseCoroutine != null)
			{
				StopCoroutine(_nextPhaseCoroutine);
				border.fillAmount = 1;
				_nextPhaseCoroutine = null;
			}
		}

		/// <summary>
		/// The border drains from full to empty over length seconds, then returns to full. For
		/// example, with length 2 the fill is 0.75 after 0.5 s. A length of 0 skips the loop.
		/// </summary>
		IEnumerator NextPhaseCoroutine(float length)
		{
			var timer = length;
			while (timer > 0)
			{
				border.fillAmount = timer / length;
				timer -= Time.deltaTime;
				yield return null;
			}
			border.fillAmount = 1;
			_nextPhaseCoroutine = null;
		}

		/// <summary>
		/// 蓄力
		/// </summary>
		/// <param name="length"> 蓄力时长</param>
		public void StartChargePower(float length)
		{
			if (_chargeCoroutine != null)
				StopCoroutine(_chargeCoroutine);
			_chargeCoroutine = StartCoroutine(ChargeCoroutine(length));
		}

		/// <summary>
		/// The fill rises from 0 toward 1 over length seconds, and the image hides when done; a
		/// length of 0 hides it at once.
		/// </summary>
		IEnumerator ChargeCoroutine(float length)
		{
			var timer = 0f;
			ChargeImage.gameObject.SetActive(true);
			while (timer < length)
			{
				ChargeImage.fillAmount = timer / length;
				timer += Time.deltaTime;
				yield return null;
			}
			ChargeImage.gameObject.SetActive(false);
			_chargeCoroutine = null;
		}

		void StopCharging() //技能被打断
		{
			if (_chargeCoroutine != null)
			{
				StopCoroutine(_chargeCoroutine);
				ChargeImage.gameObject.SetActive(false);
				_chargeCoroutine = null;
			}
		}

		public void SetChargeCount(int chargeCnt)
		{
			_curChargeCnt = chargeCnt;
			ChargeCntText.text = chargeCnt.ToString();
		}

		public override void CancelControl()
		{
			base.CancelControl();
			_isShowPad = false;
			PadImage.enabled = false;
			CancelBtn.gameObject.SetActive(false);
			PadImage.CrossFadeAlpha(PadNormalAlpha, 0.01f, true);
			ThumbImage.CrossFadeAlpha(ThumbNormalAlpha, 0.01f, true);
		}

		public virtual void SetSkill(SkillBehaviour skill)
		{
			// Unhooks the previous skill first: its coroutines stop and its events are removed, so
			// they no longer drive this button.
			if (bindSkill)
			{
				StopCharging();
				StopCooldown();
				StopNextPhase();
				bindSkill.onUsable -= SkillOnUsable;
				bindSkill.cooldown.onStart -= StartSkillCd;
			}
			bindSkill = skill;
			inputType = skill.inputType;
			joystickOption = skill.GetComponent<IJoystickOption>();

			skill.onUsable += SkillOnUsable;
			skill.cooldown.onStart += StartSkillCd;

			SkillIcon.sprite = Util.Icon(skill.config);

			if (skill.maxPulse > 0)
			{
				ChargeCntText.gameObject.SetActive(true); //可以连点
				ChargeImage.gameObject.SetActive(true); //可以连点
			}
			else
			{
				ChargeCntText.gameObject.SetActive(false);
				ChargeImage.gameObject.SetActive(false);
			}
			// Applies the current usability at once; when the skill is usable, this hides
			// ChargeImage even if the lines above just showed it.
			SkillOnUsable(skill);
		}

		/// <summary>
		/// An unusable skill gets a full charge image over the button, and this component is
		/// disabled; a usable skill hides that image and re-enables the component.
		/// </summary>
		void SkillOnUsable(SkillBehaviour skillBehaviour)
		{
			var usable = skillBehaviour.usable;
			if (usable)
			{
				ChargeImage.gameObject.SetActive(false);
			}
			else
			{
				ChargeImage.gameObject.SetActive(true);
				ChargeImage.fillAmount = 1;
			}

			enabled = usable;
		}

		#region Helper
		/// <summary>
		/// Makes this the group's active joystick and brings the pad to the front. It scales the
		/// aim to the input's length divided by launchRadius, capped at 1: with launchRadius 5, a
		/// vec of length 2.5 gives 0.5 and one of length 8 gives 1. It then fires OnPressDown.
		/// </summary>
		private void DefaultFollowHandler(Vector2 vec, float angle)
		{
			Thumb.localPosition = Vector3.zero;

			if (Group != null)
			{
				Group.SetControlJoystick(this);
				Pad.SetAsLastSibling();
			}
			_isPressingDown = true;
			PressTime = 0f;
			Thumb.localPosition = Vector3.zero;
			Axis = vec;

			if (bindSkill != null)
			{
				var ratio = Axis.magnitude / bindSkill.config.launchRadius;
				if (ratio >= 1f) { Axis = Axis.normalized; }
				else { Axis = Axis.normalized * ratio; }
			}

			OldAxis = Axis;
			_eulerAngle = angle;
			DoJoystickEvent(JoystickEvent.OnPressDown);
		}

		void CdEffectDone()
		{
			CdOverAnim.gameObject.SetActive(false);
		}
		#endregion
	}
}
