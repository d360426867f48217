/*
 * Client side of a networked lobbed projectile whose motion comes from a ParaMover. On the initial
 * sync it reads the shooter and the direction, tints the sprite by the shooter's team relative to
 * the local player, and starts the movement. The base FixedUpdate is replaced with an empty one.
 * Landing spawns a spark mirrored to the travel direction, and a timeout spawns an explosion with
 * sound and camera shake. A position RPC stops the mover and snaps the body to the sent point.
 */
namespace EvviDor.Client
{
    using Krowten;
    using Krowten.Core;
    using UnityEngine;
    using UnityEngine.Networking;
    using EvviDor.Shared.Component;
    using EvviDor.Shared.Config;
    using EvviDor.Shared.Tool;

    public class Faker : Projectile
    {
        [SerializeField]
        private Destroyer _explode;

        [SerializeField]
        private Color _allyColor;
        [SerializeField]
        private Color _hostileColor;
        [SerializeField]
        private Vector2 landSmokeOffset;
        
        private const int Position = 2;
        
        [SerializeField]
        private AudioAsset explodeSound;
        
        protected override void Awake()
        {
            // The cast assumes the mover is a ParaMover; any other mover type throws
            // InvalidCastException here.
            base.Awake();
            ((ParaMover) mover).onFinish += OnParaMoverFinish;
        }

        private void OnParaMoverFinish()
        {
            // dir mirrors both the offset's x and the spark's x scale, so the landing smoke sits
            // on the side that matches the horizontal travel direction.
            var dir = Shared.Tool.Util.DirSign(_direction.x);
            var offset = landSmokeOffset;
            offset.x *= dir;

            var position = (Vector2)transform.position + offset;
            
            var spark = MakeSomeSpark(position);
            spark.localScale = new Vector3(dir, 1f, 1f);
        }

        public override void OnTimeout()
        {
            Explosion();
        }

        public override void OnNetDestroy()
        {
            life.Shutdown(Time.time, true);
        }

        private void Explosion()
        {
            var prevPos = transform.position;
            var explode = Instantiate(_explode);
            explode.transform.position = prevPos;
            explode.type = LifeType.Destroy;
            
            AudioSource.PlayClipAtPoint(explodeSound, prevPos);
            Singleton<CameraBehaviour>.Instance.ShakeCamera(prevPos, 20, null, 1);
        }

        protected override void OnPubVars(NetworkReader reader, bool init)
        {
            if (init)
            {
                var sender = reader.ReadObject<Player>();
                
                if (sender)
                {
                    SetShooter(sender);

                    // If both checks pass, the hostile color wins because it is applied second.
                    if (sender.teamConfig.IsAlly(Player.local.teamConfig))
                    {
                        spriter.color = _allyColor;
                    }

                    if (sender.teamConfig.IsHostile(Player.local.teamConfig))
                    {
                        spriter.color = _hostileColor;
                    }
                }

                _direction = reader.ReadVector2();

                StartMovement(transform.position, _direction);
            }
        }

        protected override void MakeSomeShadow(Vector2 pos, float size, float time)
        {
            // The shadow is drawn half a unit below the projectile's position.
            pos += Vector2.down * 0.5f;
            base.MakeSomeShadow(pos, size, time);
        }

        protected override void FixedUpdate()
        {
            
        }
        
        [Rpc(Position)]
        private void PositionAt(NetworkMessage netMsg)
        {
            var reader = netMsg.reader;
            
            // The mover is disabled before the body is placed, so it no longer drives the body
            // after the snap.
            mover.enabled = false;
            body.position = reader.ReadVector2();
            MakeSomeSpark(transform.position);
        }
    }
}
