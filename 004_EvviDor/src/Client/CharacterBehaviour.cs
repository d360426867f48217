/*
 * Runs a networked character on the client. A StateGate holds the major state, such as Idle, Walk,
 * Mute, Dead or Skill. Its change callback picks the DragonBones animation and decides whether
 * network smoothing runs. RPC handlers for attack, skill, item, push and position read their
 * payload from a NetworkReader, move the target position or start actors, and play animations
 * through the shared PlayAnimation overloads. FixedUpdate eases the MoveBehaviour toward
 * nextPosition, which position sync messages set, and each eased step marks the character as
 * walking. Start depends on the player, attack and mover that Awake finds, and SkillInfo entries
 * keep each skill's slot index mirrored into its SkillBehaviour.
 */
#define UNITY_ASSERTIONS

using UnityEngine;
using System;
using System.Collections.Generic;
using EvviDor.Shared.Type;
using EvviDor.Shared.Config;
using EvviDor.Shared.Constant;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Component;
using Krowten.Core;
using UnityEngine.Networking;
using DragonBones;
using Krowten;
using AnimationState = DragonBones.AnimationState;
using Transform = UnityEngine.Transform;

namespace EvviDor.Client
{
    public partial class CharacterBehaviour : MonoBehaviour, EvviDor.Shared.Interface.IBehaviour, ISyncPosition, IMoveDriver
    {
        /// <summary>
        /// True only when Awake found a MoveBehaviour. FixedUpdate never calls MoveBody without
        /// one.
        /// </summary>
        protected bool movable;
        protected AttackBehaviour attack;
        protected UnityArmatureComponent armature;
        /// <summary>
        /// Parent of the first armature found in Awake. ChangeSkin puts every new skin under it, so
        /// a replaced body keeps the same place in the hierarchy.
        /// </summary>
        protected Transform bodyAnchor;
        protected Player player;

        protected const string AnimIdle = "idle";
        protected const string AnimWalk1 = "walk1";
        protected const string AnimWalk2 = "walk2";
        protected const string AnimWalk3 = "walk3";
        protected const string AnimAttack1 = "attack1";
        protected const string AnimAttack2 = "attack1";
        protected const string AnimSkill1 = "skill1";
        protected const string AnimSkill2 = "skill2";
        protected const string AnimDead = "dead";
        protected const string AnimVibra = "vibra";
        protected const string AnimDizzy = "dizzy";
        protected const string AnimFall = "fall";
        protected const string AnimBehit = "behit";
        protected const string AnimGroup = "AnimGroup";

        /// <summary>
        /// Stamina charged per attack, and only on the authority client in OnRpcAttack. It is
        /// loaded from the player config in Start.
        /// </summary>
        protected int attackCost;
        protected ItemComponent item;

        [SerializeField]
        protected float interpolateValue = 0.1f;
        [SerializeField]
        protected bool debug = false;
        [SerializeField]
        private float _snapDistance = 2f;
        public SkillInfo[] skills;

        [NonSerialized]
        public bool flipX;
        [NonSerialized]
        public Vector2 faceAngle;
        /// <summary>
        /// Target position taken from the network. MoveBody steers the mover toward it every
        /// physics step while moveState is set.
        /// </summary>
        protected Vector2 nextPosition;
        [NonSerialized]
        public MoveBehaviour mover;
        public StateGate stater;
        [NonSerialized]
        public bool authority = false;

        [SerializeField]
        protected FaceOption faceOption;
        protected FaceComponent faceless;

        [SerializeField]
        private WalkSand _walkSand;
        [SerializeField]
        private bool _attackHandOnly = false;
        [SerializeField]
        private AudioAsset _deadSound;
        [SerializeField]
        private Transform _bottom;

        /// <summary>
        /// Replaced by OnMoveSpeed. Walk, EnchantState and StateName all read it.
        /// </summary>
        protected string currWalkAnim = AnimWalk1;
        [SerializeField]
        private string[] _attackHandBones = {"左臂", "右臂"};
        /// <summary>
        /// Cycled by AttackAnimation through atkAnimIndex, and indexed by StateName.
        /// </summary>
        protected string[] atkAnims = { AnimAttack1, AnimAttack1 };
        protected string[] sklAnims = { AnimSkill1, AnimSkill2 };

