/*
 * On-screen controls. The panel holds the move, attack, target-switch, two skill and two item
 * joysticks, ticks each of them every frame from Update, and clears them together in ClearState.
 * The targeting callbacks swap the free and lock buttons and start or stop the switch joystick.
 * SendBullshit hands short text to Player.local.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvviDor.UI {
    using Client;
    using Shared.Tool;
    using UnityEngine.UI;

    public class PadUiew : BaseUiew<PadUiew> {

        public AttackJoystick AttackJoystick;
        public SwitchJoystick SwitchJoystick;
        public MoveJoystick MoveJoystick;
        public SkillJoystick skillJoystick1;
        public PropJoystick itemJoystick1;
        public PropJoystick itemJoystick2;
        public SkillJoystick skillJoystick2;
        public EmojiPallete paintPallete;

        public GameObject freeAttackButton;
        public GameObject lockAttackButton;

        public InputField bullshitInput;

        public void ClearState () {
            MoveJoystick.ClearState ();
            itemJoystick1.ClearState ();
            itemJoystick2.ClearState ();
            AttackJoystick.ClearState ();
            SwitchJoystick.ClearState ();
            skillJoystick1.ClearState ();
            skillJoystick2.ClearState ();
        }

        /// <summary>
        /// Whatever value is given, free targeting shuts the switch joystick down and lock
        /// targeting launches it. value only decides which button shows and whether the attack
        /// joystick is active.
        /// </summary>
        public void OnFreeTargeting (bool value) {
            freeAttackButton.SetActive (!value);
            lockAttackButton.SetActive (value);
            AttackJoystick.gameObject.SetActive (value);
            SwitchJoystick.Shutdown ();
        }

        public void OnLockTargeting (bool value) {
            lockAttackButton.SetActive (!value);
            freeAttackButton.SetActive (value);
            SwitchJoystick.Launch ();
            AttackJoystick.gameObject.SetActive (!value);
        }

        public void UpdateLockTarget (Player target) {
            SwitchJoystick.UpdateTarget (target);
        }

        /// <summary>
        /// Index 0 gives the first stick and any other index the second, so 1 and 5 both return the
        /// second one.
        /// </summary>
        public SkillJoystick GetSkillStick (int ind) {
            return ind == 0 ? skillJoystick1 : skillJoystick2;
        }

        public PropJoystick GetItemStick (int ind) {
            return ind == 0 ? itemJoystick1 : itemJoystick2;
        }

        void Update () {
            MoveJoystick.OnUpdate ();
            itemJoystick1.OnUpdate ();
            itemJoystick2.OnUpdate ();
            AttackJoystick.OnUpdate ();
            SwitchJoystick.OnUpdate ();
            skillJoystick1.OnUpdate ();
            skillJoystick2.OnUpdate ();
        }

        public void InitPaintPallete (UserEmoji[] data) {
            paintPallete.InitPallete (data);
        }

        public void SendBullshit () {
            var text = bullshitInput.text;
            // Accepts 1 to 49 characters. Empty or longer text stays in the field.
            if (!string.IsNullOrEmpty (text) && text.Length < 50) {
                Player.local.bullshit.AddBullshit(text);
                bullshitInput.text = string.Empty;
            }
        }
    }
}
