/*
 * Drives the locally controlled player on the client. Each frame it gathers joystick and keyboard
 * input into one pending PlayerInput and predicts the move, attack, skill and item use locally. It
 * sends that input to the server on an unreliable channel, no more often than the input cooldown
 * allows. Each predicted move is stored as a footprint keyed by its input time; when the server
 * reports the position at that time, the footprint is checked and, on a mismatch, later footprints
 * are replayed from the server position. Server skill and item RPCs confirm the predicted actions,
 * and mute fences block input while actions, pushes or teleports play out; for non-authority
 * players several overrides fall back to the base character behaviour.
 */
using DragonBones;
using Krowten;
using Krowten.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using EvviDor.Shared;
using EvviDor.Shared.Component;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using EvviDor.UI;

namespace EvviDor.Client
{
    public partial class PlayerBehaviour : CharacterBehaviour
    {
        /// <summary>
        /// Tuning for PlayerAttack: with atomic set, the attack mutes all input and holds the
        /// Attack state for time plus the configured attack time; otherwise the plain attack runs.
        /// </summary>
        [System.Serializable]
        public class AttackOption
        {
            public bool atomic;
            public float time;
        }

        [SerializeField]
        AttackOption _attackOption;

        [System.NonSerialized]
        public bool inputable = true;

        [SerializeField]
        private Interval _inputcd = new Interval(0.2f);

        /// <summary>
        /// Input accumulated since the last successful send; SendInput resets it only when the
        /// connection accepts the message.
        /// </summary>
        PlayerInput _opInput;
        NetworkWriter _inputWriter;

        MoveJoystick _moveJoystick;
        PropJoystick _propJoystick1;
        PropJoystick _propJoystick2;
        AttackJoystick _attackJoystick;
        SwitchJoystick _switchJoystick;

        SkillPositive _skill1;
        SkillPositive _skill2;

        /// <summary>
        /// Capacity of the footprint ring created in Awake; changing it after Awake has no effect.
        /// </summary>
        [Range(0, 512)]
        [SerializeField]
        private int _maxPredictCount = 255;
        /// <summary>
        /// Input is withheld while the client's reported round-trip time is above this.
        /// </summary>
        [SerializeField]
        private float _maxAllowInputRtt = 500;
        /// <summary>
        /// Tolerance compared by InformPosition against a squared distance and by CheckPrediction
        /// per axis.
        /// </summary>
        [Range(0.001f, 0.1f)]
        [SerializeField]
        private float _maxPosError = 0.01f;
        public PlayerInputFance inputMuter;

        [SerializeField]
        private float _moveDelta = 1.2f;
        /// <summary>
        /// Number of footprints allowed ahead of the server's report before CheckPrediction starts
        /// slowing the local move interpolation.
        /// </summary>
        [SerializeField, Header("預測差異上限次數")]
        private int _maxPreStepLead = 4;

        /// <summary>
        /// Interpolation progress from _fromPosition to nextPosition; -1 means no predicted move is
        /// running.
        /// </summary>
        float _preMoveTimer = -1;
        float _preMoveSpeed = 0;
        /// <summary>
        /// Multiplier on the interpolation rate, set by CheckPrediction from how far prediction
        /// runs ahead of the server.
        /// </summary>
        float _preMoveScale = 1;
        Vector2 _fromPosition;
        /// <summary>
        /// Predicted steps, each holding its input time, move direction and predicted position.
        /// </summary>
        RingList<Footprint> _footsteps;

        /// <summary>
        /// Squared in Awake before use.
        /// </summary>
        public float maxCautionDist = 50;
        public Interval cautionInterval;
        /// <summary>
        /// Buffer for the non-allocating overlap query; at most 30 colliders are considered per
        /// search.
        /// </summary>
        Collider2D[] _nearPlayers = new Collider2D[30];
        List<Transform> _watches = new List<Transform>();

        public enum MoveMode
        {
            Predict,
            Authority,
        }

        /// <summary>
        /// Routes fence callbacks to the owning behaviour, which drops the pending move vector when
        /// global or move input becomes muted.
        /// </summary>
        public class PlayerInputFance : InputFance
        {
            PlayerBehaviour _behaviour;
            public PlayerInputFance(PlayerBehaviour behaviour)
            {
                _behaviour = behaviour;
            }

