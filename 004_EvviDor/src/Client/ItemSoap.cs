/*
 * Draws a synced trail of points as a line during the cast and pops pooled soap effects at random
 * trail points on a cooldown. Points arrive through the _points sync list, whose onAdd handler
 * extends the line. OnCasting then slides the newest vertex toward the latest point at _delta
 * units per second, so the line grows smoothly instead of jumping.
 */
using UnityEngine;
using Krowten;
using Krowten.Core;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client {
    public class ItemSoap : SkillPositive, IItemBehaviour {
        LineRenderer _liner;

        [SerializeField]
        Cooldown _popcd;

        [SerializeField]
        ParticleSystem _soap;
        ComponentPool<Transform> _soapool;

        int _lastIndex;
        Vector2 _lastPoint, _currentPoint;

        SyncList<SyncVector2> _points = new SyncList<SyncVector2>(1, 50);

        public override byte muteType { get { return 0; } }

        public override int state {
            get { return 0; }
        }

        [SerializeField]
        float _delta = 4;

        protected override void Awake() {
            base.Awake();
            // The list is registered and the handler attached in Awake, before any points can
            // arrive.
            AddSyncList(_points);
            _points.onAdd += OnAddPoint;
            _liner = GetComponentInChildren<LineRenderer>();
            _soapool = new ComponentPool<Transform>(_soap.transform, 30);
        }

        protected override void OnStartCast() {
            _liner.enabled = true;
            _liner.positionCount = 0;
            _liner.endWidth = _liner.startWidth = skillRadius;
        }

        void OnAddPoint(int ind, SyncVector2 point) {
            _liner.positionCount = _points.Count;
            // For a later point, the previous vertex is pinned to its final spot and the new
            // vertex starts there, to be slid forward by OnCasting; the first point is placed
            // directly.
            if(ind > 0) {
                _currentPoint = _lastPoint;
                _liner.SetPosition(_lastIndex, _lastPoint);
                _liner.SetPosition(ind, _lastPoint);
            } else {
                _liner.SetPosition(ind, point.value);
            }
            _lastIndex = ind;
            _lastPoint = point;
        }

        protected override void OnCasting(float time) {
            if(_popcd.Update()) {
                _popcd.Reset();
                var trs = _soapool.Spawn();
                // Each pop reuses a pooled transform placed at a point chosen by _points.Random().
                trs.position = _points.Random().value;
            }

            // With one point or none there is no segment to animate.
            if(_points.Count <= 1) {
                return;
            }
            // At _delta 4 and 60 frames per second, the vertex moves about 0.067 units per frame.
            _currentPoint = Vector2.MoveTowards(_currentPoint, _lastPoint, _delta * Time.deltaTime);
            _liner.SetPosition(_lastIndex, _currentPoint);
        }

        protected override void OnCastComplete() {
            _liner.enabled = false;
        }

        protected override void OnShutdown() {
            _liner.enabled = false;
        }

        void OnDestroy() {
            // Pooled instances are cleared along with this object.
            _soapool.Clear();
        }
    }
}
