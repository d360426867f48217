/*
 * Runs the base cast start, then plays the assigned clip at this object's position through a
 * one-off audio source.
 */
using UnityEngine;

namespace EvviDor.Client {
    public class ItemColossus : SkillPositive, IItemBehaviour {
        public AudioAsset sound;
        public override int state {
            get { return 0; }
        }

        protected override void OnStartCast() {
            base.OnStartCast();
            AudioSource.PlayClipAtPoint(sound.clip, transform.position);
        }
    }
}
