/*
 * A hammer movement skill triggered on button release. OnStartCast reads a start and a target
 * position, faces the owner toward the target, and plays the lift sound. It then gives
 * MoveBehaviour a fixed-time move to the start position lasting the whole castTime. Casting ticks
 * advance the move. Completion and shutdown both end in TryStopDriver, so the mover is released
 * however the cast ends. Hits only play a sound at the hit point.
 */
using UnityEngine;
using EvviDor.Shared.Component;
using EvviDor.UI;

namespace EvviDor.Client
{
    public class SkillVaultBreaker : SkillPositive, IMoveDriver
    {
        private MoveBehaviour _mover;
        [SerializeField]
        private AudioAsset _hitSfx;
        [SerializeField]
        private AudioAsset _hammerUpSfx;

        #region IMoveDriver
        public int driveLevel { get { return 2; } }
        #endregion

        public override bool preplay { get { return false; } }
        public override InputType inputType { get { return InputType.PressUp; } }
        protected override bool binding { get { return false; } }

        protected override void Awake()
        {
            base.Awake();

            _mover = owner.GetComponent<MoveBehaviour>();
        }

        protected override void OnStartCast()
        {
            // Read order must match the sender: start position first, then target.
            var startPos = parameter.reader.ReadVector2();
            var targetPos = parameter.reader.ReadVector2();

            owner.behaviour.Targeting(targetPos);

            owner.sound.PlayOneShot(_hammerUpSfx.clip);

            _mover.StartFixedTimeMovement(startPos, castTime, this);
        }

        protected override void OnCasting(float time)
        {
            _mover.DriverTimeMoving(this);
        }

        protected override void OnCastComplete()
        {
            _mover.TryStopDriver(this);
        }

        protected override void OnShutdown()
        {
            OnCastComplete();
        }

        protected override void OnHitAt(HitParameter hit)
        {
            AudioSource.PlayClipAtPoint(_hitSfx.clip, hit.point);
        }

        public override void OnBreak()
        {
            Shutdown();
        }
    }
}