            protected override void OnGlobalFance()
            {
                _behaviour.OnGlobalInputMuted();
            }

            protected override void OnMoveFance()
            {
                _behaviour.OnMoveInputMuted();
            }
        }

        /// <summary>
        /// With the defaults the rate is 1.2 / 0.2 = 6 per second, so a predicted step finishes in
        /// about 0.17 s, before the next 0.2 s input window opens.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            inputMuter = new PlayerInputFance(this);
            _inputWriter = new NetworkWriter();
            _footsteps = new RingList<Footprint>(_maxPredictCount);
            _preMoveSpeed = _moveDelta / _inputcd.length;
            maxCautionDist *= maxCautionDist;
        }

        /// <summary>
        /// Caches the pad joysticks and the first two skills as positive skills; the input path
        /// relies on these being set by this call.
        /// </summary>
        public override void StartAuthority()
        {
            base.StartAuthority();

            _moveJoystick = PadUiew.current.MoveJoystick;
            _propJoystick1 = PadUiew.current.itemJoystick1;
            _propJoystick2 = PadUiew.current.itemJoystick2;
            _attackJoystick = PadUiew.current.AttackJoystick;
            _switchJoystick = PadUiew.current.SwitchJoystick;
            _skill1 = FindSkillInfoOfIndex(0)?.behaviour as SkillPositive;
            _skill2 = FindSkillInfoOfIndex(1)?.behaviour as SkillPositive;
        }

        bool CanInput(float time)
        {
            return inputable &&!inputMuter.global.Hit(time);
        }

        public bool CanInputMove(float time)
        {
            return moveState && !inputMuter.move.Hit(time);
        }

        public bool CanInputAttack(float time)
        {
            // Attacks are accepted only from None or Idle and only while stamina covers
            // attackCost, so a second attack cannot queue during one in progress.
            return attack.cooldown
                && !inputMuter.attack.Hit(time)
                && (state == PlayerState.None || state == PlayerState.Idle)
                && player.stamina >= attackCost;
        }

        public bool CanInputSkill(float time)
        {
            return state != PlayerState.Mute && !inputMuter.skill.Hit(time);
        }

        public bool CanInputItem(float time)
        {
            return state != PlayerState.Mute && !inputMuter.item.Hit(time);
        }

        public SkillJoystick FindSkillJoyOfIndex(int index)
        {
            // Returns null when no pad view is current.
            return PadUiew.current ? PadUiew.current.GetSkillStick(index) : null;
        }

        public void OnStaminaValue(float value)
        {
        }

        /// <summary>
        /// Swaps the skill in a slot; for the local player it also moves the aiming indicator
        /// registration from the old skill to the new one for slots 0 and 1.
        /// </summary>
        public void ChangeSkill(byte index, SkillBehaviour skill)
        {
            ChangeIndex(index, skill);

            if (!authority)
                return;

            if (index == 0)
            {
                _skill1.UnregisterIndicator();
                _skill1 = (SkillPositive)skill;
                skill.RegisterIndicator();
            }
            if (index == 1)
            {
                _skill2.UnregisterIndicator();
                _skill2 = (SkillPositive)skill;
                skill.RegisterIndicator();
            }
        }

        protected override void Update()
        {
            base.Update();

            if (authority)
            {
                // The connection is validated before input is gathered each frame.
                BattleClient.instance.ConnectionValidate();

                AuthorityInput();
            }
        }

        /// <summary>
        /// The local player moves by its own prediction and runs the throttled nearby-player
        /// search; others use the base movement.
        /// </summary>
        protected override void MoveBody()
        {
            if (authority)
            {
                EarlyMoving();
                SearchNearPlayer();
            }
            else
            {
                base.MoveBody();
            }
        }

        /// <summary>
        /// Starts a predicted move: interpolation restarts from the current body position towards
        /// pos.
        /// </summary>
        void SetNextPosition(Vector2 pos)
        {
            _fromPosition = mover.position;
            _preMoveTimer = 0;
            nextPosition = pos;
        }

        /// <summary>
        /// Indices 1 and 2 map to the two skill slots; any other value gives null.
        /// </summary>
        SkillPositive PstvSkill(int ind)
        {
            if (ind == 1) return _skill1;
            if (ind == 2) return _skill2;
            return null;
        }


