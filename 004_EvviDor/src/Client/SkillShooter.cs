/*
 * Single-projectile skill. The cast data carries position, direction and then a local id. Casting
 * instantiates the projectile, starts it moving and records it in bullets under that id, and hit
 * RPCs look the projectile up by id to play its hit.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

using Object = UnityEngine.Object;

namespace EvviDor.Client
{
    public class SkillShooter : SkillPositive
    {
        public Projectile proj;
        /// <summary>
        /// Keyed by the local id from the cast data; a repeated id replaces the older entry.
        /// </summary>
        protected Dictionary<int,Projectile> bullets;
        protected Vector2 castPos;
        protected Vector2 castDir;

        [SerializeField]
        protected AudioAsset _shootSfx;
        protected virtual bool affectByForm { get { return true; } }

        public override bool Compatible( IStateActor other )
        {
            // Ignores the other actor: compatibility depends only on whether the owner is in an
            // atomic state.
            return !owner.behaviour.AtomicState();
        }
        protected override void Awake()
        {
            base.Awake();
            bullets = new Dictionary<int, Projectile>();
        }
        protected override void OnStartCast()
        {
            // Position and direction are read here at cast start, and FireBullet later reads the
            // id from the same reader, so the data order is position, direction, id.
            castPos = parameter.reader.ReadVector2();
            castDir = parameter.reader.ReadVector2();
        }
        protected override void OnStartCasting()
        {
            FireBullet( castPos, castDir );
            owner.sound.PlayOneShot( _shootSfx.clip );
        }
        protected void FireBullet( Vector2 pos, Vector2 dir )
        {
            byte localId = parameter.reader.ReadByte();
            var clone = Object.Instantiate( proj, pos, Quaternion.identity );
            clone.localId = localId;
            clone.SetShooter( owner );
            clone.StartMovement( pos, dir );
            bullets[localId] = clone;
        }
        protected override void OnHitAt( HitParameter hit )
        {
            byte bulletId = hit.reader.ReadByte();
            Projectile bullet;
            if( bullets.TryGetValue( bulletId, out bullet ) )
            {
                // The entry must still exist, carry the same id and be active. Otherwise an error
                // is logged and the hit is ignored.
                if( bullet && bullet.localId == bulletId && bullet.gameObject.activeSelf )
                {
                    bullet.OnHitAt( hit.point );
                }
                else
                {
                    Debug.LogError( "bullet not valid:" + bulletId );
                }
            }
            else
            {
                Debug.LogError( "bullet not found:" + bulletId );
            }
        }
    }
}
