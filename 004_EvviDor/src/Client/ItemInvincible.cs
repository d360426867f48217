/*
 * Loops the use sound on this object's AudioSource from cast start until shutdown. The source is
 * fetched in Awake, so the object needs one attached.
 */
using UnityEngine;

namespace EvviDor.Client {
    public class ItemInvincible : SkillPositive, IItemBehaviour {
        public override int state {
            get { return 0; }
        }

        public override byte muteType {
            get { return 0; }
        }

        protected override void Awake() {
            base.Awake();
            _audio = GetComponent<AudioSource>();
        }

        [SerializeField]
        private AudioAsset _useSfx;

        private AudioSource _audio;

        protected override void OnStartCast() {
            _audio.clip = _useSfx.clip;
            _audio.loop = true;
            _audio.Play();
        }

        /// <summary>
        /// Only shutdown stops the loop, since OnCastComplete is not overridden here.
        /// </summary>
        protected override void OnShutdown() {
            _audio.Stop();
        }
    }
}
