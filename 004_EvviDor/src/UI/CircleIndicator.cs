/*
 * Shows a range circle and a smaller target circle that moves inside it with the joystick. On
 * press and on each drag, the target's anchored position becomes the stick's Axis scaled by the
 * range radius. Both circles turn red in the cancel state, and white when the stick leaves that
 * state or is released there.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class CircleIndicator : BaseIndicator
    {
        public Image RangeImage;
        public Image CircleImage;
        private RectTransform _rangeRectTransform;
        private RectTransform _circleRectTransform;

        private float _radius;

        protected override void Awake()
        {
            base.Awake();
            _rangeRectTransform = RangeImage.rectTransform;
            _circleRectTransform = CircleImage.rectTransform;
        }

        protected override void Active(BaseJoystick joystick)
        {
            base.Active(joystick);
            UpadateIndicatorPos();
        }

        protected override void OnJoystickDrag(BaseJoystick joystick)
        {
            base.OnJoystickDrag(joystick);
            UpadateIndicatorPos();
        }

        protected override void OnCancelExit(BaseJoystick joystick)
        {
            base.OnCancelExit(joystick);
            RangeImage.color = Color.white;
            CircleImage.color = Color.white;
        }

        protected override void OnCancelRelease(BaseJoystick joystick)
        {
            base.OnCancelRelease(joystick);
            RangeImage.color = Color.white;
            CircleImage.color = Color.white;
        }

        protected override void OnCancelStay(BaseJoystick joystick)
        {
            base.OnCancelStay(joystick);
            RangeImage.color = Color.red;
            CircleImage.color = Color.red;
        }

        public override void ChangeIndicatorSize(float radius, float range)
        {
            //range指的是技能发射（移动）的最远距离, radius指的是技能作用范围半径

            _rangeRectTransform.sizeDelta = new Vector2(range * 2, range * 2);
            _circleRectTransform.sizeDelta = new Vector2(radius * 2, radius * 2);

            // rect.height equals the sizeDelta just set only when the range image's anchors
            // coincide. With range 5 the height is 10, giving a _radius of 5.
            _radius = _rangeRectTransform.rect.height / 2f;
        }

        private void UpadateIndicatorPos()
        {
            // An Axis of (0.6, 0) with a _radius of 5 puts the target 3 units to the right of its
            // anchor.
            _circleRectTransform.anchoredPosition = joystick.Axis * _radius;
        }
    }
}
