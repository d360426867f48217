/*
 * A movement stick whose base, ThumbArea, jumps to the touch point inside Pad unless the touch
 * lands on it. The thumb, Axis and arrow angle are all measured from that base, and on release the
 * base returns to its starting spot.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EvviDor.Shared;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class MoveJoystick : BaseJoystick {
        public Image ThumbArea;
        public RectTransform Arrow;
        private Image _arrowImage;

        private Vector3 _initPos;
        private Vector3 _minPos;
        private Vector3 _maxPos;

        public float PadNormalAlpha  = 0.5f;
        public float PadTouchAlpha   = 1.0f;
        public float ThumbNormalAlpha = 0.5f;
        public float ThumbTouchAlpha  = 1.0f;
        public float ArrowNormalAlpha = 0.5f;
        public float ArrowTouchAlpha  = 1.0f;

        protected override void Awake() {
            base.Awake();
            this.Type = JoystickType.Movement;
        }

        /// <summary>
        /// Base Start is not called here, so Radius comes from ThumbArea rather than Pad. The
        /// starting angle -90 matches OldAxis (1, 0) under the formula in SetAxis.
        /// </summary>
        protected override void Start() {
            _initPos = ThumbArea.rectTransform.localPosition;
            _eulerAngle = -90;
            OldAxis = new Vector2(1f, 0);

            ThumbArea.CrossFadeAlpha(PadNormalAlpha, 0, true);

            _arrowImage = Arrow.GetComponentInChildren<Image>();
            _arrowImage.CrossFadeAlpha(ArrowNormalAlpha, 0, true);
            // Clamp bounds for the base in Pad-local space, keeping it 25 units in from the lower
            // and left edges. A Pad of 400 by 300 and a ThumbArea of 200 by 200 give a minimum of
            // (-75, -25) and a maximum of (100, 100).
            _minPos = new Vector3(-Pad.rect.width / 2 + ThumbArea.rectTransform.rect.width / 2 + 25, -Pad.rect.height / 2 + ThumbArea.rectTransform.rect.height / 2+25, 0);
            _maxPos = new Vector3(ThumbArea.rectTransform.rect.width / 2, ThumbArea.rectTransform.rect.height / 2, 0);

            Radius = ThumbArea.rectTransform.rect.width / 2 - Thumb.rect.width / 2;
        }

        /// <summary>
        /// Replaces the base handler entirely, so the group is not told of this press and
        /// isPressDown stays false.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData) {
            _isPressingDown = true;
            PressTime = 0;

            Vector2 touchPosition = CalcUguiLocalPos(Pad, eventData);
            Vector2 offset = touchPosition - new Vector2(ThumbArea.transform.localPosition.x, ThumbArea.transform.localPosition.y);
            // A touch within half the thumb's height of the base leaves the base in place. Any
            // other touch moves the base there, clamped, before the thumb is placed.
            if (offset.magnitude <= Thumb.rect.height / 2)
            {
                ThumbPosition(touchPosition);
            }
            else
            {
                float x = Mathf.Clamp(touchPosition.x, _minPos.x, _maxPos.x);
                float y = Mathf.Clamp(touchPosition.y, _minPos.y, _maxPos.y);
                ThumbArea.rectTransform.localPosition = new Vector3(x, y);
                ThumbPosition(touchPosition);
            }
            
            // OnPressDown is raised before SetAxis, so its handlers still read the Axis from
            // before this press. OnDrag keeps the same order.
            DoJoystickEvent(JoystickEvent.OnPressDown);
            SetAxis(eventData.position - (Vector2)ThumbArea.rectTransform.position);
            ShowArrowDirection();
        }
        
        public override void OnPointerUp(PointerEventData eventData) {
            // The base is restored before the base handler runs, so OnRelease sees a zero offset
            // and centres the thumb.
            ThumbArea.rectTransform.localPosition = _initPos;
            base.OnPointerUp(eventData);
        }
        
        public override void OnDrag(PointerEventData eventData) {
            if (!_isPressingDown) return;
            _isDrag = true;
            DoJoystickEvent(JoystickEvent.OnDraging);
            ThumbPosition(CalcUguiLocalPos(Pad, eventData));
            SetAxis(eventData.position - (Vector2)ThumbArea.rectTransform.position);
            ShowArrowDirection();
        }

        protected override void OnRelease(PointerEventData eventData) {
            ThumbPosition(ThumbArea.rectTransform.localPosition);
            Axis = Vector2.zero;
        }

        protected override void ThumbPosition(Vector2 touchPosition) {
            Vector2 offset = touchPosition - (Vector2)ThumbArea.rectTransform.localPosition;
            float mag = offset.magnitude;
            if(mag > Radius)
            {
                offset = offset / mag * Radius;
            }
            Thumb.anchoredPosition = offset;
        }

        private void ShowArrowDirection() {
            Arrow.localEulerAngles = new Vector3(0, 0, EulerAngle);
        }
    }
}
