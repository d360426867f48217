/*
 * Base for every client-side skill component that sits under a Player. Awake looks up the skill's
 * SkillConfig by skillId and seeds cost, duration and cooldown from it. The state machine then
 * drives each cast: Prepare hands in the cast's network reader, OnEnter runs OnStartCast and sets
 * phase Start, subclasses do per-tick work in OnExecute, and OnExit runs OnCastComplete, clears
 * the reader and sets phase Complete. Shutdown aborts a running cast. Changes to phase and usable
 * raise events, gaining authority binds a joystick and indicator, and synced private vars and the
 * hit RPC feed cooldown, usability and OnHitAt.
 */
using UnityEngine;
using System;
using EvviDor.Shared;
using EvviDor.Shared.Type;
using EvviDor.Shared.Config;
using Krowten.Core;
using EvviDor.UI;
using UnityEngine.Networking;
using EvviDor.Shared.Tool;
using Krowten;
using EvviDor.Shared.Interface;

namespace EvviDor.Client
{
    public abstract class SkillBehaviour : NetBehaviour, IBehaviour, IStateActor
    {
        /// <summary>
        /// Marks the field as an id into SkillConfig. Awake looks the config up with it, so it must
        /// be set before the component wakes.
        /// </summary>
        [ConfigId(typeof(SkillConfig))]
        public int skillId;
        
        [SerializeField]
        protected AnimationOption option;

        /// <summary>
        /// Serialized so a skill can start unusable. Later changes go through the usable property,
        /// so onUsable fires.
        /// </summary>
        [SerializeField]
        private bool _usable = true;
        public event Action<SkillBehaviour> onPhase;
        public event Action<SkillBehaviour> onUsable;
        /// <summary>
        /// Backing field for phase. It holds a SkillPhase value and starts at 0.
        /// </summary>
        private int _phase;
        /// <summary>
        /// Dirty-bit indices for the private var stream: the shared SyncBits (SkillCdLength 1,
        /// SkillCdReset 2, SkillPositive.Cost = SkillCost 3), then UsableBit.
        /// </summary>
        public const byte CdLength = SyncBits.SkillCdLength;
        public const byte CdReset = SyncBits.SkillCdReset;
        public const byte UsableBit = 4;
        public const byte CdTime = 5;
        
        /// <summary>
        /// Slot of this skill on its owner. It stays -1 until assigned, and OnAuthority uses it to
        /// pick the joystick.
        /// </summary>
        [NonSerialized]
        public int index = -1;
        
        [NonSerialized]
        public Player owner;
        
        [NonSerialized]
        public SkillConfig config;
        
        [NonSerialized]
        public int cost;
        
        [NonSerialized]
        public float timestamp;
        
        public SkillParameter parameter;
        
        [NonSerialized]
        public float timeLength;
        
        /// <summary>
        /// Built in Awake from config.cooldown. Synced vars, Enable and KeepState change it
        /// afterwards.
        /// </summary>
        [NonSerialized]
        public Interval cooldown;
        
