/*
 * Shows a range circle sized from the range alone. It turns red while the joystick is in its
 * cancel state and white when the stick leaves that state or is released there, and it adds
 * nothing to the base's press and drag handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class RotationIndicator : BaseIndicator
    {
        public Image RangeImage;
        private RectTransform _rangeRect;

        protected override void Awake()
        {
            base.Awake();
            _rangeRect = RangeImage.rectTransform;
        }

        protected override void OnCancelExit(BaseJoystick joystick)
        {
            RangeImage.color = Color.white;
            base.OnCancelExit(joystick);
        }

        protected override void OnCancelRelease(BaseJoystick joystick)
        {
            RangeImage.color = Color.white;
            base.OnCancelRelease(joystick);
        }

        protected override void OnCancelStay(BaseJoystick joystick)
        {
            RangeImage.color = Color.red;
            base.OnCancelStay(joystick);
        }

        /// <summary>
        /// The radius argument is ignored; a range of 4 gives an 8 by 8 image.
        /// </summary>
        public override void ChangeIndicatorSize(float radius, float range)
        {
            //射击距离，意味着放射指示器需要的直径
            _rangeRect.sizeDelta = new Vector2(2 * range, 2 * range);
        }
    }
}
