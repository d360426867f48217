/*
 * Phase logic for actively cast skills. OnEnter starts the cooldown and moves to PreCast, or
 * straight to Casting when there is no precast. OnExecute runs the precast hooks until the time it
 * is given reaches precastTime, then switches to casting. Enable and Disable reset the cooldown or
 * abort the cast, and synced vars also carry the cost.
 */
using UnityEngine.Networking;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public abstract class SkillPositive : SkillBehaviour, IJoystickOption
    {
        public const byte Cost = SyncBits.SkillCost;
        public override UseType useType { get { return UseType.Positive; } }
        public virtual bool autoAimAffectByMove { get { return false; } }
        public override bool CanCast()
        {
            // A skill can be cast only after its cooldown has run out and while no cast is in
            // progress.
            return cooldown.outside && !activated;
        }
        public override void OnEnter()
        {
            base.OnEnter();
            cooldown.Start();
            // Skills with neither a precast time nor a cast time stay in Start.
            if( HasPrecast() ) { phase = SkillPhase.PreCast; return; }
            if( HasCasting() ) { OnStartCasting(); phase = SkillPhase.Casting; }
        }
        public override void OnExecute( float time )
        {
            if( phase == SkillPhase.PreCast )
            {
                OnPreCasting( time );
                // Example: precastTime 0.3 and castTime 0.5. A call with time 0.32 moves to
                // PreCasted and then Casting, and the Casting block below runs OnCasting(0.32) in
                // the same call.
                if( time >= precastTime )
                {
                    OnPreCasted(); phase = SkillPhase.PreCasted;
                    if( HasCasting() ) { OnStartCasting(); phase = SkillPhase.Casting; }
                }
            }
            if( phase == SkillPhase.Casting )
            {
                OnCasting( time );
            }
        }
        protected virtual void OnPreCasted() { }
        protected virtual void OnPreCasting( float time ) { }
        protected virtual void OnCasting( float time ) { }
        protected virtual void OnStartCasting() { }

        #region state
        public override void Enable()
        {
          cooldown.Reset();
        }
        public override void Disable()
        {
            Shutdown();
        }
        #endregion
        
        protected override void OnPriVars( NetworkReader r, bool init )
        {
            // Base fields are read first, and the cost value follows them in the stream.
            base.OnPriVars( r, init );
            if( IsDirty2( Cost ) ) cost = (int)r.ReadPackedUInt32();
        }
    }
}
