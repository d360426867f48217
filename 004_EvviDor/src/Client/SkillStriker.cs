/*
 * A hammer skill that carries its owner to a start point while lifting the hammer, then drops it
 * on a landing point. OnStartCast reads a start and a target position from the cast parameter,
 * flips and scales the dirt effect, and computes the landing point. It then gives the owner's
 * MoveBehaviour a fixed-time move that lasts the lift share of castTime. Casting start places a
 * landing shadow, and each OnCasting tick advances the move and fires the fall once. Completion
 * and shutdown both remove the shadow and release the mover.
 */
using UnityEngine;
using EvviDor.Shared.Component;
using EvviDor.Shared.Tool;

namespace EvviDor.Client
{
    /// <summary>
    /// 锤子引擎
    /// </summary>
    public class SkillStriker : SkillPositive, IMoveDriver
    {
        [SerializeField]
        private Transform hammerAnchor;
        [SerializeField]
        private Transform _dirts;
        private MoveBehaviour _mover;
        [SerializeField]
        private LandShadow _landShadow;
        [SerializeField]
        private AudioAsset _hitSfx;
        [SerializeField]
        private AudioAsset _hammerUpSfx;
        [SerializeField]
        private AudioAsset _hammerDownSfx;
        [SerializeField]
        private MainAssetVfx _hammerFallVfx;
        /// <summary>
        /// 提锤时间占比
        /// </summary>
        private float _hammerTime = 0.8f;
        /// <summary>
        /// 是否落锤
        /// </summary>
        private bool _hammerFall;
        /// <summary>
        /// 落地阴影
        /// </summary>
        private LandShadow _currentShadow;
        private Vector2 _landPosition;

        #region IMoveDriver
        public int driveLevel { get { return 1; } }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            _dirts.gameObject.SetActive(false);
            _mover = owner.GetComponent<MoveBehaviour>();

            _hammerFallVfx.SpawnThenHide(null);
        }

        protected override void OnStartCast()
        {
            // Cleared each cast so that the fall effect plays once per cast.
            _hammerFall = false;

            // These reads must follow the sender's write order: start position first, then target.
            var startPos = parameter.reader.ReadVector2();
            var targetPos = parameter.reader.ReadVector2();

            owner.behaviour.Targeting(targetPos);

            var scale = Vector2.one;
            scale.x = Mathf.Abs(scale.x) * Shared.Tool.Util.DirSign(targetPos.x);
            _dirts.localScale = scale * owner.form * 2;
            _dirts.gameObject.SetActive(true);

            // Computed once per cast and reused by both the shadow in OnStartCasting and the fall
            // effect in OnHammerFall, so the two appear at the same spot.
            _landPosition = startPos + LocalAnchorPosition(targetPos.x) * owner.form;

            owner.sound.PlayOneShot(_hammerUpSfx.clip);

            _mover.StartFixedTimeMovement(startPos, castTime * _hammerTime, this);
        }

        private Vector2 LocalAnchorPosition(float x)
        {
            var position = hammerAnchor.localPosition;
            position.x *= Shared.Tool.Util.DirSign(x);
            return position;
        }

        protected override void OnCasting(float time)
        {
            _mover.DriverTimeMoving(this);

            // With timeLength 1 and _hammerTime 0.8, the fall fires on the first tick where time
            // reaches 0.8. The flag stops later ticks from firing it again.
            if (!_hammerFall && time / timeLength >= _hammerTime)
            {
                OnHammerFall();
                _hammerFall = true;
            }
        }

        protected override void OnCastComplete()
        {
            //落地阴影
            if (_currentShadow)
            {
                GameObject.Destroy(_currentShadow.gameObject);
                _currentShadow = null;
            }

            //解除专注
            _mover.TryStopDriver(this);
        }

        protected override void OnShutdown()
        {
            // Shutdown shares the completion cleanup, so an interrupted cast also drops the shadow
            // and releases the mover.
            OnCastComplete();
        }

        protected override void OnStartCasting()
        {
            _currentShadow = GameObject.Instantiate(_landShadow);
            _currentShadow.MakeShadow(_landPosition, skillRadius, castTime);
        }

        private void OnHammerFall()
        {
            //落锤陨石
            _hammerFallVfx.entry.transform.position = _landPosition;
            _hammerFallVfx.entry.gameObject.SetActive(true);
            _hammerFallVfx.entry.transform.localScale = Vector2.one * owner.form;

            owner.sound.PlayOneShot(_hammerDownSfx.clip);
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
