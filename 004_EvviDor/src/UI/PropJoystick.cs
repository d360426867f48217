/*
 * A skill joystick for an item slot. The icon and count appear once SetItemSlot gets a non-zero
 * count, which also raises onPickItem with the item id. A count of zero from either setter hides
 * them and stops the bound skill's cooldown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EvviDor.Shared.Config;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class PropJoystick : SkillJoystick
    {
        public Image PropIcon;
        public Text  PropCount;

        public event Action<int> onPickItem;

        protected override void Awake() {
            base.Awake();
            this.Type = JoystickType.Prop;

            PropIcon.gameObject.SetActive(false);
            PropCount.gameObject.SetActive(false);
        }

        protected override bool CanUse()
        {
            // Usable only while a skill is bound and its cooldown member tests true.
            return bindSkill && bindSkill.cooldown;
        }

        public void SetItemSlot(ItemConfig c, int count) {
            if (count == 0) {
                ResetItemSlot();
                return;
            }

            PropIcon.sprite = Util.Icon(c);
            PropIcon.gameObject.SetActive(true);
            if (!PropCount.gameObject.activeSelf) {
                PropCount.gameObject.SetActive(true);
            }
            ItemCountText(count);

            if (this.onPickItem != null) {
                onPickItem(c.id);
            }
        }

        public void SetItemCount(int count) {
            if (count == 0) {
                ResetItemSlot();
            }
            else {
                ItemCountText(count);
            }
        }

        private void ItemCountText(int count) {
            PropCount.text = count.ToString();
        }

        private void ResetItemSlot() {
            ResetSkill();
            PropIcon.gameObject.SetActive(false);
            PropCount.gameObject.SetActive(false);
        }

        private void ResetSkill() {
            if (bindSkill) {
                StopCooldown();
            }
        }

        /// <summary>
        /// Stops the previous skill's cooldown before rebinding. The new skill must not be null,
        /// because its component and config are read at once.
        /// </summary>
        public override void SetSkill(SkillBehaviour skill) {
            ResetSkill();
            bindSkill = skill;
            joystickOption = skill.GetComponent<IJoystickOption>();

            SkillIcon.sprite = Util.Icon(skill.config);
            PropIcon.gameObject.SetActive(true);
        }
    }
}