        [NonSerialized]
        public bool moveState;
        [NonSerialized]
        public int atkAnimIndex;

        public int state { get { return stater.id; } }
        public BehaviourType btype { get { return BehaviourType.Control; } }

        /// <summary>
        /// Gathers components from this object, its children and its parent. It creates the gate in
        /// Idle and hooks its callback before anything can change state. Item events are subscribed
        /// only when an ItemComponent exists. It expects a child armature and a set _bottom, and
        /// the armature's parent becomes bodyAnchor.
        /// </summary>
        protected virtual void Awake()
        {
            armature = GetComponentInChildren<UnityArmatureComponent>();

            stater = new StateGate(PlayerState.Idle);
            stater.onStateChange += OnMajorStateChange;

            item = GetComponent<ItemComponent>();
            mover = GetComponent<MoveBehaviour>();
            player = GetComponentInParent<Player>();
            attack = GetComponentInChildren<AttackBehaviour>();

            if (item)
            {
                item.onItemCd += OnItemCd;
                item.onItemAdd += OnAddItem;
                item.onItemUpdate += OnUpdateItem;
                item.onItemRemove += OnRemoveItem;
            }

            // Copies each SkillInfo's configured index into its behaviour, so both agree before
            // any swap.
            RegisterSkills();

            // Unity's object-to-bool conversion, so this is false when no MoveBehaviour is
            // attached.
            movable = mover;
            bodyAnchor = armature.transform.parent;

            // Places the dust effect at the feet anchor. WalkSand.Init does nothing when the
            // effect is disabled.
            _walkSand.Init(transform, _bottom.position);
        }

        private void RegisterSkills()
        {
            for (int i = 0, len = skills.Length; i < len; i++)
            {
                skills[i].RegisterIndex();
            }
        }

        private void OnFaceChange(int index)
        {
            // A negative index means the face was cleared, since PureFace reports -1, so the
            // hidden bones are shown again. Any real face index hides them.
            ShowHideBones(faceOption.hideBones, index < 0);
        }

        public void OnBodyFormChange(BodyFormData data)
        {
            
        }

        public virtual void StartAuthority()
        {
            authority = true;
            EnabledOutline(false);
        }

        /// <summary>
        /// Turns each named slot's render display on or off. Names with no matching slot are
        /// skipped.
        /// </summary>
        protected void ShowHideBones(string[] bones, bool visible)
        {
            for (int i = 0; i < bones.Length; i++)
            {
                Slot slot = armature.armature.GetSlot(bones[i]);
                if (slot != null)
                {
                    UnitySlot uSolt = (UnitySlot)slot;
                    uSolt.renderDisplay.SetActive(visible);
                }
            }
        }

        /// <summary>
        /// Destroys the current armature's GameObject at once and adopts the given one under
        /// bodyAnchor. Its local transform is kept because SetParent is called with
        /// worldPositionStays false.
        /// </summary>
        public void ChangeSkin(UnityArmatureComponent armature)
        {
            if (this.armature != null)
            {
                GameObject.DestroyImmediate(this.armature.gameObject);
            }

            // setup bodies.
            armature.transform.SetParent(bodyAnchor, false);

            this.armature = armature;
        }

        /// <summary>
        /// Picks the walk clip from current speed divided by base speed. Above 0.85 gives walk1,
        /// above 0.6 gives walk2, and anything else gives walk3. For example, 3 of a base 4 is
        /// 0.75, which gives walk2. The choice takes effect when Walk is next entered.
        /// </summary>
        public virtual void OnMoveSpeed(float time, Vector2 pos)
        {
            float perc = player.moveSpeed / player.playerConfig.moveSpeed;
            if (perc > 0.85f)
            {
                currWalkAnim = AnimWalk1;
            }
            else if (perc > 0.6f && perc <= 0.85f)
            {
                currWalkAnim = AnimWalk2;
            }
            else
            {
                currWalkAnim = AnimWalk3;
            }
        }

