/*
 * Shield skill that shows a shield object for the cast's duration and keeps it oriented to the
 * owner's facing. It does not preplay, has no mute time and reports state 0. Hits only play a
 * sound at the hit point.
 */
using UnityEngine;
using EvviDor.Shared.Type;
using EvviDor.Shared.Component;
using EvviDor.Shared;
using EvviDor.Shared.Tool;
using EvviDor.UI;
namespace EvviDor.Client
{
    public class SkillBlastShield : SkillPositive
    {
        [SerializeField]
        private AudioAsset _hitSfx;
        public override bool preplay { get { return false; } }
        public override float muteTime { get { return 0; } }
        public override int state { get { return 0; } }
        
        [SerializeField]
        private Transform shield;
        protected override void Awake()
        {
            base.Awake();
        }
        protected override void OnStartCast()
        {
            // The first value in the cast data is the facing used to orient the shield before it
            // appears.
            var face = parameter.reader.ReadSingle();
            Util.DirScale( transform, face );
            shield.gameObject.SetActive( true );
        }
        protected override void OnCasting( float time )
        {
            // Re-oriented every tick from the owner's current face angle, so the shield turns with
            // the owner.
            Util.DirScale( transform, owner.behaviour.faceAngle.x );
        }
        protected override void OnCastComplete()
        {
            shield.gameObject.SetActive( false );
        }
        /// <summary>
        /// Shutdown hides the shield the same way completion does.
        /// </summary>
        protected override void OnShutdown()
        {
            OnCastComplete();
        }
        protected override void OnHitAt( HitParameter hit )
        {
            AudioSource.PlayClipAtPoint( _hitSfx.clip, hit.point );
        }
        public override void OnBreak()
        {
            Shutdown();
        }
    }
}
