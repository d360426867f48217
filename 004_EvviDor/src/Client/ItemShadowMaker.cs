/*
 * Creates one inactive Bald instance as a child in Awake and reuses it for every cast. It is
 * started with the item config and updated with the owner each casting frame. It is shut down on
 * completion, on shutdown, or as soon as the owner is dead.
 */
using UnityEngine;

namespace EvviDor.Client {
    public class ItemShadowMaker : SkillPositive, IItemBehaviour {
        public Bald dyingLight;
        private Bald _light;

        public override int state {
            get { return 0; }
        }

        public override byte muteType {
            get { return 0; }
        }

        protected override void Awake() {
            base.Awake();
            _light = Instantiate(dyingLight, transform);
            _light.gameObject.SetActive(false);
        }

        protected override void OnStartCast() {
            _light.StartLight(config);
        }

        protected override void OnCasting(float time) {
            // Checked every frame, so the light ends on the first casting frame where the owner is
            // dead.
            if(owner.dead) {
                _light.Shutdown();
                return;
            }
            _light.LightUpdate(owner);
        }

        protected override void OnCastComplete() {
            _light.Shutdown();
        }

        protected override void OnShutdown() {
            _light.Shutdown();
        }
    }
}