        /// <summary>
        /// Created only by EmployIndicator, so it stays null for skills whose config has no target
        /// type.
        /// </summary>
        [NonSerialized]
        public BaseIndicator indicator;
        public abstract UseType useType { get; }
        public abstract void OnExecute( float time );
        public virtual bool preplay { get { return true; } }
        public virtual AnimationOption animOption { get { return option; } }
        public virtual byte muteType { get { return 15; } }
        public virtual float muteTime { get { return stateTime; } }
        /// <summary>
        /// The setter fires onUsable only on an actual change, so assigning the same value twice
        /// notifies once.
        /// </summary>
        public bool usable
        {
            get { return _usable; }
            set
            {
                if( _usable == value ) return;
                _usable = value;
                if( onUsable != null ) onUsable(this);
            }
        }
        public BehaviourType btype { get { return BehaviourType.Skill; } }
        protected NetworkReader reader { get { return parameter.reader; } }
        public virtual int maxPulse { get { return 0; } }
        /// <summary>
        /// Must be called before the state machine enters this skill, because OnStartCast overrides
        /// read their cast data from parameter.reader. OnExit clears it again.
        /// </summary>
        public void Prepare( NetworkReader reader )
        {
            parameter.reader = reader;
        }
        public virtual bool Compatible( IStateActor other )
        {
            return true;
        }
        /// <summary>
        /// Config radii are scaled by the owner's form: form 1.5 with config.skillRadius 2 gives 3.
        /// </summary>
        public virtual float skillRadius { get { return owner.form * config.skillRadius; } }
        public virtual float launchRadius { get { return owner.form * config.launchRadius; } }
        public virtual int state { get { return PlayerState.Skill; } }
        public virtual float stateTime
        {
            get { return timeLength; }
            // Every assignment also notifies owner.behaviour.OnStateTime, so a duration changed
            // mid-cast reaches the owner at once.
            set { timeLength = value; owner.behaviour.OnStateTime(this); }
        }
        public float exclusiveTime { get { return 0; } }
        public int level { get { return StateLevel.Skill; } }
        public Component component { get { return this; } }
        /// <summary>
        /// The setter raises onPhase only when the value changes.
        /// </summary>
        public int phase
        {
            get { return _phase; }
            set
            {
                if( _phase == value ) return;
                _phase = value;
                if( onPhase != null ) onPhase(this);
            }
        }
        /// <summary>
        /// True while a cast is in progress, meaning any phase other than None, Complete and Ready
        /// (for example Start, PreCast or Casting).
        /// </summary>
        public bool activated { get { return phase != SkillPhase.None && phase != SkillPhase.Complete && phase != SkillPhase.Ready; } }
        public virtual int animationId { get { return 0; } }
        public float precastTime { get { return config.precastTime; } }
        public float castTime { get { return config.castTime; } }
        public virtual InputType inputType { get { return InputType.PressUp; } }
        
        protected virtual bool binding { get { return true; } }
        /// <summary>
        /// Runs before any cast. Overrides call base first because they rely on the config, owner
        /// and cooldown set here.
        /// </summary>
        protected virtual void Awake()
        {
            parameter = new SkillParameter();
            owner = GetComponentInParent<Player>();
            config = ConfigObject<SkillConfig>.Find( skillId );
            cost = config.cost;
            timeLength = config.timeLength;
            cooldown = new Interval( config.cooldown );
        }
        /// <summary>
        /// Compares SkillPhase values by number, so it relies on their declared order: from Start
        /// up to, but not including, Complete.
        /// </summary>
        protected virtual bool Shutable()
        {
            return phase >= SkillPhase.Start && phase < SkillPhase.Complete;
        }
        /// <summary>
        /// Does nothing unless Shutable. Otherwise it drops the phase to None, removes this actor
        /// from the owner's stater, and then lets the subclass clean up in OnShutdown.
        /// </summary>
        public void Shutdown()
        {
            if( Shutable() )
            {
                phase = SkillPhase.None;
                owner.behaviour.stater.KickActor( this );
                OnShutdown();
            }
        }
        /// <summary>
        /// Only skills with a precast can be cancelled, and only before the cast becomes activated.
        /// </summary>
        public bool Cancelable()
        {
            return HasPrecast() && !activated;
        }
        public bool HasPrecast()
        {
            return precastTime > 0;
        }
        public bool HasCasting()
        {
            return castTime > 0;
        }
        /// <summary>
        /// Copies the cooldown timer from another instance, so a replacement skill keeps the
        /// remaining cooldown.
        /// </summary>
        public void KeepState( SkillBehaviour other )
        {
            cooldown.timer = other.cooldown.timer;
        }
        /// <summary>
        /// Skipped when binding is false. Item behaviours bind to the item stick at index and
        /// others to the skill stick. If no stick exists there, nothing is bound, and an indicator
        /// is created only when the config has a target type.
        /// </summary>
        public override void OnAuthority()
        {
            if( !binding ) return;
            SkillJoystick joystick;
            if( this is IItemBehaviour )
            {
                joystick = PadUiew.current.GetItemStick( index );
            }
            else
            {
                joystick = PadUiew.current.GetSkillStick( index );
            }
            if( joystick )
            {
                joystick.SetSkill(this );
                if( config.targetType != SkillTargetType.None ) EmployIndicator( joystick );
            }
        }
        /// <summary>
        /// Loads the prefab named "Indicator_" plus config.type from UI/Indicator/. It parents the
        /// copy to the owner's canvas without keeping world position, then links it to this skill
        /// and the joystick.
        /// </summary>
        public void EmployIndicator( BaseJoystick joystick )
        {
            var baseIndicator = AssetCache.GetUiAsset<BaseIndicator>( "Indicator_" + config.type, "UI/Indicator/" );
            indicator = GameObject.Instantiate<BaseIndicator>( baseIndicator, owner.canvas.transform, false );
            indicator.SetSkill( this );
            indicator.BindJoystick( joystick );
        }
        /// <summary>
        /// The register, unregister and destroy helpers all do nothing when no indicator exists.
        /// </summary>
        public void RegisterIndicator()
        {
            if( indicator )
            {
                indicator.RegisterEvents();
            }
        }
        public void UnregisterIndicator()
        {
            if( indicator )
            {
                indicator.UnregisterEvents();
            }
        }
        public void DestroyIndicator()
        {
            if( indicator )
            {
                Destroy( indicator.gameObject );
            }
        }
        /// <summary>
        /// Ensures the indicator UI does not outlive the skill.
        /// </summary>
        void OnDestroy()
        {
            DestroyIndicator();
        }
        /// <summary>
        /// The comparison is inclusive: with cost 30, a value of 30 is enough.
        /// </summary>
        public virtual bool Enough( float value )
        {
            return value >= cost;
        }
        public virtual void OnPrePlay() { }
        protected virtual void OnStartCast() { }
        protected virtual void OnCastComplete() { }
        protected virtual void OnShutdown() { }
        protected virtual void OnHitAt( HitParameter hit ) { }

