/*
 * A charge skill that is always castable and starts its cooldown when it ends. OnEnter runs the
 * start hook, then sets the phase to Start, PreCast or Casting depending on which parts the skill
 * has. It calls OnStartCasting only when it goes straight to Casting. OnShutdown reuses
 * OnCastComplete to start the cooldown. A break, and an actor that is a SkillVaultBreaker, both
 * request Shutdown.
 */
using UnityEngine;

namespace EvviDor.Client
{
    public class SkillVaultCharger : SkillPositive
    {
        #region IPlaying
        public int driveLevel { get { return 2; } }
        #endregion

        public override bool preplay { get { return false; } }
        public override float muteTime { get { return 0; } }

        /// <summary>
        /// Both input flags are combined, so this skill reacts to press down as well as press up.
        /// </summary>
        public override EvviDor.UI.InputType inputType { get { return EvviDor.UI.InputType.PressDown| EvviDor.UI.InputType.PressUp; } }
        public override int state { get { return 0; } }

        public override bool CanCast()
        {
            return true;
        }

        public override void OnEnter()
        {
            OnStartCast();
            phase = EvviDor.Shared.Type.SkillPhase.Start;

            if (HasPrecast())
            {
                phase = EvviDor.Shared.Type.SkillPhase.PreCast;
            }
            else if (HasCasting())
            {
                OnStartCasting();
                phase = EvviDor.Shared.Type.SkillPhase.Casting;
            }
        }

        protected override void OnCastComplete()
        {
            cooldown.Start();
        }

        protected override void OnShutdown()
        {
            OnCastComplete();
        }

        public override void OnBreak()
        {
            Shutdown();
        }

        public override void OnActor(EvviDor.Shared.Interface.IStateActor actor)
        {
            if (actor is SkillVaultBreaker)
            {
                Shutdown();
            }
        }
    }
}
