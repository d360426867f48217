/*
 * A fire button for a SwitchJoystick that shrinks to 80 percent of its size while pressed. While
 * it is held, each externally driven OnUpdate call fires one Shot, and on release it clears the
 * stick's IsShot and Axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvviDor.UI
{
    public partial class ShotButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public SwitchJoystick SwitchJoystick;

        RectTransform _rectTrans;
        bool _isPress;
        Vector2 _initSize, _pressSize;

        void Awake()
        {
            _rectTrans = GetComponent<RectTransform>();
            _initSize = _rectTrans.sizeDelta;
            // The pressed size is 80 percent of the starting size, so 100 by 100 becomes 80 by 80.
            _pressSize = _rectTrans.sizeDelta *  0.8f;
            _isPress = false;
        }

        public void OnUpdate()
        {
            if (_isPress)
            {
                SwitchJoystick.Shot();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _rectTrans.sizeDelta = _pressSize;
            _isPress = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _isPress = false;
            _rectTrans.sizeDelta = _initSize;
            SwitchJoystick.IsShot = false;
            SwitchJoystick.Axis = Vector2.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _isPress = true;
        }
    }
}
