/*
 * Shows a TexasRanger effect around the caster. It is created on the first cast and reused,
 * started at this object's position with twice skillRadius, and moved to this position during
 * OnPreCasting. It is hidden on completion or shutdown and destroyed with this object.
 */
using UnityEngine;

namespace EvviDor.Client {
    public class ItemVibrator : SkillPositive, IItemBehaviour {
        [SerializeField]
        TexasRanger _ranger;

        TexasRanger _current;

        public override byte muteType {
            get { return 0; }
        }

        protected override void OnStartCast() {
            if(!_current) {
                _current = Instantiate(_ranger);
            }
            _current.StartRanger(transform.position, skillRadius * 2, -1);
        }

        protected override void OnPreCasting(float time) {
            _current.PositionUpdate(transform.position);
        }

        protected override void OnCastComplete() {
            if(_current) {
                // Deactivated rather than destroyed so the next cast can reuse the same instance.
                _current.gameObject.SetActive(false);
            }
        }

        protected override void OnShutdown() {
            OnCastComplete();
        }

        
        void OnDestroy() {
            if(_current) {
                Destroy(_current.gameObject);
                _current = null;
            }
        }
    }
}
