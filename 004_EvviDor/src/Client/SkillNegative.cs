/*
 * Passive skill with no per-tick work. When timeLast is positive, it calls OnSkillTimeout once,
 * timeLast seconds after Start.
 */
using System.Collections;
using UnityEngine;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class SkillNegative : SkillBehaviour
    {
        public float timeLast;
        public override UseType useType { get { return UseType.Negative; } }
        void Start()
        {
            // A zero or negative timeLast means no timeout is scheduled.
            if( timeLast > 0 ) StartCoroutine( Countdown() );
        }
        IEnumerator Countdown()
        {
            yield return new WaitForSeconds( timeLast );
            OnSkillTimeout();
        }
        protected virtual void OnSkillTimeout() { }
        public override void OnExecute( float time ) { }
    }
}