        /// <summary>
        /// Drops any pending move vector and ends the predicted move, so the body rests at pos.
        /// </summary>
        public override void ResetNextPosition(Vector2 pos)
        {
            _opInput.ClearVector1();
            _fromPosition = pos;
            _preMoveTimer = -1;
            nextPosition = pos;
        }

        /// <summary>
        /// Advances the timer by rate × fixedDeltaTime × _preMoveScale, e.g. 6 × 0.02 × 1 = 0.12
        /// per step; once past 1 the body is placed exactly at nextPosition and the move ends.
        /// </summary>
        void EarlyMoving()
        {
            if (_preMoveTimer >= 0)
            {
                _preMoveSpeed = _moveDelta / _inputcd.length;
                _preMoveTimer += _preMoveSpeed * Time.fixedDeltaTime * _preMoveScale;
                mover.DrivePosition(Vector2.Lerp(_fromPosition, nextPosition, _preMoveTimer), this);

                if (_preMoveTimer <= 1)
                {
                    // Keeps the character flagged as moving for a short time while interpolating.
                    MarkMoving(0.1f);
                }
                else
                {
                    mover.DrivePosition(nextPosition, this);
                    _preMoveTimer = -1;
                }
            }
        }

        /// <summary>
        /// Order matters: item and skill pre-play come before attack and movement, and
        /// PredictMovement writes predictPosition and the footprint before SendInput serialises the
        /// input.
        /// </summary>
        void AuthorityInput()
        {
            float time = Time.time;

            if (!CanInput(time))
                return;

            if (HandleInput(time))
            {
                // Each item slot has its op bit (3 and 4); PreUseItem returns early unless that op
                // bit is set.
                PreUseItem(PlayerInput.Item1, 0);
                PreUseItem(PlayerInput.Item2, 1);

                PrePlaySkill(PlayerInput.Skill1);
                PrePlaySkill(PlayerInput.Skill2);

                PredictAttack();
                PredictMovement();
                
                SendInput();
            }
        }


        bool IsPredMoving()
        {
            return _preMoveTimer >= 0;
        }

        /// <summary>
        /// Throttled by cautionInterval. Among colliders on the player layer other than its own,
        /// the nearest live player becomes the pad lock target, and players in range but outside
        /// the camera view are listed for the battle info view.
        /// </summary>
        private void SearchNearPlayer()
        {
            if (!cautionInterval.Boom())
                return;
            
            _watches.Clear();
            float nearest = float.MaxValue;
            Player nearestPlayer = null;
            Vector2 pos = mover.position;
            int count = Physics2D.OverlapCircleNonAlloc(pos, maxCautionDist, _nearPlayers, 1 << Layer.player);
            for (int i = 0; i < count; ++i)
            {
                var col = _nearPlayers[i];
                if (col == player.collider)
                    continue;
                

                var trs = col.transform;
                Vector2 point = trs.position;

                var dist = (point - pos).sqrMagnitude;
                if (dist < nearest)
                {
                    // The Player component is fetched only for colliders closer than the best
                    // found so far.
                    var candidate = trs.GetComponent<Player>();
                    if (candidate && !candidate.dead)
                    {
                        nearestPlayer = candidate;
                        nearest = dist;
                    }
                }

                if (dist < maxCautionDist)
                {
                    if (!Singleton<CameraBehaviour>.instance.IsInsight(point))
                        _watches.Add(trs);
                }
            }

            if (PadUiew.isShown)
                PadUiew.current.UpdateLockTarget(nearestPlayer);
            
            if (BattleInfoUiew.isShown)
                BattleInfoUiew.current.UpdateNearPlayer(_watches);
        }

        /// <summary>
        /// Notifies the state machine and fences the input kinds given by the skill's mute type for
        /// its mute time, keyed by the skill's instance id.
        /// </summary>
        public void OnStateTime(SkillBehaviour actor)
        {
            stater.OnActorTimeChange(actor, true);
            inputMuter.AddFance(actor.GetInstanceID(), actor.muteType, actor.muteTime);
        }

        float _muteplus = 0.05f; // mute presicion are too much is bad

