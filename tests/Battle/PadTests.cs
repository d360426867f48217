using EvviDor.Client;
using EvviDor.UI;
using UnityEngine;
using Xunit;

namespace EvviDor.Tests
{
    /// The battle pad's sticks as a user holds them (BattleRun: the program started straight into battle).
    public class PadTests : BattleRun
    {
        static PadUiew Pad => BaseUiew<PadUiew>.current;

        /// Presses a stick of the pad and holds it at its pad's centre (until Typed up).
        static void Hold(string stick)
        {
            var at = LoginHarness.Find("PadUiew(Clone)/" + stick).GetComponent<BaseJoystick>().Pad.position;
            Typed($"drag PadUiew(Clone)/{stick} {at.x} {at.y}");
        }

        [Fact]
        public void TheMoveStickHeldAtItsCentreGivesNoDirection()
        {
            Join();
            var at = Pad.MoveJoystick.ThumbArea.rectTransform.position;
            Typed($"drag PadUiew(Clone)/MoveJoystick {at.x} {at.y}");
            Assert.Equal(Vector2.zero, Pad.MoveJoystick.Axis);
            Typed("drag PadUiew(Clone)/MoveJoystick up");
        }

        [Fact]
        public void ATapOnTheTargetStickLeavesAHeldSkillStickToBeCancelledByTheNext()
        {
            Join();
            Typed("click PadUiew(Clone)/lockAttackButton");
            Hold("skillJoystick1");
            Assert.True(Pad.skillJoystick1.CancelBtn.gameObject.activeSelf);
            Typed("click PadUiew(Clone)/SwitchJoystick");
            Hold("skillJoystick2");
            Assert.False(Pad.skillJoystick1.CancelBtn.gameObject.activeSelf);
            Typed("drag PadUiew(Clone)/skillJoystick2 up");
            Typed("drag PadUiew(Clone)/skillJoystick1 up");
        }
    }
}
