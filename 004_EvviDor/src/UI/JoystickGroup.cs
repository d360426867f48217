/*
 * Keeps at most one joystick of a group in control. A press on a different joystick resets the
 * previous holder with CancelControl and then raises its OnCancelRelease, and a release clears the
 * holder.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace EvviDor.UI
{
    public class JoystickGroup : MonoBehaviour
    {
        private BaseJoystick _curControl;

        public void SetControlJoystick(BaseJoystick joystick)
        {
            if (_curControl != null && _curControl != joystick) {
                _curControl.CancelControl();
                _curControl.DoJoystickEvent(BaseJoystick.JoystickEvent.OnCancelRelease);

                //设置为新的控制对象
                _curControl = joystick;
            }
            else {
                _curControl = joystick;
            }
        }

        public void SetNullControl()
        {
            _curControl = null;
        }
    }
}
