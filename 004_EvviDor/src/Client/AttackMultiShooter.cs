/*
 * Variant of the shooter that keeps several projectile prefabs, each with its own pool keyed by
 * prefab id. Each attack message carries a local id byte and then a prefab id byte. The projectile
 * is spawned from the matching pool and handed to the shared BulletMaker.
 */
using System.Collections.Generic;
using UnityEngine;
using EvviDor.Client;
using EvviDor.Shared.Type;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    public class AttackMultiShooter : AttackShooter
    {
        [SerializeField]
        private Projectile[] _prefabs;
        private Dictionary<int, ObjectPool<Projectile>> _bulletsPool;
        /// <summary>
        /// Replaces the base OnAwake without calling it, so the single base pool is never created
        /// here.
        /// </summary>
        protected override void OnAwake()
        {
            _bullets = new Dictionary<int, Projectile>();
            _bulletsPool = new Dictionary<int, ObjectPool<Projectile>>();
            for (int i = 0; i < _prefabs.Length; i++)
            {
                var prefab = _prefabs[i];
                // If two prefabs share an id, the later one's pool replaces the earlier one.
                _bulletsPool[prefab.id] = new ObjectPool<Projectile>(prefab);
            }
        }
        public override void Attacking(AttackParameter parameter)
        {
            var localId = parameter.reader.ReadByte();
            var prefabId = parameter.reader.ReadByte();
            // A prefab id with no pool throws KeyNotFoundException from the dictionary indexer.
            var bullet = _bulletsPool[prefabId].Spawn();
            bullet.localId = localId;
            BulletMaker(bullet, parameter.pos, parameter.dir);
        }

        /// <summary>
        /// Clears only these pools and does not call the base, whose single pool this class never
        /// creates.
        /// </summary>
        protected override void OnDestroy()
        {
            foreach (var pool in _bulletsPool.Values)
            {
                pool.Clear();
            }
        }
    }
}
