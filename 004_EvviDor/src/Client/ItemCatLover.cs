/*
 * Runs the base cast start, then spawns a Pussy projectile at castPos. It gives the projectile the
 * owner and skillRadius, starts it moving along castDir, and plays the shoot sound.
 */
using UnityEngine;

namespace EvviDor.Client {
    public class ItemCatLover : SkillShooter, IItemBehaviour {
        public override int state {
            get { return 0; }
        }
        public override byte muteType {
            get { return 0; }
        }
        protected override void OnStartCast() {
            base.OnStartCast();
            Pussy newProj = (Pussy)Instantiate(proj, castPos, Quaternion.identity);
            newProj.SetShooter(owner);
            newProj.SetProperty(skillRadius);
            newProj.StartMovement(castPos, castDir);
            owner.sound.PlayOneShot(_shootSfx.clip);
        }

        /// <summary>
        /// Left empty, so nothing runs here for this item.
        /// </summary>
        protected override void OnStartCasting() {
        }
    }
}
