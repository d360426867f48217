/*
 * Turns pointer presses and drags on a UI pad into a clamped direction (Axis), a facing angle and
 * a stream of press, long-press and drag events. Pointer callbacks set the press state and call
 * SetAxis and ThumbPosition, both of which scale by the Radius computed in Start. OnUpdate must be
 * called by another component each frame to advance the long-press timer, and LateUpdate clears
 * the one-frame flags. When a JoystickGroup is assigned, pressing one joystick cancels the one
 * held before it, and a later release of the cancelled press is ignored.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EvviDor.UI
{
    public class BaseJoystick : Selectable, IDragHandler {
        /// <summary>
        /// Each value selects one of the same-named events in DoJoystickEvent.
        /// </summary>
        public enum JoystickEvent : int
        {
            //按下按键事件
            OnPressDown          = 0,
            //按键抬起事件
            OnPressUp            = 1,
            //长按按下按键事件
            OnLongPressDown      = 2,
            //长按按键按下后抬起事件
            OnLongPressUp        = 3,
            //长按按键事件
            OnLongPress          = 4,
            //拖动事件
            OnDraging            = 5,
            //技能取消，抬起
            OnCancelRelease      = 6,
            //技能取消，停留
            OnCancelStay         = 7,
            //技能取消，离开
            OnCancelExit         = 8,
        }

        /// <summary>
        /// Subclasses overwrite Type in Awake: MoveJoystick sets Movement and PropJoystick sets
        /// Prop.
        /// </summary>
        public enum JoystickType : int
        {
            Movement    = 0,
            Skill       = 1,
            Prop        = 2,
            Attack      = 3,
        }
        
        public RectTransform Pad;
        public RectTransform Thumb;
        //按键类型
        public JoystickType Type;
        public JoystickGroup Group;
        public float LongPressTime = 1.0f;
        /// <summary>
        /// Set true by OnPointerDown and reset in LateUpdate, so it reads true only during the
        /// frame the press arrived in. It is not saved with the scene.
        /// </summary>
        [NonSerialized]
        public bool isPressDown;

        protected RectTransform GoupRectTransform;
        protected Image PadImage;
        protected Image ThumbImage;
        protected float Radius;
        protected bool _isLongPressDown;
        protected bool _isDrag;
        protected bool _isPressingDown;
        protected bool _isPressUp;
        protected float PressTime;
        protected float _eulerAngle;
        protected Vector2 _initSize;
        protected Vector2 _pressSize;
        
        #region 按键事件
        //按下按键事件
        public event Action<BaseJoystick> OnPressDown;
        //按键抬起事件
        public event Action<BaseJoystick> OnPressUp;
        //长按按下按键事件
        public event Action<BaseJoystick> OnLongPressDown;
        //长按按键按下后抬起事件
        public event Action<BaseJoystick> OnLongPressUp;
        //长按按键事件
        public event Action<BaseJoystick> OnLongPress;
        //拖动事件
        public event Action<BaseJoystick> OnDraging;
        
        //技能取消，抬起
        public event Action<BaseJoystick> OnCancelRelease;
        //技能取消，停留
        public event Action<BaseJoystick> OnCancelStay;
        //技能取消，离开
        public event Action<BaseJoystick> OnCancelExit;
        #endregion
        
        public bool IsPressingDown { get { return _isPressingDown; } }
        public bool IsPressUp { get { return _isPressUp; } }
        public bool IsDrag { get { return _isDrag; } }
        public Vector2 Axis { get; set; }
        /// <summary>
        /// The setter goes through SetAxis, so a value assigned here is divided by Radius and
        /// clamped rather than stored as a unit vector.
        /// </summary>
        public Vector2 norAxis { 
            get {
                return Axis.normalized;
            }
            set {
                SetAxis(value);
            }
        }
        public Vector2 OldAxis { get; set; }
        /// <summary>
        /// SetAxis writes the same value to Axis and OldAxis, but OnRelease and CancelControl zero
        /// only Axis. Only ClearState zeroes OldAxis, so this keeps the last direction after the
        /// stick is let go.
        /// </summary>
        public Vector2 OldRawAxis { get { return OldAxis.normalized; } }
        public float EulerAngle { get { return _eulerAngle; } }

        /// <summary>
        /// Resets every press flag and both axes to zero. Unlike CancelControl it also clears the
        /// angle, and it leaves the thumb where it is.
        /// </summary>
        public virtual void ClearState()
        {
            _isLongPressDown = false;
            _isDrag = false;
            _isPressingDown = false;

            _isPressUp = false;
            Axis = Vector2.zero;
            OldAxis = Axis;

            PressTime = 0;
            _eulerAngle = 0;
            isPressDown = false;
        }

        /// <summary>
        /// Pad and Thumb must be assigned before Awake runs.
        /// </summary>
        protected override void Awake()
        {
            PadImage = Pad.GetComponent<Image>();
            ThumbImage = Thumb.GetComponent<Image>();
        }

        protected override void Start() {
            if (Group != null) {
                GoupRectTransform = Group.GetComponent<RectTransform>();
            }
            ThumbPosition(Pad.position);
            // Radius is the farthest the thumb centre can move from the pad centre while staying
            // inside it. For example, a pad width of 200 and a thumb width of 80 give 100 - 40 =
            // 60.
            Radius = Pad.rect.width / 2 - Thumb.rect.width / 2;
        }
        
        //被外部调用
        public virtual void OnUpdate() {
            // PressTime grows only here, so long-press events depend on OnUpdate being called
            // every frame. The first call at or past LongPressTime raises OnLongPressDown, and
            // every later call while held raises OnLongPress.
            if (IsPressed() && _isPressingDown) {
                PressTime += Time.deltaTime;
                if(PressTime >= LongPressTime) {
                    if (!_isLongPressDown) {
                        DoJoystickEvent(JoystickEvent.OnLongPressDown);
                        _isLongPressDown = true;
                    } else {
                        DoJoystickEvent(JoystickEvent.OnLongPress);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the one-frame flags at the end of the frame in which they were raised.
        /// </summary>
        private void LateUpdate() {
            _isPressUp = false;
            isPressDown = false;
        }

        /// <summary>
        /// Registers with the group first, which cancels any other joystick it holds, and moves the
        /// pad to the end of its siblings so it draws above them. Axis is set before OnPress and
        /// OnPressDown, so handlers see the new direction.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData) {
            base.OnPointerDown(eventData);
            if (Group != null) {
                Group.SetControlJoystick(this);
                Pad.SetAsLastSibling();
            }
            _isPressingDown = true;
            isPressDown = true;
            PressTime = 0;
            SetAxis(eventData.position - (Vector2)Pad.position);
            OnPress(eventData);
            DoJoystickEvent(JoystickEvent.OnPressDown);
        }
        
        protected virtual void OnPress(PointerEventData eventData) {
            ThumbPosition(eventData.position);
        }
        
        /// <summary>
        /// Ignored unless this joystick holds a live press, so a drag that continues after the
        /// group cancelled the press changes nothing.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) {
            if (!_isPressingDown) return;
            _isDrag = true;

            SetAxis(eventData.position - (Vector2)Pad.position);
            ThumbPosition(eventData.position);
            DoJoystickEvent(JoystickEvent.OnDraging);
        }
        
        public override void OnPointerUp(PointerEventData eventData) {
            base.OnPointerUp(eventData);
            // A press that the group cancelled, or that never started, ends with no up events.
            if (!_isPressingDown) return;
            if (Group != null) {
                Group.SetNullControl();
            }
            // Which up event fires depends only on PressTime. With LongPressTime 1, a release at
            // PressTime 1.2 raises OnLongPressUp and one at 0.4 raises OnPressUp.
            if (PressTime >= LongPressTime) {
                DoJoystickEvent(JoystickEvent.OnLongPressUp);
            } else {
                DoJoystickEvent(JoystickEvent.OnPressUp);
            }
            PressTime = 0;

            _isDrag = false;
            _isLongPressDown = false;
            _isPressingDown = false;
            _isPressUp = true;
            // OnRelease runs last, after the flags are cleared. In this class it recentres the
            // thumb and zeroes Axis, while OldAxis keeps the last direction.
            OnRelease(eventData);
        }
        
        protected virtual void OnRelease(PointerEventData eventData) {
            ThumbPosition(Pad.position);

            Axis = Vector2.zero;
        }

        /// <summary>
        /// Moves the thumb toward the touch point but never beyond Radius. With Radius 50, an
        /// offset of (60, 80), whose length is 100, is scaled to (30, 40).
        /// </summary>
        protected virtual void ThumbPosition(Vector2 touchPosition) {
            Vector2 offset = touchPosition - (Vector2)Pad.position;
            float mag = offset.magnitude;
            if(mag > Radius) {
                offset = offset / mag * Radius;
            }

            Thumb.anchoredPosition = offset;
        }

        /// <summary>
        /// Axis becomes the offset divided by Radius, capped at length 1. With Radius 50, (15, 20)
        /// gives (0.3, 0.4) and (60, 80) gives (0.6, 0.8). A zero offset leaves Axis at zero.
        /// </summary>
        protected void SetAxis(Vector2 vector) {
            Axis = vector;
            float mag = Axis.magnitude;
            float factor = mag / Radius;

            if (factor >= 1) {
                Axis = Axis / mag;
            } else if (mag > 0) {
                Axis = Axis / mag * factor;
            }
            OldAxis = Axis;
            // The angle changes only for a non-zero offset, so it keeps its last value when the
            // touch is at the centre. It is measured from straight up: (0, 1) gives 0 degrees and
            // (1, 0) gives -90.
            if (mag >= 0.00001f) {
                _eulerAngle = Mathf.Atan2(Axis.y, Axis.x) / Mathf.Deg2Rad - 90;
            }
        }

        /// <summary>
        /// Public so JoystickGroup can raise OnCancelRelease on a joystick it cancels. An event
        /// with no subscribers is skipped.
        /// </summary>
        public void DoJoystickEvent(JoystickEvent evt) {
            switch (evt) {
                case JoystickEvent.OnPressDown:
                    if (OnPressDown != null) {
                        OnPressDown(this);
                    }
                    break;
                case JoystickEvent.OnPressUp:
                    if (OnPressUp != null) {
                        OnPressUp(this);
                    }
                    break;
                case JoystickEvent.OnLongPressDown:
                    if (OnLongPressDown != null) {
                        OnLongPressDown(this);
                    }
                    break;
                case JoystickEvent.OnLongPressUp:
                    if (OnLongPressUp != null) {
                        OnLongPressUp(this);
                    }
                    break;
                case JoystickEvent.OnLongPress:
                    if (OnLongPress != null) {
                        OnLongPress(this);
                    }
                    break;
                case JoystickEvent.OnDraging:
                    if (OnDraging != null) {
                        OnDraging(this);
                    }
                    break;
                case JoystickEvent.OnCancelRelease:
                    if (OnCancelRelease != null) {
                        OnCancelRelease(this);
                    }
                    break;
                case JoystickEvent.OnCancelStay:
                    if (OnCancelStay != null) {
                        OnCancelStay(this);
                    }
                    break;
                case JoystickEvent.OnCancelExit:
                    if (OnCancelExit != null) {
                        OnCancelExit(this);
                    }
                    break;
            }
        }

        protected Vector2 CalcUguiLocalPos(RectTransform rect, PointerEventData eventData) {
            return UnityHelper.ScreenPointToUguiPoint(rect, eventData);
        }

        /// <summary>
        /// Drops the current press and recentres the thumb without raising any event, keeping
        /// OldAxis and the angle. JoystickGroup raises OnCancelRelease right after calling this.
        /// </summary>
        public virtual void CancelControl() {
            Thumb.anchoredPosition = Vector2.zero;
            Axis = Vector2.zero;
            PressTime = 0;

            _isDrag = false;
            _isLongPressDown = false;
            _isPressingDown = false;
            _isPressUp = false;
            isPressDown = false;
        }
    }
}
