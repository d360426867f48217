/*
 * Plays the client-side visuals for a blink item: it reads a start point from the cast parameter,
 * then drops one spark there and another at the owner's position. It plays the blink sound on the
 * owner, and shows the screen effect only on the client that has authority.
 */
using UnityEngine;
using Krowten;
using EvviDor.Shared;
using EvviDor.Shared.Tool;

namespace EvviDor.Client {
    public class ItemBlink : SkillPositive, IItemBehaviour {
        [SerializeField]
        private AudioAsset _blinkSfx;

        public Transform startSpark;
        public Transform endSpark;

        public override int state {
            get { return 0; }
        }

        public override bool autoAimAffectByMove {
            get { return true; }
        }

        public override float muteTime {
            get { return 0.2f; }
        }

        protected override void OnStartCast() {
            if (authority) {
                Singleton<ScreenEffect>.instance.StartBlinkVfx();
            }
            // The start point has to be read from the parameter stream here, because the owner's
            // position is already used for the other spark.
            Vector2 start = parameter.reader.ReadVector2();
            Instantiate(startSpark, start, Quaternion.identity);
            Instantiate(endSpark, owner.position, Quaternion.identity);
            owner.sound.PlayOneShot(_blinkSfx.clip);
        }
    }
}
