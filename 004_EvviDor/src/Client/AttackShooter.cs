/*
 * Ranged attack that fires pooled projectiles. Each projectile is registered under the one-byte
 * local id read from the attack message. BulletMaker registers the projectile, sets its shooter,
 * starts its flight and gives it a random sprite and a sound. Hit RPCs read the same kind of id
 * after the point and forward the hit only to a matching live projectile. Form changes resize the
 * aim indicator.
 */
using System.Collections.Generic;
using UnityEngine;
using EvviDor.Client;
using EvviDor.Shared.Type;
using EvviDor.Shared.Tool;
using Krowten.Core;

namespace EvviDor.Client
{
    public class AttackShooter : AttackBehaviour
    {

        [SerializeField]
        private Sprite[] _bulletSprites;
        [SerializeField]
        protected Projectile _prefab;
        [SerializeField]
        private float _bulletWidth = 2;//角色身上指示器的子弹飞行宽度
        [SerializeField]
        protected AudioAsset _shootSfx;

        protected ObjectPool<Projectile> _bulletPool;
        /// <summary>
        /// Keyed by a byte-sized local id, so it holds at most 256 entries; a reused id replaces
        /// the older entry.
        /// </summary>
        protected Dictionary<int, Projectile> _bullets;

        protected override void OnAwake()
        {
            _bullets = new Dictionary<int, Projectile>();
            _bulletPool = new ObjectPool<Projectile>(_prefab);
        }

        public override void Attacking(AttackParameter parameter)
        {
            // The id byte follows whatever AttackBehaviour's caller has already read from this
            // message.
            var localId = parameter.reader.ReadByte();

            var bullet = _bulletPool.Spawn();
            bullet.localId = localId;
            BulletMaker(bullet, parameter.pos, parameter.dir);
        }
        protected void BulletMaker(Projectile bullet, Vector2 pos, Vector2 dir)
        {
            // Registers before the flight starts, so a hit for this id can be matched as soon as
            // it arrives.
            _bullets[bullet.localId] = bullet;
            bullet.SetShooter(owner);
            bullet.StartMovement(pos, dir);
            bullet.spriter.sprite = _bulletSprites.Random();
            owner.sound.PlayOneShot(_shootSfx.clip);
        }
        protected virtual void OnDestroy()
        {
            _bulletPool.Clear();
        }
        protected override void OnFormChange(BodyFormData data)
        {
            //子弹宽度变化时的变化率 形態大小改變時，按子彈飛行所佔比例改變大小
            indicator.ChangeIndicatorSize(_bulletWidth, _prefab.GetLength(data.size) / data.size);
        }
        public override void OnHitAt(HitParameter hit)
        {
            // The reader is positioned just after the hit point, which RpcAttackHitAt already
            // consumed.
            Projectile bullet;
            var id = hit.reader.ReadByte();
            // A stale entry can point to a projectile that was destroyed, went back to the pool,
            // or was re-spawned under another id. The Unity null check, the id match and
            // activeSelf all reject such entries.
            if (_bullets.TryGetValue(id, out bullet)
                && bullet
                && bullet.localId == id
                && bullet.gameObject.activeSelf)
            {
                bullet.OnHitAt(hit.point);
            }
        }
    }
}