        /// <summary>
        /// Drops pending input and adds a global fence of time plus _muteplus under the given key;
        /// e.g. time 0.3 fences 0.35 s.
        /// </summary>
        public void MuteAllInputs(int hash, float time)
        {
            _opInput.Reset();
            inputMuter.global.AddTime(hash, time + _muteplus, 0, -1);
        }

        /// <summary>
        /// Keys by the string's hash, so calls with the same string share one fence key.
        /// </summary>
        public void MuteAllInputs(string hash, float time)
        {
            MuteAllInputs(hash.GetHashCode(), time);
        }

        public void OnGlobalInputMuted()
        {
            _opInput.ClearVector1();
        }

        public void OnMoveInputMuted()
        {
            _opInput.ClearVector1();
        }

        void SkillMuteInputs(SkillBehaviour skill)
        {
            inputMuter.AddFance(skill.GetInstanceID(), skill.muteType, skill.muteTime + _muteplus);
        }

        /// <summary>
        /// Input is muted for the push time plus 0.1 s, plus _muteplus, before the base push
        /// starts.
        /// </summary>
        protected override void StartPush(float time, Vector2 pos)
        {
            MuteAllInputs("push", time + 0.1f);///ahead stop input
            base.StartPush(time, pos);
        }

        /// <summary>
        /// Fills _opInput from the pad and keyboard; returns true only when the cooldown has
        /// elapsed, the round-trip time is acceptable and some input is set.
        /// </summary>
        bool HandleInput(float time)
        {
            if (CanInputMove(time))
            {
                Vector2 op = _moveJoystick.Axis;
                // Keyboard axes are added to the joystick axis before normalising.
                op.x += Input.GetAxisRaw("Horizontal");
                op.y += Input.GetAxisRaw("Vertical");
                if (op.x != 0 || op.y != 0)
                {
                    op = op.normalized;
                    bool pass = false;
                    // Up to three tries: the direction is stored in the input and read back as
                    // stored, tested (TestNextPosition may adjust it), then halved on failure,
                    // e.g. (0.6, 0.8), (0.3, 0.4), (0.15, 0.2). If no try passes, the move vector
                    // is cleared.
                    for(int i = 0; i < 3; ++i)
                    {
                        _opInput.SetVector1(op.x, op.y);
                        op = _opInput.Vector1();

                        if (mover.TestNextPosition(ref op, player.moveSpeed))
                        {
                            pass = true;
                            break;
                        }
                        op = op/2;
                    }

                    if (!pass)
                    {
                        _opInput.ClearVector1();
                    }
                }
            }

            if (CanInputAttack(time))
            {
                // The switch and attack sticks both aim; their axes are summed and normalised into
                // vector 2.
                Vector2 aiming = Vector2.zero;
                if(_switchJoystick.IsActive())
                    aiming += _switchJoystick.Axis;
                
                if (_attackJoystick.IsActive())
                    aiming += _attackJoystick.Axis;
            
                if (aiming.x != 0 || aiming.y != 0)
                {
                    aiming = aiming.normalized;
                    _opInput.SetVector2(aiming.x, aiming.y);
                }
                
                bool trigger = false;
                // Releasing or dragging the attack stick, or a shot from the switch stick, sets
                // the attack op.
                trigger |= _attackJoystick.IsPressUp | _attackJoystick.IsDrag | _switchJoystick.IsShot;
                if (trigger)
                {
                    _opInput.SetAttack();
                }
            }

            if (CanInputSkill(time))
            {
                var skillJoystick1 = FindSkillJoyOfIndex(0);
                // Skill aim overwrites vector 2 only when the stick gives a nonzero direction.
                if (_skill1 && skillJoystick1.Input() && CanUseSkill(PlayerInput.Skill1))
                {
                    Vector2 aiming = JoystickVector(skillJoystick1);
                    if (aiming.x != 0 || aiming.y != 0)
                        _opInput.SetVector2(aiming.x, aiming.y);
                    _opInput.SetSkill1();
                }

                var skillJoystick2 = FindSkillJoyOfIndex(1);
                if (_skill2 && skillJoystick2.Input() && CanUseSkill(PlayerInput.Skill2))
                {
                    Vector2 aiming = JoystickVector(skillJoystick2);
                    if (aiming.x != 0 || aiming.y != 0)
                        _opInput.SetVector2(aiming.x, aiming.y);
                    _opInput.SetSkill2();
                }
            }

            if (CanInputItem(time))
            {
                if (_propJoystick1.IsPressUp && CanUseItem(0))
                {
                    // An aimed item use also clears the move vector, so that input carries no move
                    // direction.
                    Vector2 aiming = JoystickVector(_propJoystick1);
                    if (aiming.x != 0 || aiming.y != 0)
                    {
                        _opInput.SetVector2(aiming.x, aiming.y);
                        _opInput.ClearVector1();
                    }
                    _opInput.SetItem1();
                }

                if (_propJoystick2.IsPressUp && CanUseItem(1))
                {
                    Vector2 aiming = JoystickVector(_propJoystick2);
                    if (aiming.x != 0 || aiming.y != 0)
                    {
                        _opInput.SetVector2(aiming.x, aiming.y);
                        _opInput.ClearVector1();
                    }
                    _opInput.SetItem2();
                }
            }

            // On this early return the collected ops stay in _opInput for a later frame.
            if (!_inputcd)
                return false;

            if(ClientSimple.GetRtt() > _maxAllowInputRtt)
                return false;
            
            // Footprints are matched against server reports by this time.
            _opInput.time = time;
            bool anyOp = _opInput.AnyInput();

            if (anyOp)
                _inputcd.Start();

            return anyOp;
        }

