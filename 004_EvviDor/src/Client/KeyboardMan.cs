/*
 * Switches a player between two forms. OnPhaseChange swaps which form object is active, the
 * armature passed to ChangeBones and the skill in slot 0, returns the behaviour to idle, then
 * raises onPhase. Phase values other than 1 and 2 are stored and reported without changing the
 * form. _behaviour is cached in Awake from the Player, so later phase changes act on that same
 * behaviour.
 */
using UnityEngine;
using System;

using DragonBones;

using Krowten;

namespace EvviDor.Client{
    public class KeyboardMan : NetBehaviour, IPhaseMan {
        const int PhaseBits = 1;
        const int PhaseNormal = 1;
        const int PhaseGiant = 2;

        public GameObject phase1form;
        public GameObject phase2form;
        public UnityArmatureComponent body1;
        public UnityArmatureComponent body2;
        public SkillBehaviour phase1skill;
        public SkillBehaviour phase2skill;

        Player _player;
        PlayerBehaviour _behaviour;

        public event Action<IPhaseMan> onPhase;

        public int phase { get; set; }

        void Awake() {
            _player = GetComponent<Player>();
            _behaviour = _player.behaviour;
        }

        private void OnPhaseChange(byte value) {
            // Repeated values return early, so onPhase fires only when the phase actually changes.
            if (phase == value) {
                return;
            }

            phase = value;

            switch (phase) {
                case PhaseNormal:
                    phase1form.SetActive(true);
                    phase2form.SetActive(false);
                    _behaviour.ChangeBones(body1);
                    // Slot 0 holds the form-specific skill, replaced on every phase switch.
                    _behaviour.ChangeSkill(0, phase1skill);
                    _behaviour.IdleState();
                    Debug.Log("[keyboard]nomal phase");
                    break;
                case PhaseGiant:
                    phase2form.SetActive(true);
                    phase1form.SetActive(false);
                    _behaviour.ChangeBones(body2);
                    _behaviour.ChangeSkill(0, phase2skill);
                    _behaviour.IdleState();
                    Debug.Log("[keyboard]giant phase");
                    break;
            }

            if (onPhase != null) {
                onPhase(this);
            }
        }
    }
}
