/*
 * Abstract base for a player's attack component, which subclasses extend through the virtual
 * hooks. Awake creates the cooldown, finds the owning Player, copies its configured range and then
 * calls OnAwake. When this client gains authority, OnAuthority builds the aim indicator and ties
 * it to the attack joystick and to form changes. Network variable updates arrive through
 * OnPubVars. Hit RPCs read a point and pass the rest of the message to OnHitAt. As a state actor
 * it reports the Attack state for 0.5 s at level 50, and it can coexist only with the Idle and
 * Walk states.
 */
using Krowten;
using System;
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Type;
using EvviDor.UI;
using EvviDor.Shared.Tool;
using Krowten.Core;

namespace EvviDor.Client
{
    public abstract partial class AttackBehaviour : NetBehaviour, IBehaviour, IStateActor
    {
        /// <summary>
        /// Found in Awake on this object or its parents; subclasses use it for sound, canvas, form
        /// and animation index.
        /// </summary>
        [NonSerialized]
        public Player owner;
        [NonSerialized]
        public Interval cooldown;
        [NonSerialized]
        public float attackRange;//攻击距离
        public SkillTargetType type;
        [NonSerialized]
        public BaseIndicator indicator;
        /// <summary>
        /// Both constants are dirty-bit indices tested with IsDirty1 in OnPubVars.
        /// </summary>
        protected const int Range = 1;//攻击距离
        protected const int Cooldown = 2;//攻击间隔
        BehaviourType IBehaviour.btype { get { return BehaviourType.Attack; } }
        /// <summary>
        /// attackRange takes the config value before OnAwake and before any network update, so a
        /// SetRange override can scale its visuals against a known starting range.
        /// </summary>
        void Awake()
        {
            cooldown = new Interval();
            owner = GetComponentInParent<Player>();
            attackRange = owner.playerConfig.attackRange;
            OnAwake();
        }
        protected virtual void OnFormChange(BodyFormData data)
        {

        }
        protected virtual void OnAwake()
        {

        }
        /// <summary>
        /// Sets the length first and then restarts the interval, so the new length applies from
        /// now.
        /// </summary>
        public void SetCooldown(float time)
        {
            cooldown.length = time;
            cooldown.Reset();
        }
        public override void OnAuthority()
        {
            // Attacks with target type None get no indicator, and OnFormChange is only subscribed
            // here. Overrides that use indicator are therefore reached only when it exists.
            if (type != SkillTargetType.None)
            {
                var joystick = BaseUiew<PadUiew>.current.AttackJoystick;
                // The prefab name is built from the numeric value of the target type, so a type
                // whose value is 2 loads "Indicator_2" from "UI/Indicator/".
                var prefab = AssetCache.GetUiAsset<BaseIndicator>("Indicator_" + ((int)type),"UI/Indicator/");
                // Passing false keeps the prefab's local layout instead of its world position
                // under the owner's canvas.
                this.indicator = Instantiate(prefab, owner.canvas.transform, false);
                this.indicator.SetAttack(this);
                this.indicator.BindJoystick(joystick);
                owner.onFormChange += OnFormChange;
                // Applies the current form once, so the indicator is sized before any form-change
                // event arrives.
                OnFormChange(new BodyFormData(owner.form));
            }
        }

        /// <summary>
        /// Only restarts the cooldown interval.
        /// </summary>
        public void Enable()
        {
            cooldown.Reset();
        }
        public int state { get { return PlayerState.Attack; } }
        public float stateTime { get { return 0.5f; } }
        public float exclusiveTime { get { return 0; } }
        public int level { get { return 50; } }
        public virtual int animationId { get { return 0; } }

        public Component component { get { return this; } }

        public void Disable()
        {
        }
        /// <summary>
        /// On init both floats are read, range first and then cooldown. Later updates read only the
        /// fields whose dirty bit is set, in the same order.
        /// </summary>
        protected override void OnPubVars(NetworkReader reader, bool init)
        {
            if (init || IsDirty1(Range))
            {
                // Goes through SetRange so subclasses can rescale their visuals before the stored
                // range changes.
                SetRange(reader.ReadSingle());
            }
            if (init || IsDirty1(Cooldown))
            {
                // Unlike SetCooldown, this changes the length without restarting the interval.
                cooldown.length = reader.ReadSingle();
            }
        }

        protected virtual void SetRange(float value)
        {
            attackRange = value;
        }
        public abstract void Attacking(AttackParameter parameter);
        public virtual void OnHitAt(HitParameter hit)
        {

        }
        /// <summary>
        /// The reader is passed on after the point, so an override can read its own fields next.
        /// AttackShooter, for example, reads a bullet id.
        /// </summary>
        [Rpc(RpcCode.AttackHitAt)]
        void RpcAttackHitAt(NetworkMessage netMsg)
        {
            OnHitAt(new HitParameter
            {
                point = netMsg.reader.ReadShortVector2(),
                reader = netMsg.reader
            });
        }
        protected virtual void SetDamage(Damage damage)
        {

        }
        public void Break()
        {

        }

        /// <summary>
        /// Accepts every actor; the int overload below is the one that limits states.
        /// </summary>
        public bool Compatible(IStateActor other)
        {
            return true;
        }

        public bool OnBuff(IBuff buff)
        {
            return true;
        }

        public void OnExecute()
        {

        }

        public void OnEnter()
        {

        }

        public void OnExit()
        {

        }

        public void OnBreak()
        {

        }

        public void OnActor(IStateActor actor)
        {

        }

        /// <summary>
        /// Only Idle and Walk are accepted, so any other state excludes the attack.
        /// </summary>
        public bool Compatible(int stateId)
        {
            return stateId == PlayerState.Idle || stateId == PlayerState.Walk;
        }

        public void OnState(int stateId)
        {

        }
        public void OnExecute(float time)
        {

        }
    }
}