        /// <summary>
        /// Range skills aim with OldAxis; Direct and any other type use OldRawAxis.
        /// </summary>
        Vector2 JoystickVector(SkillJoystick joy)
        {
            switch((SkillTargetType)joy.bindSkill.config.type)
            {
                case SkillTargetType.Direct:
                    return joy.OldRawAxis;
                case SkillTargetType.Range:
                    return joy.OldAxis;
                default:
                    return joy.OldRawAxis;
            }
        }

        bool CanUseSkill(byte type)
        {
            var skill = PstvSkill(type);
            return skill.Enough(player.stamina) && skill.CanCast() && stater.CanState(skill);
        }

        /// <summary>
        /// False when the slot is missing or not usable; otherwise the state machine decides for
        /// the item's skill.
        /// </summary>
        bool CanUseItem(int ind)
        {
            var slot = item.FindSlotOfIndex(ind);
            if (slot == null)
                return false;
            if (!slot.CanUse())
                return false;
            return stater.CanState(slot.item.behavior);
        }

        /// <summary>
        /// Applies the move vector locally when it passes TestNextPosition and starts the
        /// interpolation; vector 2 alone only turns the character. Either way the resulting
        /// position is stored as predictPosition and as a footprint at the input time; when the
        /// move test fails, the footprint keeps the current position.
        /// </summary>
        void PredictMovement()
        {
            bool predict = false;
            Vector2 current = Vector2.zero;
            Vector2 pos = mover.position;
            if (_opInput.HasInput1())
            {
                current = _opInput.Vector1();

                float spd = player.moveSpeed;
                if (mover.TestNextPosition(current, spd))
                {
                    Targeting(current);
                    SetNextPosition(pos = mover.Move2D(current, pos, spd));
                }

                predict = true;

                if (debug)
                    Debug.Log("prepos:spd:"
                        + spd.ToString("f5")
                        + " pos:" + mover.position.ToString("f4")
                        + " next:" + pos.ToString("f4")
                        + " time:" + _opInput.time.ToString("f4"));
            }

            if (_opInput.HasInput2())
            {
                Targeting(_opInput.Vector2());
                predict = true;
            }

            if (predict)
            {
                _opInput.predictPosition = pos;

                PrintFootstep(_opInput.time, current, pos);
            }
        }

        void PrintFootstep(float time, Vector2 dir, Vector2 pos)
        {
            _footsteps.Enqueue(new Footprint()
            {
                time = time,
                dir = dir,
                pos = pos,
            });
        }

        /// <summary>
        /// Starts the attack cooldown at once, so CanInputAttack stays false while it runs.
        /// </summary>
        void PredictAttack()
        {
            if (!_opInput.IsAttack())
                return;

            attack.cooldown.Start();
        }

