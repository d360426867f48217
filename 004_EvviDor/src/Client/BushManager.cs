/*
 * Each frame, tests tracked players against groups of bushes and lets every bush advance its own
 * state. Bushers are added from players and removed either by id or once their transform is
 * destroyed. LateUpdate checks each busher that is not already bushing against a group's cached
 * bounds. If it is inside them, or the group is a bypass group, its position is passed to every
 * bush of that group. KickFromBush starts a busher's timer only while it is inside a bush.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class BushManager : Singleton<BushManager>
    {
        [Serializable]
        public class BushGroup
        {
            [SerializeField] private Collider2D group;
            [NonSerialized] public Bush[] bushes;
            [NonSerialized] public Bounds bounds;
            public bool bypass;

            /// <summary>
            /// Bounds are cached before the collider may be disabled, and inactive child bushes are
            /// included in the list.
            /// </summary>
            public void InitBush()
            {
                bounds = group.bounds;
                bushes = group.GetComponentsInChildren<Bush>(true);
                if (!bypass)
                {
                    group.enabled = false;
                }
            }
        }

        private List<Busher> _bushers;
        [SerializeField]private BushGroup[] _bushGroups;

        protected override void OnAwake()
        {
            _bushers = new List<Busher>(20);

            for (int i = _bushGroups.Length, j = 0; j < i; j++)
            {
                _bushGroups[j].InitBush();
            }
        }

        private void LateUpdate()
        {
            for (int i = _bushGroups.Length, j = 0; j < i; j++)
            {
                BushGroup group = _bushGroups[j];
                int bushCount = group.bushes.Length;
                // Dead bushers are removed in place, so the index and the count both step back by
                // one to reach the next entry.
                for (int k = _bushers.Count, m = 0; m < k; m++)
                {
                    Busher bsh = _bushers[m];
                    if (bsh.dead)
                    {
                        _bushers.RemoveAt(m);
                        --m;
                        k--;
                        continue;
                    }

                    if (bsh.bushing)
                        continue;
                    Vector3 point = bsh.transform.position;

                    // The cast drops z, so only x and y are tested against the group bounds.
                    if (group.bypass || group.bounds.Contains((Vector2)point))
                    {
                        for (int n = 0; n < bushCount; n++)
                        {
                            group.bushes[n].BushEnterTest(point, bsh);
                        }
                    }
                }

                // Every bush of the group ticks once per frame, whether or not any busher was near
                // it.
                for (int l = 0; l < bushCount; l++)
                {
                    group.bushes[l].BushTicking();
                }
            }
        }

        public void AddBushit(Player shit)
        {
            _bushers.Add(new Busher {bushit = shit, transform = shit.transform});
        }

        /// <summary>
        /// Removes only the first busher with a matching id; nothing happens if none matches.
        /// </summary>
        public void RemoveBushit(IBushit shit)
        {
            for (int i = _bushers.Count, j = 0; j < i; j++)
            {
                Busher busher = _bushers[j];
                if (busher.bushit.id == shit.id)
                {
                    _bushers.RemoveAt(j);
                    return;
                }
            }
        }

        public Busher FindBusher(int id)
        {
            for (int i = _bushers.Count, j = 0; j < i; j++)
            {
                Busher busher = _bushers[j];
                if (busher.bushit.id == id)
                {
                    return busher;
                }
            }
            return null;
        }

        public void KickFromBush(int id, float time)
        {
            Busher busher = FindBusher(id);
            if (busher != null && busher.insideBush)
            {
                busher.bushTime.Start(time);
            }
        }
    }
}
