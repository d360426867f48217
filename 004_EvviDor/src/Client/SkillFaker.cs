/*
 * Charge-based shooter in which the synced number of charges gates casting and the joystick shows
 * the charge count and charge progress. Casting only plays the shot sound; this override spawns no
 * bullet.
 */
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Type;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Component;
using EvviDor.UI;
namespace EvviDor.Client
{
    public class SkillFaker : SkillShooter
    {
        public const byte Amount = 3;
        public const byte Cd = 4;

        [SerializeField]
        public int amount;

        private int _maxAmount = 5;
        
        public override int maxPulse { get { return _maxAmount; } }
        protected override void Awake()
        {
            base.Awake();
            // The charge cap comes from config.value2; 5 applies only until Awake runs.
            _maxAmount = (int)config.value2;
        }
        protected override void OnStartCasting()
        {
            owner.sound.PlayOneShot( _shootSfx.clip );
        }
        /// <summary>
        /// Reads its own fields without calling the base. It reads amount on init or when dirty,
        /// then a power value on init only. It starts a recharge of config.interval2 when the Cd
        /// bit is dirty and charges are below the cap.
        /// </summary>
        protected override void OnPriVars( NetworkReader r, bool init )
        {
            var joystick = owner.behaviour.FindSkillJoyOfIndex(index);
            if( init || IsDirty2( Amount ) )
            {
                amount = (int)r.ReadPackedUInt32();
                joystick.SetChargeCount( amount );
            }
            if( init )
            {
                var power = r.ReadSingle();
                // Only a positive power starts the charge display.
                if( power > 0 ) joystick.StartChargePower( power );
            }
            if( IsDirty2( Cd ) && amount < _maxAmount )
            {
                joystick.StartChargePower( config.interval2 );
            }
        }
        public override bool CanCast()
        {
            return base.CanCast() && amount > 0;
        }
    }
}