        /// <summary>
        /// Waits rtt / 1.2 before attacking; e.g. 0.3 waits 0.25.
        /// </summary>
        IEnumerator RttAttack(float rtt)
        {
            yield return new WaitForSeconds(rtt / 1.2f);
            PlayerAttack();
        }

        /// <summary>
        /// In atomic mode all input is blocked and the Attack state held for eval = option time +
        /// configured attack time, with the animation played for eval.
        /// </summary>
        public void PlayerAttack()
        {
            if (_attackOption.atomic)
            {
                _opInput.ClearVector1();
                float eval = _attackOption.time + player.playerConfig.AttackTime();
                inputMuter.global.AddTime(attack.GetInstanceID(), eval, 0, -1);
                stater[PlayerState.Attack] = eval;
                AttackAnimation(eval);
            }
            else
                PlayAttack();

        }


        /// <summary>
        /// Dead players pre-play nothing; otherwise the skill is pre-played when its op bit is set.
        /// </summary>
        void PrePlaySkill(int ind)
        {
            if (state == PlayerState.Dead)
                return;

            if(_opInput.HasOpInput(ind))
            {
                PrePlaySkill(PstvSkill(ind));
            }
        }

        /// <summary>
        /// Predicts an item use without waiting for the server: stamps the input time on its skill,
        /// plays the attack and item animation unless in an atomic state, fences input and enters
        /// the state.
        /// </summary>
        void PreUseItem(int op, int ind)
        {
            if (!_opInput.HasOpInput(op))
                return;

            var slot = item.FindSlotOfIndex(ind);
            if (slot == null || !slot.CanUse())
                return;

            var skill = slot.item.behavior;
            skill.timestamp = _opInput.time;

            if (!AtomicState())
            {
                PlayAttack();
                PlayAnimation(armature, skill.animOption.name, -1, -1, true, 0, null, AnimationFadeOutMode.SameLayerAndGroup);
            }
            SkillMuteInputs(skill);
            stater.ActorStating(skill, false);
        }

        /// <summary>
        /// For the local player this is the server confirmation: the slot is consumed by
        /// TryUseItem, and the skill is prepared from the remaining message bytes, fired and its
        /// input fence renewed.
        /// </summary>
        public override void OnRpcItem(NetworkReader reader)
        {
            if (!authority)
            {
                base.OnRpcItem(reader);
                return;
            }

            ItemSlot slot;
            byte index = reader.ReadByte();
            if (item.TryUseItem(index, out slot))
            {
                var skill = slot.behaviour;
                player.Combating();
                skill.Prepare(reader);
                FireSkillActor(skill);
                SkillMuteInputs(skill);
            }
        }

        bool PlayingPreSkill()
        {
            return _skillAnim != null && _skillAnim.isPlaying;
        }

        /// <summary>
        /// Animation started by a pre-played skill; OnRpcSkill speeds it up when the server
        /// confirms.
        /// </summary>
        AnimationState _skillAnim;
        /// <summary>
        /// Pre-play stretches the skill state time by this factor while waiting for confirmation.
        /// </summary>
        float skillPreAnim = 2f;

        /// <summary>
        /// Only skills marked preplay are predicted. The state is entered for stateTime ×
        /// skillPreAnim, and the precast animation, if any, plays over that stretched time.
        /// </summary>
        void PrePlaySkill(SkillBehaviour skill)
        {
            if (!skill.preplay)
                return;
            
            skill.timestamp = _opInput.time;
            var time = skill.stateTime * skillPreAnim;
            if (stater.ActorStating(skill, time, false))
            {
                skill.OnPrePlay();
                SkillMuteInputs(skill);
                if (skill.HasPrecast())
                {
                    _skillAnim = PlayAnimation(skill.animOption, time, AnimGroup);
                }
                else
                {
                    _skillAnim = null;
                }
            }
        }


