/*
 * A jumping shot. OnStartCast reads an end position, gives the owner's MoveBehaviour a move there
 * lasting castTime, and shows the jump dirt with its sound; each casting tick advances that move.
 * Casting start fires the base shot plus a fan of config.value2 extra bullets. Completion and
 * shutdown both release the mover.
 */
using UnityEngine;
using EvviDor.Shared.Component;

namespace EvviDor.Client
{
    public class SkillTrickOrTreat : SkillShooter, IMoveDriver
    {
        private MoveBehaviour _mover;
        [SerializeField]
        private Transform _jumpDirt;
        [SerializeField]
        private AudioAsset _jumpSfx;

        #region IMoveDriver
        public int driveLevel { get { return 1; } }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            _mover = owner.GetComponent<MoveBehaviour>();
        }

        protected override void OnStartCast()
        {
            base.OnStartCast();

            var endPos = parameter.reader.ReadVector2();
            _mover.StartFixedTimeMovement(endPos, castTime, this);
            _jumpDirt.gameObject.SetActive(true);

            owner.sound.PlayOneShot(_jumpSfx.clip);
        }

        protected override void OnCasting(float time)
        {
            _mover.DriverTimeMoving(this);
        }

        protected override void OnShutdown()
        {
            _mover.TryStopDriver(this);
        }

        protected override void OnCastComplete()
        {
            _mover.TryStopDriver(this);
        }

        protected override void OnStartCasting()
        {
            base.OnStartCasting();

            float sign = 1;
            for (int n = 0; n < config.value2; n++)
            {
                // Bullets alternate sides at growing angles. For n = 0, 1, 2, 3 the seq values are
                // 1, 1, 2, 2 and the signs are +, -, +, -. With angle 10 the offsets are therefore
                // +10, -10, +20 and -20 degrees around castDir.
                var seq = n/2 + 1;
                FireBullet(castPos, Quaternion.AngleAxis(config.angle * seq * sign, Vector3.forward) * castDir);
                sign = -sign;
            }
        }
    }
}