        #region state
        public virtual bool CanCast()
        {
            return true;
        }
        public virtual void Enable()
        {

        }
        public virtual void Disable()
        {
        }
        public virtual void Break()
        {
        }
        public virtual void OnBreak()
        {
        }
        public virtual void OnState( int stateId )
        {
        }
        public virtual void OnActor( IStateActor actor )
        {
        }
        /// <summary>
        /// Returns false only when a stun shut the skill down. Null, every other buff, and stuns on
        /// zero-length skills return true.
        /// </summary>
        public virtual bool OnBuff( IBuff buff )
        {
            if( buff != null )
            {
                // A Stun buff interrupts only skills that have a state time; instant skills keep
                // running.
                if( buff.type == BuffType.Stun && stateTime > 0 )
                {
                    Shutdown(); return false;
                }
            }
            return true;
        }
        /// <summary>
        /// OnStartCast runs while the phase still holds its previous value, so cast data is read
        /// before onPhase listeners see Start.
        /// </summary>
        public virtual void OnEnter()
        {
            OnStartCast();
            phase = SkillPhase.Start;
        }
        /// <summary>
        /// OnCastComplete runs before the reader is cleared and before onPhase reports Complete.
        /// </summary>
        public virtual void OnExit()
        {
            OnCastComplete();
            parameter.Clear();
            phase = SkillPhase.Complete;
        }
        /// <summary>
        /// Accepts every state except Dead.
        /// </summary>
        public virtual bool Compatible( int stateId )
        {
            return stateId != PlayerState.Dead;
        }
        #endregion
        /// <summary>
        /// Each field is read only when its dirty bit is set, in this fixed order, so the stream
        /// must be written in the same order. The reset bit carries no payload and only restarts
        /// the cooldown.
        /// </summary>
        protected override void OnPriVars( NetworkReader r, bool init )
        {
            if( IsDirty2( SkillBehaviour.UsableBit ) ) usable = r.ReadBoolean();
            if( IsDirty2( SkillBehaviour.CdLength ) ) cooldown.length = r.ReadSingle();
            if( IsDirty2( SkillBehaviour.CdReset ) ) cooldown.Reset();
            if( IsDirty2( SkillBehaviour.CdLength ) ) cooldown.percent = r.ReadSingle();
        }

        /// <summary>
        /// Reads the hit point first and passes the same reader on, so OnHitAt overrides read any
        /// further hit fields after the point.
        /// </summary>
        [Rpc( RpcCode.SkillHitAt )]
        void RpcSkillHitAt( NetworkMessage netMsg )
        {
            HitParameter hit = new HitParameter()
            {
                point = netMsg.reader.ReadShortVector2(),
                reader = netMsg.reader,
            };
            OnHitAt( hit );
        }
    }
    /// <summary>
    /// Holds the network reader for the cast in progress. Prepare fills it, and Clear, called from
    /// OnExit, empties it.
    /// </summary>
    public class SkillParameter
    {
        public NetworkReader reader;
        public SkillParameter()
        {

        }
        public void Clear()
        {
            reader = null;
        }
    }
}
