/*
 * Orbiting missile skill. A cast start takes one local id per junk from the cast data, spawns
 * junks from a pool, registers them in the shooter's bullet table and arranges them on a ring
 * under _solar. While targeting, every client spins the ring, but only the authority client scans
 * for a living hostile player. On the first one found, it sends a single targeting command with
 * the direction packed into two signed bytes. The fire RPC then detaches a junk by id and launches
 * it, and completion or shutdown recycles junks that never launched.
 */
using UnityEngine;
using UnityEngine.Networking;

using Krowten.Core;

using EvviDor.Shared.Component;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

using Object = UnityEngine.Object;

namespace EvviDor.Client
{
    public class SkillMissile : SkillShooter
    {
        [SerializeField]
        private Transform _solar;

        ObjectPool<Junk> _junkPool;

        const int RpcFireJunk = 1;
        const int CmdTargeting = 2;

        [SerializeField]
        private int _junkCount = 3;

        Projectile[] _junks;
        bool _targeting;
        
        [SerializeField]
        private float _planetRadius = 2f;

        Collider2D[] _hostiles = new Collider2D[10];

        [SerializeField]
        private float _solarotateSpeed = 10f;

        public override byte muteType { get { return 0; } }
        public override int state { get { return 0; } }
        protected override void Awake()
        {
            base.Awake();
            // proj must be a Junk, because it serves as the pool template.
            _junkPool = new ObjectPool<Junk>( (Junk)proj, _junkCount );
            _junks = new Projectile[_junkCount];
            // Three fixed points at distance _planetRadius from the origin: left, right and top.
            _planetPivots = new []
            { 
                new Vector2( -_planetRadius, 0 ), 
                new Vector2( _planetRadius, 0 ),
                new Vector2( 0, _planetRadius ),
            };
        }
        void PrepareJunk( Junk junk, byte localId )
        {
            junk.localId = localId;
            junk.Wake( false );
            junk.SetShooter( owner );
            // Registering the junk in bullets lets SkillShooter.OnHitAt route later hits to it.
            bullets[localId] = junk;
        }
        /// <summary>
        /// Rotates pivot ind % 3 by rot degrees around Z, about _solar's local position.
        /// </summary>
        private Vector2 RotatePlanet( int ind, float rot )
        {
            int pivotInd = ind % 3;
            var pivot = _planetPivots[pivotInd];
            Vector2 direction = pivot - (Vector2)_solar.localPosition;
            direction = Quaternion.Euler(0, 0, rot) * direction;
            return (Vector2)_solar.localPosition + direction;
        }
        private Vector2[] _planetPivots;

        protected override void OnShutdown()
        {
            OnCastComplete();
        }
        protected override void OnCastComplete()
        {
            // The count is taken once before the loop. Junks already flying are left alone.
            for( int i = _junkPool.Count, j = 0; j < i; j ++ )
            {
                var junk = _junkPool[j];
                if( !junk.moving ) _junkPool.Recycle( junk );
            }
        }
        /// <summary>
        /// Does not call the base, so castPos and castDir are not read; the cast data holds only
        /// the junk ids.
        /// </summary>
        protected override void OnStartCast()
        {
            _targeting = true;
            // Each group of three junks is turned by a further zRot. With 6 junks, zRot is 360 / 2
            // = 180, so junks 0 to 2 sit on the pivots and junks 3 to 5 sit on the same pivots
            // turned 180 degrees. With 3 junks, every rotation is 0.
            float zRot = 360 / ( _junkCount / 3f );
            for( int i = 0; i < _junks.Length; i ++ )
            {
                byte localId = parameter.reader.ReadByte();
                var junk = _junkPool.Spawn();
                PrepareJunk( junk, localId );
                junk.RandomSprite();
                junk.transform.SetParent( _solar, false );
                junk.transform.localPosition = RotatePlanet( i, i / 3 * zRot );
                _junks[i] = junk;
            }
        }
        protected override void OnStartCasting()
        {
        }
        protected override void OnCasting( float time )
        {
            if( _targeting )
            {
                _solar.Rotate( 0, 0, Time.deltaTime * _solarotateSpeed );

                if( !owner.authority ) return;
                // Uses config.skillRadius directly rather than the form-scaled skillRadius, and
                // considers at most 10 players per frame.
                var hitCount = Physics2D.OverlapCircleNonAlloc( transform.position, config.skillRadius, _hostiles, 1 << Layer.player );
                for( int i = 0; i < hitCount; i ++ )
                {
                    var hit = _hostiles[i];
                    var player = hit.GetComponent<Player>();
                    if( player && !player.dead && player.IsHostile( owner ) )
                    {
                        // Targeting stops at the first valid hostile, so at most one command is
                        // sent per cast.
                        _targeting = false;
                        var direction = player.position - owner.position;
                        Shared.Tool.Util.SbyteVector( direction.normalized, out var x, out var y );
                        var cmd = StartCommand( CmdTargeting );
                        cmd.Write( x );
                        cmd.Write( y );
                        FinishCommand();
                        return;
                    }
                }
            }
        }
        
        Junk FindJunk( int ind )
        {
            return (Junk)_junks[ind];
        }

        [Rpc( RpcFireJunk )]
        void RpcJunkFiring( NetworkMessage netMsg )
        {
            var reader = netMsg.reader;
            var localId = reader.ReadByte();
            // The received id is used as an index into _junks.
            var junk = FindJunk( localId );
            if( junk )
            {
                junk.Wake( true );
                // Unparenting the junk takes it off the spinning ring so it moves in world space.
                junk.transform.SetParent( null );
                var startPos = reader.ReadShortVector2();
                var xb = reader.ReadSByte();
                var yb = reader.ReadSByte();
                var dir = Shared.Tool.Util.SbyteVector( xb, yb );
                junk.StartMovement( startPos, dir );
                owner.sound.PlayOneShot( _shootSfx.clip );
            }
        }
        void OnDestroy()
        {
            _junkPool.Clear();
        }
    }
}
