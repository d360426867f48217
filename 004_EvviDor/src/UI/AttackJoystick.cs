/*
 * An attack stick whose pad appears only when a press lands on the thumb, and which starts aimed
 * where the move joystick last pointed. A press raises OnPressDown at once with the move stick's
 * axis and angle. The thumb follows the finger only after it leaves a dead zone, and release or
 * cancel hides the pad and clears both flags.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvviDor.UI
{
    public class AttackJoystick : BaseJoystick
    {
        public float PadNormalAlpha = 0.5f;
        public float PadTouchAlpha = 1.0f;
        public float ThumbNormalAlpha = 0.5f;
        public float ThumbTouchAlpha = 1.0f;

        private bool _isLeaveThumb;
        private bool _isShowPad;

        private MoveJoystick _moveJoystick;

        protected override void Awake()
        {
            base.Awake();

            Type = JoystickType.Attack;
        }

        protected override void Start()
        {
            _moveJoystick = PadUiew.current.MoveJoystick;

            PadImage.CrossFadeAlpha(PadNormalAlpha, 0, true);

            _initSize = Thumb.sizeDelta;
            _pressSize = Thumb.sizeDelta * 0.8f;

            base.Start();

            // Half the pad height less half the pressed thumb height keeps the shrunken thumb
            // inside the pad. A 200-high pad and a 100-high thumb give 100 - 40 = 60.
            Radius = Pad.rect.height * 0.5f - (Thumb.rect.height * 0.8f * 0.5f);

            PadImage.enabled = false;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            Vector2 vec = CalcUguiLocalPos(Pad, eventData);
            // base.OnPointerDown is not called here. Only presses within half the thumb height of
            // the pad's origin count: with a 100-high thumb, a press 40 away starts control and
            // one 60 away is ignored.
            if (vec.magnitude <= Thumb.rect.height / 2f)
            {
                _isShowPad = true;
                Thumb.sizeDelta = _pressSize;
                PadImage.enabled = true;
                PadImage.CrossFadeAlpha(PadTouchAlpha, 0.01f, true);
                ThumbImage.CrossFadeAlpha(ThumbTouchAlpha, 0.01f, true);
                DefaultFollowHandler(_moveJoystick.OldAxis, _moveJoystick.EulerAngle);
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (!_isShowPad) return;
            Thumb.sizeDelta = _initSize;
            base.OnPointerUp(eventData);
            PadImage.CrossFadeAlpha(PadNormalAlpha, 0.01f, true);
            ThumbImage.CrossFadeAlpha(ThumbNormalAlpha, 0.01f, true);
            PadImage.enabled = false;
            _isLeaveThumb = false;
            _isShowPad = false;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            // Drags of presses that started outside the thumb are ignored, as their releases are.
            if (!_isShowPad) return;
            Vector2 vec = CalcUguiLocalPos(Pad, eventData);
            if (!_isLeaveThumb)
            {
                // The dead zone is a quarter of the thumb height, 25 for a 100-high thumb. Until
                // the drag passes it, the axis stays as copied from the move stick. After that,
                // every drag goes to the base until release or cancel.
                if (vec.magnitude > Thumb.rect.height / 4f)
                {
                    _isLeaveThumb = true;

                    base.OnDrag(eventData);
                }
            }
            else
            {
                base.OnDrag(eventData);
            }
        }

        public override void CancelControl()
        {
            PadImage.CrossFadeAlpha(PadNormalAlpha, 0.01f, true);
            ThumbImage.CrossFadeAlpha(ThumbNormalAlpha, 0.01f, true);
            PadImage.enabled = false;
            _isLeaveThumb = false;
            _isShowPad = false;

            base.CancelControl();
        }

        /// <summary>
        /// Does the press setup itself instead of through the base. It claims the group, raises the
        /// pad above its siblings, marks the press, zeroes PressTime, and seeds Axis, OldAxis and
        /// the angle before firing OnPressDown, so subscribed indicators open already pointing that
        /// way.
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
            OldAxis = Axis;
            _eulerAngle = angle;

            DoJoystickEvent(JoystickEvent.OnPressDown);
        }
    }
}
