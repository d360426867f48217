/*
 * Shows a directional arrow for a joystick. On press and on every drag, the indicator's own
 * RectTransform turns to the stick's EulerAngle. The arrow turns red while the stick stays in its
 * cancel state, and white once it leaves that state or is released there.
 */
using Krowten.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class ArrowIndicator : BaseIndicator
    {
        public RectTransform Arrow;

        private Image _arrowImage;
        private RectTransform _rectTransform;

        protected override void Awake()
        {
            base.Awake();
            _arrowImage = Arrow.GetComponent<Image>();
            _rectTransform = GetComponent<RectTransform>();
        }

        protected override void Active(BaseJoystick stick)
        {
            base.Active(stick);
            _rectTransform.localEulerAngles = new Vector3(0, 0, stick.EulerAngle);
        }

        protected override void OnJoystickDrag(BaseJoystick stick)
        {
            base.OnJoystickDrag(stick);
            _rectTransform.localEulerAngles = new Vector3(0, 0, stick.EulerAngle);
        }

        protected override void OnCancelRelease(BaseJoystick stick)
        {
            base.OnCancelRelease(stick);
            _arrowImage.color = Color.white;
        }

        protected override void OnCancelStay(BaseJoystick stick)
        {
            base.OnCancelStay(stick);
            _arrowImage.color = Color.red;
        }

        /// <summary>
        /// Width and length go straight into sizeDelta with no conversion. From SetAttack the arrow
        /// is 1 unit wide and attackRange long; from SetSkill it is skillRadius wide and
        /// launchRadius long.
        /// </summary>
        public override void ChangeIndicatorSize(float width, float length)
        {
            Arrow.sizeDelta = new Vector2(width, length);
        }

        protected override void OnCancelExit(BaseJoystick joystick)
        {
            base.OnCancelExit(joystick);
            _arrowImage.color = Color.white;
        }
    }
}