        /// <summary>
        /// Server confirmation for the local player; stamina is charged here, not at prediction
        /// time.
        /// </summary>
        public override void OnRpcSkill(NetworkReader reader)
        {
            if (!authority)
            {
                base.OnRpcSkill(reader);
                return;
            }

            byte index = reader.ReadByte();
            var skill = FindSkill(index);
            if (!skill)
            {
                Debug.LogError("rpc skill not found");
                return;
            }

            player.Combating();
            player.CostStamina(skill.cost);
            skill.Prepare(reader);

            FireSkillActor(skill);
            SkillMuteInputs(skill);

            float eval = skill.stateTime;
            if (eval <= 0)
                return;

            // pred is the time since the input time. Example: stateTime 0.5 gives time 1.0; with
            // pred 0.2, alive = 0.5 × 0.2 = 0.1 and timeScale = 0.5 / 0.4 = 1.25, so the stretched
            // animation speeds up.
            float pred = Time.time - skill.timestamp;
            float time = eval * skillPreAnim;
            if (!PlayingPreSkill())
                PlayAnimation(skill.animOption, eval, AnimGroup);
            else
            {
                var alive = eval * (pred / time);
                _skillAnim.timeScale = eval / (eval - alive);
            }
        }

        /// <summary>
        /// A server-placed position invalidates all footprints, so they are cleared first; input is
        /// then muted for 0.3 s plus _muteplus.
        /// </summary>
        public override void OnRpcPosition(Vector2 pos)
        {
            CleanFootstep();

            base.OnRpcPosition(pos);

            MuteAllInputs("blink", 0.3f);
        }

        /// <summary>
        /// Layout: packed net id, both vectors, op bits, input time, predicted position. If the
        /// send fails, the input is kept and merged into the next send.
        /// </summary>
        void SendInput()
        {
            _inputWriter.StartMessage(Shared.Type.Msg.Input);
            _inputWriter.WritePackedUInt32((uint)player.netId);
            _inputWriter.Write(_opInput.x1);
            _inputWriter.Write(_opInput.y1);
            _inputWriter.Write(_opInput.x2);
            _inputWriter.Write(_opInput.y2);
            _inputWriter.Write(_opInput.op);
            _inputWriter.Write(_opInput.time);
            _inputWriter.Write(_opInput.predictPosition);
            _inputWriter.FinishMessage();

            if (player.conn.SendWriter(_inputWriter, Channel.Unreliable))
            {
                if (debug)
                    Debug.Log("input send:pos:" + _opInput.predictPosition.ToString("f3")
                        + " time:" + _opInput.time.ToString("f3"));
                _opInput.Reset();
            }
        }

        float _lastSyncPosTime = 0;

        /// <summary>
        /// Server report of the local player's position at an input time. Older or repeated
        /// reports, small errors, an empty footprint list and periods when another driver moves the
        /// body are ignored.
        /// </summary>
        protected override void InformPosition(float time, Vector2 pos, Vector2 dir)
        {
            if (!authority)
            {
                base.InformPosition(time, pos, dir);
                return;
            }

            if (time <= _lastSyncPosTime)
                return;
            _lastSyncPosTime = time;

            Vector2 current = mover.position;
            float between = (current - pos).sqrMagnitude;
            if (between <= _maxPosError)
            {
                return;
            }
            if (_footsteps.Empty())
                return;

            if (!mover.IsDriver(this))
                return;

            // On a mismatch the footprints are already replayed. While interpolating, the replayed
            // position becomes the new target and the body returns to where it was, so the move
            // continues; otherwise the body rests at the replayed position.
            if (!CheckPrediction(time, pos))
            {
                if (IsPredMoving())
                {
                    Vector2 next = mover.position;
                    mover.position = current;
                    nextPosition = next;
                }
                else
                {
                    ResetNextPosition(mover.position);
                }
            }
        }