        /// <summary>
        /// Mute (fallen) and Dead stop network smoothing through moveState. Every other state lets
        /// FixedUpdate keep moving the body.
        /// </summary>
        private void OnMajorStateChange(int stateId)
        {
            // Only Idle, Walk and Dead pick an animation here. Other states get their animation
            // from the caller, such as FallState or VibraState, before the gate changes.
            switch (stateId)
            {
                case PlayerState.Idle:
                    PlayAnimation(AnimIdle, -1);
                    break;
                case PlayerState.Walk:
                    PlayAnimation(armature, currWalkAnim, -1, -1);
                    break;
                case PlayerState.Dead:
                    PlayAnimation(AnimDead, 1);
                    if (faceOption.enabled)
                    {
                        // The dead face is held for float.MaxValue seconds, so it stays until
                        // LivingState clears it with PureFace.
                        faceless.PokerFace(FaceType.FaceDead, float.MaxValue);
                    }
                    break;
            }

            moveState = stateId != PlayerState.Mute && stateId != PlayerState.Dead;
        }

        private void OnSubStateChange(int stateId)
        {
        }

        /// <summary>
        /// Runs after Awake, so player and attack are already found. It applies the config and
        /// re-enters Idle when the gate is still Idle. It then seeds nextPosition with the mover's
        /// position; without that, MoveBody would pull the body toward the zero vector.
        /// </summary>
        void Start()
        {
            LoadConfig(player.playerConfig);

            if (stater.IsState(PlayerState.Idle))
                IdleState();

            if (mover)
            {
                ResetNextPosition(mover.position);
            }
        }

        private void LoadConfig(PlayerConfig config)
        {
            attackCost = config.attackStaminaCost;
            attack.SetCooldown(config.attackInterval);
        }

