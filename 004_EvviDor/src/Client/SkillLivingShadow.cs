/*
 * Two-step shadow skill, with the step chosen by shadowPhase. Shadow1 places the phantom at the
 * first sent position and drives the owner to the second over timeLength. Shadow2 swaps the owner
 * and phantom positions, then resets the cooldown and marks the skill unusable.
 */
using UnityEngine;
using UnityEngine.Networking;

using EvviDor.Shared.Tool;
using EvviDor.Shared.Component;
using EvviDor.Shared.Type;
using EvviDor.Shared;
using EvviDor.UI;

using Object = UnityEngine.Object;

namespace EvviDor.Client
{
    public class SkillLivingShadow : SkillPositive, IMoveDriver
    {
        public Phase shadowPhase;
        
        /// <summary>
        /// Not serialized and never set here, so it must be assigned before a cast starts.
        /// </summary>
        [System.NonSerialized]
        public Transform phantom;

        MoveBehaviour _mover;
        public int driveLevel { get { return 1; } }
        public enum Phase
        {
            Shadow1,
            Shadow2,
        }
        protected override void Awake()
        {
            base.Awake();
            _mover = owner.mover;
        }
        protected override void OnStartCast()
        {
            if( shadowPhase == Phase.Shadow1 )
            {
                // Read order matters: the phantom position comes before the owner's destination in
                // the cast data.
                var pos1 = Shared.Tool.Util.ReadShortVector2( parameter.reader );
                phantom.position = pos1;
                phantom.transform.localScale = owner.transform.localScale;
                var pos2 = Shared.Tool.Util.ReadShortVector2( parameter.reader );
                // The owner turns toward the direction from the phantom to the destination.
                owner.behaviour.Targeting( pos2 - pos1 );
                _mover.StartFixedTimeMovement( pos2, timeLength, this );
            }
            if( shadowPhase == Phase.Shadow2 )
            {
                // The old position is saved first because the owner moves before the phantom takes
                // its place.
                var pos1 = owner.position;
                owner.DrivePosition( phantom.position );
                phantom.position = pos1;
            }
        }
        protected override void OnCasting( float time )
        {
            if( shadowPhase == Phase.Shadow1 )
            {
                // Advances, each tick, the timed movement started in OnStartCast.
                _mover.DriverTimeMoving( this );
            }
        }
        protected override void OnStartCasting()
        {
            if( shadowPhase == Phase.Shadow2 )
            {
                cooldown.Reset();
                usable = false;
            }
        }
    }
}
