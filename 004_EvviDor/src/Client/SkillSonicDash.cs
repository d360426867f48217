/*
 * Dash toward a marked unit. OnYourMark records the target and shows a mark that follows it, and
 * casting is allowed only while that target is alive. The cast data gives the destination.
 * AdjustDestination turns the owner and sets a timed move whose length becomes the state time, and
 * DashPosition messages retarget the move while Casting or place the owner directly otherwise.
 * Each tick advances the mover; whenever it returns true, the hit effect appears at the
 * destination, with camera shake and a time-scale call on the authority client.
 */
using UnityEngine;
using UnityEngine.Networking;

using Krowten.Core;

using EvviDor.Shared.Tool;
using EvviDor.Shared.Component;
using EvviDor.Shared.Type;
using EvviDor.Shared;
using EvviDor.Shared.Interface;

namespace EvviDor.Client
{
    public class SkillSonicDash : SkillPositive, IMoveDriver
    {
        [SerializeField]
        private GameObject _sonicMark;
        
        MoveBehaviour _mover;
        Unit _dashMarked;
        Follower _follower;
        public int driveLevel { get { return 1; } }
        const int DashPosition = 1;
        CharacterBehaviour _behaviour;
        Vector2 _position;
        [SerializeField]
        private MainAssetVfx _dashHitVfx;

        [SerializeField]
        private Transform _dashWaveAnchor;
        
        [SerializeField]
        private MainAssetVfx _dashWave;
        
        [SerializeField]
        private MainAssetVfx _speedLine;
        
        public override byte muteType
        {
            get { return 11; }
        }
        /// <summary>
        /// Can run alongside SkillLivingShadow and alongside no other actor.
        /// </summary>
        public override bool Compatible( IStateActor other )
        {
            return other is SkillLivingShadow;
        }
        void OnEnable()
        {
            _sonicMark.SetActive( false );
        }
        public override bool CanCast()
        {
            return base.CanCast() && Marked();
        }
        bool Marked()
        {
            return _dashMarked && !_dashMarked.dead;
        }
        protected override void Awake()
        {
            base.Awake();
            _behaviour = GetComponentInParent<CharacterBehaviour>();
            _mover = _behaviour.GetComponent<MoveBehaviour>();
            _follower = _sonicMark.GetComponent<Follower>();
            // The mark destroys itself after the skill's cooldown length.
            _sonicMark.GetComponent<Destroyer>().LifeTime = config.cooldown;
            _dashHitVfx.SpawnThenHide( transform );
            _dashWave.SpawnThenHide( _dashWaveAnchor );
        }
        protected override void OnStartCast()
        {
            // Restored from config on each cast because AdjustDestination overwrites timeLength
            // through stateTime.
            timeLength = config.timeLength;
            _dashWave.entry.SetActive( true );
            AdjustDestination( parameter.reader.ReadShortVector2(), true );
        }
        protected override void OnStartCasting()
        {
            // Hides the mark once the dash itself starts.
            _sonicMark.SetActive( false );
            _speedLine.entry.SetActive( true );
        }
        void AdjustDestination( Vector2 pos, bool init )
        {
            _behaviour.Targeting( pos - owner.position );
            Util.DirScale( _dashWaveAnchor, _behaviour.faceAngle.x );
            var distance = Vector2.Distance( pos, owner.position );
            // Travel time follows from speed: 6 units at moveDelta 20 take 0.3 s, which gives a
            // state time of 0.35 s.
            var time = distance / config.moveDelta;
            // The first call starts the fixed-time move; later calls only retarget the move
            // already running.
            if( !init )
            {
                _mover.AdjustDestination( pos, time, this );
            }
            else
            {
                _mover.StartFixedTimeMovement( pos, time, this );
            }
            // Setting stateTime also notifies the owner's behaviour of the new duration.
            stateTime = time + 0.05f;
            _position = pos;
            Debug.Log("[dash]adjust:" + pos.ToString("f4") + " time:" + stateTime.ToString("f4"));
        }
        protected override void OnCasting( float time )
        {
            if( _mover.DriverTimeMoving( this ) )
            {
                _dashHitVfx.transform.position = _position;
                _dashHitVfx.entry.SetActive( true );
                // Camera shake and the time-scale call run only on the client with authority.
                if( authority )
                {
                    Singleton<CameraBehaviour>.instance.ShakeCamera();
                    Singleton<TimeController>.instance.TryTimeScale( 0, 0.08f, false );
                }
            }
        }
        protected override void OnCastComplete()
        {
            _mover.TryStopDriver( this );
            _dashWave.entry.SetActive( false );
            _speedLine.entry.SetActive( false );
        }
        protected override void OnShutdown()
        {
            OnCastComplete();
        }
        [Rpc( DashPosition )]
        void RpcDashPosition( NetworkMessage netMsg )
        {
            Vector2 pos = netMsg.reader.ReadShortVector2();
            // Outside the Casting phase, the position is applied directly instead of adjusting a
            // move.
            if( phase == SkillPhase.Casting )
            {
                AdjustDestination( pos, false );
            }
            else
            {
                _mover.DrivePosition( pos );
            }
        }
        public void OnYourMark( Unit target )
        {
            _dashMarked = target;
            _follower.follow = target.transform;
            _sonicMark.SetActive( true );
        }
        /// <summary>
        /// Any actor notification shuts the dash down, whichever actor is passed.
        /// </summary>
        public override void OnActor( IStateActor actor )
        {
            Shutdown();
        }
    }
}
