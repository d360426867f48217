/*
 * Only plays the erase sound through the owner's sound source when the cast starts; muteType and
 * state are both fixed at 0.
 */
using UnityEngine;

namespace EvviDor.Client {
    public class ItemWidowMaker : SkillPositive, IItemBehaviour {
        [SerializeField]
        protected AudioAsset _eraseSfx;

        public override byte muteType {
            get { return 0; }
        }

        public override int state {
            get { return 0; }
        }

        protected override void OnStartCast() {
            owner.sound.PlayOneShot(_eraseSfx.clip);
        }
    }
}