        /// <summary>
        /// Linear search by reference. Returns null when no entry holds that behaviour.
        /// </summary>
        public SkillInfo FindSkillInfo(SkillBehaviour skill)
        {
            for (int i = 0; i < skills.Length; i++)
            {
                var info = skills[i];
                if (info.behaviour == skill)
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// skills switch index x-> y,y->x
        /// </summary>
        public void ChangeIndex(SkillBehaviour skill1, SkillBehaviour skill2)
        {
            // Both skills must be found or nothing changes. For example, indices 0 and 2 become 2
            // and 0.
            var info1 = FindSkillInfo(skill1);
            var info2 = FindSkillInfo(skill2);
            if (info1 == null || info2 == null)
            {
                return;
            }
            int i1 = info1.index;
            int i2 = info2.index;
            info1.ChangeIndex(i2);
            info2.ChangeIndex(i1);
        }

        // ChangeSkill.index = index.
        public void ChangeIndex(int index, SkillBehaviour skill)
        {
            // The skill already at the target index takes the moving skill's old index, so each
            // index stays held by one skill.
            var taget = FindSkillInfo(skill);
            var occupant = FindSkillInfoOfIndex(index);

            if (taget == null || occupant == null)
            {
                Debug.LogWarning("skill not found while changing skill index");
                return;
            }

            // This must run before taget.ChangeIndex, which overwrites skill.index through the
            // same behaviour and would lose the old value.
            occupant.ChangeIndex(skill.index);
            taget.ChangeIndex(index);
        }

        /// <summary>
        /// Only swaps the reference. Unlike ChangeSkin, it neither destroys the old body nor
        /// reparents the new one.
        /// </summary>
        public void ChangeBones(UnityArmatureComponent body)
        {
            armature = body;
        }

        public event Action<SkillBehaviour> onStartSkill;
        /// <summary>
        /// Starts the skill as an actor on the state gate, then notifies onStartSkill listeners.
        /// </summary>
        public void FireSkillActor(SkillBehaviour skill)
        {
            stater.StartActor(skill, true);
            if (onStartSkill != null)
                onStartSkill(skill);
        }

        public void IdleState()
        {
            stater.PersistState(PlayerState.Idle);
        }

        public void DeadState()
        {
            // The sound plays first. Persisting Dead then triggers OnMajorStateChange, which plays
            // the dead clip, shows the dead face and stops smoothing.
            player.sound.PlayOneShot(_deadSound.clip);
            stater.PersistState(PlayerState.Dead);
        }

        public void LivingState()
        {
            IdleState();
            if (faceOption.enabled)
            {
                faceless.PureFace();
            }
        }

        /// <summary>
        /// Only Idle or Walk can switch to Walk. Mute (fallen), Dead and casting are not
        /// interrupted by movement. The dust timer is reset on each call, so the dust stays while
        /// moving continues.
        /// </summary>
        public void MarkMoving(float time = 0.1f)
        {
            if (stater.IsState(PlayerState.Idle) || stater.IsState(PlayerState.Walk))
            {
                if (_walkSand.enabled)
                {
                    if (!_walkSand.gameObject.activeSelf)
                    {
                        _walkSand.gameObject.SetActive(true);
                    }
                    // Dust faces the same way as the body: dir is -1 when the armature is flipped,
                    // which mirrors both the offset and the x scale in UpdatePosition.
                    float dir = armature.armature.flipX ? -1f : 1f;
                    _walkSand.UpdatePosition(_bottom.position, dir);
                    _walkSand.timer.Reset();
                }
                stater.GotoState(PlayerState.Walk, time);
            }
        }

        public AnimationState PlayAnimation(SkillBehaviour skill)
        {
            return PlayAnimation(skill.animOption, skill.stateTime);
        }

        /// <summary>
        /// Returns null when the option has no name. A fixed-length clip plays at its natural
        /// speed, because time -1 gives timeScale 1, and fades out after its full length. Otherwise
        /// the clip is stretched to last time seconds, and autoFadeOutTime -1 leaves it running
        /// until another animation replaces it. Each blend bone is then added as a non-recursive
        /// mask, so the clip drives only those bones.
        /// </summary>
        public AnimationState PlayAnimation(AnimationOption option, float time, string group = null)
        {
            if (!option.animated) { return null; }

            AnimationState state;
            // Looping options pass -1 to play without end; the rest play once.
            int times = option.loop ? -1 : 1;
            if (option.fixLength)
            {
                state = PlayAnimation(armature, option.name, times, -1, true, 0, group);
                state.autoFadeOutTime = state.totalTime;
            }
            else
            {
                state = PlayAnimation(armature, option.name, times, time, true, 0, group);
                state.autoFadeOutTime = -1;
            }
            for (int i = 0; i < option.blendBones.Length; i++)
            {
                state.AddBoneMask(option.blendBones[i], false);
            }
            return state;
        }

        /// <summary>
        /// Plays directly through the armature's animation, without the timeScale adjustment the
        /// fading overload applies.
        /// </summary>
        protected AnimationState PlayAnimation(string anim, int times)
        {
            return armature.animation.Play(anim, times);
        }
        /// <summary>
        /// With force false, it returns null when the clip is already playing, so a running loop
        /// such as vibra is not restarted. The clip fades in on the given layer and group. Its
        /// speed is then set so it ends in time seconds; a time of zero or less restores normal
        /// speed.
        /// </summary>
        protected AnimationState PlayAnimation(UnityArmatureComponent bone, string anim, int times = -1, float time = -1, bool force = true, int layer = 0, string group = null, AnimationFadeOutMode mode = AnimationFadeOutMode.SameLayerAndGroup)
        {
            var anima = bone.animation;
            if (!force)
            {
                var state = anima.GetState(anim);
                if (state != null && state.isPlaying)
                {
                    return null;
                }
            }
            var armState = anima.FadeIn(anim, -1, times, layer, group, mode);
            if (armState == null)
            {
                // A missing state is passed back as null, so callers must check before using it.
                return null;
            }
            if (time > 0)
            {
                // For example, a 0.5 s clip asked to last 0.25 s gets timeScale 2.
                armState.timeScale = armState.totalTime / time;
            }
            else
            {
                armState.timeScale = 1.0f;
            }
            return armState;
        }
        public AnimationState PlayAnimation(string anim, int times = -1, float time = -1, bool force = true, int layer = 0, string group = null, AnimationFadeOutMode mode = AnimationFadeOutMode.SameLayerAndGroup)
        {
            return PlayAnimation(armature, anim, times, time, force, layer, group, mode);
        }

        protected void CanNextAnimation(string anim)
        {
            if (anim.Equals(currWalkAnim) || anim.Equals(AnimIdle))
            {
                var states = armature.animation.GetStates();
                for (int i = 0; i < states.Count; i++)
                {
                    var state = states[i];
                    if (state.isPlaying)
                    {
                        if (state.name.Equals(AnimAttack1) || state.name.Equals(AnimAttack1))
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rescales the armature's most recent animation state to last length seconds. A length of
        /// zero or less, or no state at all, leaves it unchanged.
        /// </summary>
        public void AnimationLength(UnityArmatureComponent armature, float length)
        {
            if (length > 0)
            {
                var state = armature.animation.lastAnimationState;
                if (state != null)
                {
                    state.timeScale = state.totalTime / length;
                }
            }
        }

        protected void AnimationFlipX(bool flip)
        {
            // Keeps the public flipX field in step with the armature's flip.
            armature.armature.flipX = flipX = flip;
        }

        /// <summary>
        /// Maps a state id to its clip name. ind picks among attack or skill clips, and unknown
        /// states give an empty string.
        /// </summary>
        string StateName(int value, int ind = 0)
        {
            switch(value)
            {
                case PlayerState.Idle:
                    return AnimIdle;
                case PlayerState.Walk:
                    return currWalkAnim;
                case PlayerState.Attack:
                    return atkAnims[ind];
                case PlayerState.Dead:
                    return AnimDead;
                case PlayerState.Skill:
                    return sklAnims[ind];
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// This driver reports level 0 to the move system.
        /// </summary>
        public int driveLevel { get { return 0; } }

        /// <summary>
        /// Cycles the attack clips: the index is used, then incremented and wrapped, so two entries
        /// play 0, 1, 0 and so on. The clip plays in group AnimGroup, so with the SameLayerAndGroup
        /// fade mode a new attack replaces a running one in that group. It is stretched and set to
        /// fade out after time seconds.
        /// </summary>
        protected void AttackAnimation(float time)
        {
            string anim = atkAnims[atkAnimIndex++];
            if (atkAnimIndex >= atkAnims.Length)
            {
                atkAnimIndex = 0;
            }
            var state = PlayAnimation(armature, anim, 1, time, true, 0, AnimGroup);
            if (state != null)
            {
                if (_attackHandOnly)
                {
                    for (int i = 0; i < _attackHandBones.Length; i++)
                    {
                        state.AddBoneMask(_attackHandBones[i], false);
                    }
                }
                state.autoFadeOutTime = time;
            }
        }

        public bool PlayAttack()
        {
            // Uses the cooldown length so one swing fills the attack interval.
            return PlayAttack(attack.cooldown.length);
        }

        public bool PlayAttack(float time)
        {
            AttackAnimation(time);
            return true;
        }

        public void FallState(float time)
        {
            // Stops running actors such as skills before the fall. The fall clip plays once, and
            // the gate then holds Mute for time seconds.
            stater.BreakActors();
            PlayAnimation(AnimFall, 1);
            stater.GotoState(PlayerState.Mute, time, false);
            if (faceOption.enabled)
            {
                faceless.PokerFace(FaceType.FaceFall, time);
            }
        }

        public void VibraState(float time)
        {
            // force is false, so a vibra that is already playing keeps looping instead of
            // restarting.
            PlayAnimation(AnimVibra, -1, -1, false);
            stater.GotoState(PlayerState.Mute, time);
            if (faceOption.enabled)
            {
                faceless.PokerFace(FaceType.FaceVibra, time);
            }
        }

        public void DizzyState(float time)
        {
            PlayAnimation(AnimDizzy, -1, -1);
            stater.GotoState(PlayerState.Mute, time);
        }

        /// <summary>
        /// Keeps the current walk clip looping while the gate holds Mute.
        /// </summary>
        public void EnchantState(float time)
        {
            PlayAnimation(currWalkAnim, -1, -1, false);
            stater.GotoState(PlayerState.Mute, time);
        }

        /// <summary>
        /// These states must not be interrupted. OnRpcItem and OnRpcPushPosition skip their attack
        /// or hit animations while this is true.
        /// </summary>
        public bool AtomicState()
        {
            return state == PlayerState.Skill || state == PlayerState.Dead || state == PlayerState.Mute;
        }

        protected virtual void Update()
        {
            // Advances the gate's timers every frame. The face timer is checked too when faces are
            // enabled.
            stater.StateUpdate();
            if (faceOption.enabled)
            {
                faceless.FaceUpdate();
            }
        }

        private void FixedUpdate()
        {
            if (movable && moveState)
            {
                MoveBody();
            }
        }

        /// <summary>
        /// Distances below 0.01 (squared 1e-4) are ignored. The step is dist × interpolateValue ×
        /// fixedDeltaTime; for example, 1 × 0.1 × 0.02 = 0.002. The body snaps to the target when
        /// it is beyond _snapDistance or when the step would reach or pass the target. Only an
        /// eased step that the mover accepts marks the character as walking.
        /// </summary>
        protected virtual void MoveBody()
        {

            Vector2 delt = nextPosition - mover.position;
            float distSqr = Vector3.SqrMagnitude(delt);
            if (distSqr < 1e-4)
            {
                return;
            }
            float dist = Mathf.Sqrt(distSqr);
            float stepDist = dist * interpolateValue * Time.fixedDeltaTime;
            if (dist > _snapDistance || dist <= stepDist || Mathf.Approximately(dist, 0))
            {
                mover.DrivePosition(nextPosition, this);
            }
            else
            {
                // Unit direction toward the target.
                var forward = delt / dist;

                if (mover.DrivePosition(mover.position + forward * stepDist, this))
                {
                    MarkMoving();
                }
            }
        }

        public event Action<Vector2> onTargeting;
        /// <summary>
        /// A zero x component keeps the current flip, so a purely vertical aim does not turn the
        /// body.
        /// </summary>
        public void Targeting(Vector2 dir)
        {
            faceAngle = dir;
            if (dir.x != 0)
            {
                AnimationFlipX(Shared.Tool.Util.FlipX(dir.x));
            }
            if (onTargeting != null)
                onTargeting(faceAngle);
        }

        public event Action<AttackParameter> onAttack;
        public void Attack(AttackParameter parameter, bool anim = false)
        {
            // Optionally plays the attack swing. It then faces the direction, hands the parameter
            // to AttackBehaviour and notifies listeners.
            if (anim)
            {
                PlayAttack();
            }
            Targeting(parameter.dir);
            attack.Attacking(parameter);
            if (onAttack != null)
                onAttack(parameter);
        }

        public virtual void ResetNextPosition(Vector2 pos)
        {
            // Setting the target equal to the current position makes MoveBody stop at once.
            nextPosition = pos;
        }

        public void OnRpcAttack(NetworkReader reader)
        {
            // Payload order: two Int16 coordinates converted with ToFloat, then two sbytes for
            // direction. The reader itself is passed on so AttackBehaviour can read what follows.
            Vector2 pos = new Vector2(reader.ReadInt16().ToFloat(), reader.ReadInt16().ToFloat());
            Vector2 dir = Shared.Tool.Util.SbyteVector(reader.ReadSByte(), reader.ReadSByte());
            AttackParameter ap = new AttackParameter()
            {
                pos = pos,
                dir = dir,
                reader = reader,
            };

            Attack(ap, true);

            // Only the owning client charges stamina and starts the cooldown; others just show the
            // attack.
            if (authority)
            {
                player.Combating();
                player.CostStamina(attackCost);
                attack.cooldown.Start();
            }
        }

        public virtual void OnRpcPosition(Vector2 pos)
        {
            // A hard set: both the target and the real position become pos, with no driver passed.
            ResetNextPosition(pos);
            mover.DrivePosition(pos, null);
        }

        public virtual void OnRpcSkill(NetworkReader reader)
        {
            byte skillId = reader.ReadByte();
            // An unknown id is dropped before any stamina is charged.
            SkillBehaviour skill = FindSkill(skillId);
            if (!skill)
            {
                return;
            }
            player.Combating();
            player.CostStamina(skill.cost);
            // Prepare reads the rest of the skill payload, and must run before the actor starts.
            skill.Prepare(reader);
            FireSkillActor(skill);
            PlayAnimation(skill);
        }

        public virtual void OnRpcItem(NetworkReader reader)
        {
            ItemSlot slot;
            byte index = reader.ReadByte();
            // When the item cannot be used, nothing after the slot index is read.
            if (item.TryUseItem(index, out slot))
            {
                player.Combating();
                SkillBehaviour skill = slot.behaviour;
                skill.Prepare(reader);
                if (!AtomicState())
                {
                    PlayAttack();
                }
                // For an atomic skill, the idle clip is played right away.
                if (skill.Atomic())
                {
                    PlayAnimation(armature, AnimIdle, -1, -1);
                }
                stater.StartActor(skill, false);
            }
        }

        public void OnRpcPushPosition(NetworkReader reader)
        {
            // Without a positive wooden time, the push is ignored and its position is left unread.
            if (player.wooden <= 0)
            {
                return;
            }
            Vector2 pos = reader.Deserialize<Vector2>();
            // The push lasts wooden seconds. The hit clip is stretched to the same length, and
            // nextPosition is set to pos so smoothing does not pull the body back.
            StartPush(player.wooden, pos);

            if (!AtomicState())
            {
                IdleState();
                PlayAnimation(AnimBehit, 1, player.wooden);
            }
            ResetNextPosition(pos);
        }

        protected virtual void StartPush(float time, Vector2 pos)
        {
            // The forced move takes half the push time; for example, a wooden time of 0.6 gives
            // 0.3 s to reach pos.
            mover.ForceFixedDriverMove(pos, time / 2, this);
        }

        protected virtual void OnItemCd(ItemSlot slot)
        {
        }
        protected virtual void OnUpdateItem(ItemSlot slot)
        {
        }
        protected virtual void OnAddItem(ItemSlot slot)
        {
        }
        protected virtual void OnRemoveItem(ItemSlot slot)
        {
        }

        public void OnSyncPosition(NetworkReader reader)
        {
            Vector2 pos = reader.ReadVector2();
            Vector2 dir = Shared.Tool.Util.SbyteVector(reader.ReadSByte(), reader.ReadSByte());
            // The message layout differs by side: only the authority client receives the trailing
            // float.
            float time = authority ? reader.ReadSingle() : 0;
            InformPosition(time, pos, dir);
        }

        protected virtual void InformPosition(float time, Vector2 pos, Vector2 dir)
        {
            Targeting(dir);
            // Sets only the target; MoveBody eases toward it in later physics steps.
            nextPosition = pos;
        }

        /// <summary>
        /// Looks up by behaviour id and returns null when no skill matches.
        /// </summary>
        protected SkillBehaviour FindSkill(int id)
        {
            for (int i = 0; i < skills.Length; i++)
            {
                SkillInfo skillInfo = skills[i];
                if (skillInfo.behaviour.id == id)
                {
                    return skillInfo.behaviour;
                }
            }
            return null;
        }

        public SkillBehaviour FindSkillOfIndex(int index)
        {
            SkillInfo skillInfo = FindSkillInfoOfIndex(index);

            return skillInfo.behaviour;
        }

        /// <summary>
        /// Returns the first entry with that index, or null.
        /// </summary>
        public SkillInfo FindSkillInfoOfIndex(int index)
        {
            for (int i = 0, len = skills.Length; i < len; i++)
            {
                SkillInfo skillInfo = skills[i];
                if (skillInfo.index == index)
                {
                    return skillInfo;
                }
            }
            return null;
        }

        public void ShutdownSkills()
        {
            for (int i = 0; i < skills.Length; i++)
            {
                skills[i].behaviour.Shutdown();
            }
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

        public void SetBonesColor(Color color)
        {
            // Reading Renderer.material gives each slot its own material instance, so the tint
            // affects only this character. The face alpha follows the tint's alpha.
            List<Slot> slots = armature.armature.GetSlots();
            foreach (UnitySlot slot in slots)
            {
                slot.meshRenderer.material.color = color;
            }
            if (faceOption.enabled)
            {
                faceless.SetAlpha(color.a);
            }
        }

        public void EnabledOutline(bool value)
        {
            EnabledOutline(value, Color.red);
        }
        /// <summary>
        /// Sets the _OutlineColor shader property on every slot; a clear color hides the outline.
        /// StartAuthority turns it off for the owned character.
        /// </summary>
        public void EnabledOutline(bool value, Color color)
        {
            List<Slot> slots = armature.armature.GetSlots();
            foreach (UnitySlot slot in slots)
            {
                var material = slot.meshRenderer.material;
                if (value)
                {
                    material.SetColor("_OutlineColor", color);
                }
                else
                {
                    material.SetColor("_OutlineColor", Color.clear);
                }
            }
        }
    }

    [Serializable]
    public class AnimationOption
    {
        /// <summary>
        /// An empty name means no animation; PlayAnimation(option) then returns null.
        /// </summary>
        public string name;
        public bool blend;

        /// <summary>
        /// indicated the animation length is fix,
        /// and do not need be change length again
        /// </summary>
        public bool fixLength;
        public bool loop;
        public string[] blendBones;

        public bool animated { get { return !string.IsNullOrEmpty(name); } }
    }

    [Serializable]
    public partial class FaceOption
    {
        /// <summary>
        /// Gates every face call in CharacterBehaviour.
        /// </summary>
        public bool enabled;
        public FaceAnim[] anims;

        /// <summary>
        /// Slots hidden while a face sprite is shown, and restored when it clears.
        /// </summary>
        public string[] hideBones;

        [SerializeField, Asset("Main/Misc/")]
        public string faceFile;
        public Vector2 faceScale;

        public FaceOption()
        {
            faceScale = Vector2.one;
        }
    }

    /// <summary>
    ///    head
    ///    |
    ///    bone
    ///    |
    ///    crown anchor
    /// </summary>
    [Serializable]
    public class Skeleton
    {
        public Transform crown;
        public Transform bottom;

        public Transform face;
        public Transform neck;

        public string headBone = "head";
        public string bodyBone = "body";

        /// <summary>
        /// Reparents the face under the head bone and the neck under the body bone, keeping their
        /// world pose. A missing bone is only logged.
        /// </summary>
        public void Init(Transform bone)
        {
            var head = bone.FindOfName(headBone);
            if (!head)
            {
                Debug.LogError("head not found");
            }
            face.SetParent(head, true);
            var body = bone.FindOfName(bodyBone);
            if (!body)
            {
                Debug.LogError("body not found");
            }
            neck.SetParent(body, true);
        }
    }

    /// <summary>
    /// Dust effect that is spawned hidden at the feet and shown while walking.
    /// </summary>
    [Serializable]
    public class WalkSand
    {
        public bool enabled;
        public MainAssetVfx vfx;
        [NonSerialized]
        public Destroyer timer;
        [NonSerialized]
        public GameObject gameObject;
        [NonSerialized]
        public new Transform transform;

        public void Init(Transform parent, Vector2 pos)
        {
            if (!enabled)
            {
                return;
            }
            // create walk asset
            gameObject = vfx.SpawnThenHide(parent).gameObject;
            transform = gameObject.transform;
            // Placed at the feet plus the shared offset, facing right.
            transform.position = Constants.walkSandOffset + pos;
            timer = gameObject.GetComponent<Destroyer>();
        }

        public void UpdatePosition(Vector2 pos, float dir)
        {
            // dir is ±1. For example, -1 mirrors the offset to the other side of the feet and
            // flips the sprite's x scale.
            transform.position = Constants.walkSandOffset * dir + pos;
            transform.localScale = new Vector3(dir, 1);
        }
    }

    /// <summary>
    /// Pairs a slot index with a skill. ChangeIndex updates both, so the behaviour's index never
    /// drifts from the slot.
    /// </summary>
    [Serializable]
    public class SkillInfo
    {
        public int index;
        public SkillBehaviour behaviour;

        public void RegisterIndex()
        {
            behaviour.index = index;
        }

        public void ChangeIndex(int ind)
        {
            index = ind;
            behaviour.index = ind;
        }
    }
}
