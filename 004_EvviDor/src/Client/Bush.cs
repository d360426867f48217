/*
 * Tracks which Busher objects are inside a bush's area and notifies their bushit handlers as they
 * enter and leave. The area is the collider's bounds, captured in Awake. The collider is then
 * switched off, so containment is tested by position rather than by physics. BushEnterTest adds a
 * busher and sends enter events to it and to every live member. BushTicking runs per tick: it
 * removes dead or departed bushers and ends bushing for members that are no longer bushable.
 */
using System.Collections.Generic;
using System.Linq;
using Krowten.Core;
using EvviDor.Shared.Config;
using UnityEngine;

namespace EvviDor.Client
{
    public class Bush : MonoBehaviour, IIdentifier
    {
        [SerializeField]
        private int _id;
        [System.NonSerialized]
        public bool activated = true;
        
        
        private List<Busher> _bushers;
        private Bounds _bounds;

        public int id { get { return _id; } }

        private void Awake()
        {
            _bushers = new List<Busher>(10);
            var col = GetComponent<Collider2D>();
            // The bounds are copied once, so a bush that moves later still tests against its
            // starting area.
            _bounds = col.bounds;

            col.enabled = false;
        }

        /// <summary>
        /// Drops dead or departed bushers and tells the members of each departure; call once per tick.
        /// </summary>
        public void BushTicking()
        {
            var totalCount = _bushers.Count;

            for (var i = 0; i < totalCount; ++i)
            {
                var busher = _bushers[i];

                if (busher.dead)
                {
                    _bushers.RemoveAt(i);
                    // Stepping back keeps the index on the element that slid into slot i.
                    --i;
                    --totalCount;
                    continue;
                }

                var pos = busher.transform.position;

                var outOfBush = !_bounds.Contains(pos);

                busher.insideBush = !outOfBush;

                if (outOfBush)
                {
                    busher.bushing = false;
                    busher.bushTime.Reset();
                    busher.bushit.OnExitBush();
                    // Every live member, the busher included, is told that it left.
                    for (var j = 0; j < totalCount; ++j)
                    {
                        var neighbor = _bushers[j];
                        if (neighbor.dead) continue;
                        neighbor.bushit.OnExitedBush(busher.bushit);
                    }
                    _bushers.RemoveAt(i);
                    --i;
                    --totalCount;
                    continue;
                }

                // A member that stays inside but is no longer bushable loses bushing but stays in
                // the list, so a later exit still notifies the others.
                if (busher.bushing && !busher.bushable)
                {
                    busher.bushing = false;
                    busher.bushit.OnExitBush();
                }
            }
        }

        public void BushEnterTest(Vector2 pos, Busher busher)
        {
            if(!activated) return;

            var bushable = busher.bushable;

            var inBush = _bounds.Contains(pos);

            busher.insideBush = inBush;

            if (bushable && inBush)
            {
                _bushers.Add(busher);
                busher.bushing = true;
                busher.bushit.OnEnterBush();

                var totalCount = _bushers.Count;

                // The new busher is already in the list, so it is also paired with itself here.
                for (var i = 0; i < totalCount; ++i)
                {
                    var neighbor = _bushers[i];
                    if (neighbor.dead) continue;
                    busher.bushit.OnEnterBush(neighbor.bushit);
                    neighbor.bushit.OnEnteredBush(busher.bushit);
                }
            }
        }
    }
}