        /// <summary>
        /// Walks footprints from newest to oldest looking for the input time. On a match within
        /// tolerance it sets _preMoveScale from the count walked, newest through the match: dt =
        /// max(0, count − 4) / 4 by default, so count 8 gives 0.55 and 12 or more gives 0.1. On a
        /// mismatch, the footprint and the body take the server position and later steps are
        /// replayed. Returns false when nothing matches.
        /// </summary>
        bool CheckPrediction(float time, Vector2 pos)
        {
            Footprint print = default(Footprint);
            int count = 0;
            _preMoveScale = 1;

            int r, j = r = _footsteps.right;
            while (!_footsteps.Iterate(ref j, -1, out print, r))
            {
                count++;
                var inTime = Mathf.Approximately(print.time, time);
                if (!inTime)
                    continue;

                Vector2 error = pos - print.pos;
                var inError = Mathf.Abs(error.x) <= _maxPosError && Mathf.Abs(error.y) <= _maxPosError;
                if (inError)
                {
                    float dt = Mathf.Max(0f, count - _maxPreStepLead) / _maxPreStepLead;
                    _preMoveScale = dt < 2 ? (-0.45f * dt + 1) : 0.1f;

                    return true;
                }

                print.pos = pos;
                mover.position = pos;
                _footsteps[j] = print;
                CorrectUponPosition(time, j);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Replays footprints after index in order: each later step re-applies its direction at the
        /// current move speed from the body position and stores the new position. A step that fails
        /// TestNextPosition keeps its old position and does not move the body.
        /// </summary>
        void CorrectUponPosition(float time, int index)
        {
            Footprint print = default(Footprint);
            int r;
            r = _footsteps.right;
            while (!_footsteps.Iterate(ref index, 1, out print, r))
            {
                if (print.time > time)
                {
                    time = print.time;
                    Vector2 dir = print.dir;
                    float spd = player.moveSpeed;
                    if (mover.TestNextPosition(ref dir, spd))
                    {
                        Vector2 pos = mover.Move2D(dir, mover.position, spd);
                        mover.position = pos;
                        print.pos = pos;
                        _footsteps[index] = print;
                    }
                }
            }

        }

        public void CleanFootstep()
        {
            _footsteps.Clear();
        }

        /// <summary>
        /// Scans the whole backing array, not just the live range, for the first entry at the given
        /// time; returns -1 when none matches.
        /// </summary>
        int FindFootprint(float time, out Footprint print)
        {
            Footprint[] arr = _footsteps.contents;
            for (int j = 0; j < arr.Length; ++j)
            {
                print = arr[j];
                if (Mathf.Approximately(time, print.time))
                    return j;
            }

            print = default(Footprint);
            return -1;
        }

        /// <summary>
        /// The body is rewound to the footprint at the reported time and later steps are replayed
        /// at the current move speed, then the result is handled as in InformPosition.
        /// </summary>
        public override void OnMoveSpeed(float time, Vector2 pos)
        {
            base.OnMoveSpeed(time, pos);

            if (_footsteps.Empty())
            {
                return;
            }

            Footprint print;
            int index = FindFootprint(time, out print);
            if (index == -1)
            {
                return;
            }

            Vector2 current = mover.position;
            mover.position = print.pos;
            CorrectUponPosition(time, index);

            if (IsPredMoving())
            {
                Vector2 next = mover.position;
                mover.position = current;
                nextPosition = next;
            }
            else
            {
                ResetNextPosition(mover.position);
            }
        }

        /// <summary>
        /// Slot 0 maps to the first item stick; any other slot maps to the second.
        /// </summary>
        PropJoystick GetItemStick(int index)
        {
            return index == 0 ? _propJoystick1 : _propJoystick2;
        }

        /// <summary>
        /// Cooldown display is skipped when the slot is empty.
        /// </summary>
        protected override void OnItemCd(ItemSlot slot)
        {
            if (!authority || slot.quantity <= 0)
                return;
            GetItemStick(slot.slotId).StartSkillCd(slot.cooldown);
        }

        protected override void OnUpdateItem(ItemSlot slot)
        {
            if (!authority)
                return;
            GetItemStick(slot.slotId).SetItemCount(slot.quantity);
        }

        protected override void OnAddItem(ItemSlot slot)
        {
            if (!authority)
                return;
            GetItemStick(slot.slotId).SetItemSlot(slot.item.config, slot.quantity);
        }

        protected override void OnRemoveItem(ItemSlot slot)
        {
            if (!authority)
                return;
            GetItemStick(slot.slotId).SetItemCount(0);
        }

        /// <summary>
        /// Re-enabling the local player clears all fences and pending input.
        /// </summary>
        public override void Enable()
        {
            base.Enable();
            if (authority)
            {
                inputable = true;
                inputMuter.Clear();
                _opInput.Reset();
            }
        }

        /// <summary>
        /// Disabling drops footprints and blocks input until Enable.
        /// </summary>
        public override void Disable()
        {
            base.Disable();
            if (authority)
            {
                CleanFootstep();
                inputable = false;
            }
        }
    }

}
