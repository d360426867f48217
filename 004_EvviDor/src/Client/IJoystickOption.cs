/*
 * Provides one read-only option that joystick handling can consult.
 */
namespace EvviDor.Client
{
    public interface IJoystickOption
    {
        /// <summary>
        /// 点击屏幕直接自动瞄准时，射线检测到人物时是否同时会跟随移动
        /// 不能是在移动的时候，点击会使玩家立即移动
        /// </summary>
        bool autoAimAffectByMove { get; }
    }
}
