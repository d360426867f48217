/*
 * Limits how often each target id can be damaged, using Time.time. When cd is zero or below, every
 * hit passes and nothing is recorded.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace EvviDor.Shared.Type
{
    [Serializable]
    public class DamageCd
    {
        public float cd;
        private Dictionary<int, float> _damageTable;

        public DamageCd()
        {
            _damageTable = new Dictionary<int, float>();
        }

        public DamageCd(float value) : this()
        {
            cd = value;
        }

        public bool CanDamage(int id)
        {
            if (cd <= 0f) return true;
            if(!_damageTable.TryGetValue(id, out var time))
            {
                _damageTable[id] = Time.time;
                return true;
            }
            // A hit passes only if strictly more than cd seconds have passed since the last
            // passing hit, and a failed check keeps the old time. With cd 0.5, hits at 1.0, 1.3
            // and 1.6 pass, fail and pass.
            var success = (Time.time - time) > cd;
            if (success) _damageTable[id] = Time.time;
            return success;
        }

        public void Reset()
        {
            _damageTable.Clear();
        }

        public bool CanDamage(RaycastHit2D hit)
        {
            return CanDamage(hit.collider.GetInstanceID());
        }

        public bool CanDamage(Collider2D hit)
        {
            return CanDamage(hit.GetInstanceID());
        }
    }
}
