/*
 * Drives the client view of a hook skill: on cast start it reads an origin and a direction, sends
 * the hook toward a point launchRadius away, and redraws a chain from owner to hook every frame.
 * When the hook reaches that point, or when RpcSinnerCaught reports a caught player, the state
 * becomes PullOff and the hook travels back, dragging any caught player along through
 * DrivePosition. The cast time is split three quarters outbound and one quarter return. hookState,
 * targetPosition and moveDelta are shared between OnCasting and the RPC.
 */
using UnityEngine;
using UnityEngine.Networking;

using Krowten;
using Krowten.Core;
using EvviDor.Shared.Component;
using EvviDor.Shared.Tool;
using Config=EvviDor.Shared.Config;

using Vector2 = UnityEngine.Vector2;

namespace EvviDor.Client {
    public class ItemCaptainHook : SkillPositive, IItemBehaviour, IMoveDriver {
        enum State {
            HammerOn,
            PullOff
        }

        Player sinner;

        SpriteRenderer spriter;

        protected override void Awake() {
            base.Awake();
            spriter = GetComponentInChildren<SpriteRenderer>();
            hook.gameObject.SetActive(false);
            chain.gameObject.SetActive(false);
            _lighter.gameObject.SetActive(false);
            _defaultWidth = chain.startWidth;
        }

        [SerializeField]
        protected AudioAsset _hookSfx;
        
        public int driveLevel { get { return 5; } }

        [SerializeField]
        Transform hook;
        [SerializeField]
        LineRenderer chain;

        State         hookState;
        Vector2       targetPosition;
        /// <summary>
        /// awayTime and backTime split config.castTime between the two legs; moveDelta is the hook
        /// speed, in units per second, for the current leg.
        /// </summary>
        float         moveDelta, backTime, _defaultWidth, awayTime;

        [SerializeField]
        Sprite        emptySprite, catchSprite;

        [SerializeField]
        Transform _lighter;

        float _timepass;

        protected override void OnStartCast() {
            timeLength = config.timeLength;

            Vector2 from = parameter.reader.ReadVector2();
            Vector2 dir = parameter.reader.ReadVector2();

            sinner = null;
            hookState = State.HammerOn;
            spriter.sprite = emptySprite;
            _lighter.position = owner.position;
            _lighter.gameObject.SetActive(true);
            hook.position = owner.position;
            transform.eulerAngles = new Vector3(0, 0, Util.DirToAngle(dir));
            targetPosition = from + dir * launchRadius;
            // With castTime 0.8, awayTime is 0.6 and backTime 0.2; a launchRadius of 6 then gives
            // an outbound speed of 10 units per second.
            awayTime = config.castTime * 0.75f;
            backTime = config.castTime - awayTime;
            moveDelta = launchRadius / awayTime;

            // Width scales by owner.form from the width captured in Awake, so repeated casts never
            // compound the scaling.
            chain.startWidth = chain.endWidth = _defaultWidth * owner.form;
            // Both chain ends start on the hook so no line from an earlier cast shows before the
            // first OnCasting frame.
            chain.SetPosition(0, hook.position);
            chain.SetPosition(1, hook.position);

            hook.gameObject.SetActive(true);
            chain.gameObject.SetActive(true);
            owner.sound.PlayOneShot(_hookSfx.clip);
        }

        protected override void OnCasting(float time) {
            _timepass = time;
            var ownerPos = (Vector2)owner.position;
            Vector2 pos;

            // MoveTowards never overshoots, so pos equals targetPosition exactly once the
            // remaining distance fits in one step, which the HammerOn check relies on.
            hook.position = pos = Vector3.MoveTowards(hook.position, targetPosition, moveDelta * Time.deltaTime);
            chain.SetPosition(0, ownerPos);
            chain.SetPosition(1, pos);

            switch(hookState) {
                case State.HammerOn:
                    if (pos != targetPosition) {
                        break;
                    }
                    // Return speed is launchRadius over backTime, measured against the launch
                    // distance rather than the actual distance back to the owner's current
                    // position.
                    moveDelta = launchRadius / backTime;
                    PullBackTheHook(ownerPos);
                    break;
                case State.PullOff:
                    // sinner is set only by RpcSinnerCaught; a destroyed player fails the Unity
                    // null check and is skipped.
                    if (sinner) {
                        sinner.DrivePosition(pos);
                    }
                    break;
            }
        }

        public override bool Compatible(EvviDor.Shared.Interface.IStateActor other) {
            return true;
        }

        public override void OnBreak() {
            Shutdown();
        }

        protected override void OnCastComplete() {
            hook.gameObject.SetActive(false);
            chain.gameObject.SetActive(false);
            _lighter.gameObject.SetActive(false);
        }

        protected override void OnShutdown() {
            OnCastComplete();
        }

        [Rpc(1)]
        void RpcSinnerCaught(NetworkMessage msg) {
            // Messages that arrive when the skill is not activated are ignored.
            if (!activated) {
                return;
            }
            NetworkReader reader = msg.reader;
            ClientObject co = reader.ReadObject();
            if (!co) {
                return;
            }
            sinner = co.GetComponent<Player>();
            if (!sinner) {
                return;
            }
            // masterPoint from the message becomes the return target instead of the owner's
            // position.
            var masterPoint = reader.ReadVector2();
            hook.position = sinner.transform.position;
            spriter.sprite = catchSprite;
            PullBackTheHook(masterPoint);
            // Speed is recomputed from the real distance so the hook reaches masterPoint in
            // backTime; for example, 3 units over 0.2 seconds gives 15 units per second.
            moveDelta = ((Vector2)hook.position - masterPoint).magnitude / backTime;
            
            // A catch before the outbound leg would have ended lowers stateTime by the unused
            // outbound time; caught at 0.4 with awayTime 0.6 removes 0.2.
            if (_timepass < awayTime) {
                stateTime -= awayTime - _timepass;
            }

            // The caught player's own driven movement is stopped before this skill starts driving
            // its position.
            sinner.mover.StopDriving();
            // The brief time-scale stop applies only on the caster's client, and the input mute,
            // lasting backTime plus 0.1 seconds, only on the caught player's client.
            if (authority) {
                Singleton<TimeController>.Instance.TryTimeScale(0, 0.08f);
            }
            if (sinner.authority) {
                sinner.behaviour.MuteAllInputs("hook", backTime + 0.1f);
            }
        }

        [Rpc(2)]
        void RpcCaughtShit(NetworkMessage msg) {
        }

        void PullBackTheHook(Vector2 point) {
            hookState = State.PullOff;
            targetPosition = point;
            _lighter.gameObject.SetActive(false);
        }
    }
}
