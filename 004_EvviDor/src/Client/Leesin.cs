/*
 * Drives a two-stage skill kit on the client. Slot 0 swaps between a wave and a dash, and slot 1
 * swaps between a first and a second shadow skill. Each second stage lasts until an Interval sized
 * from that skill's configured cooldown converts to true. A server RPC arms the dash. Casting the
 * first shadow shows a phantom, which copies the player's attacks and wave and dash casts until
 * the shadow window ends or the player dies. The phantom is detached from the player in Start and
 * destroyed along with this component.
 */
namespace EvviDor.Client
{
    using System;
    using UnityEngine;
    using Krowten;
    using Krowten.Core;
    using UnityEngine.Networking;
    using EvviDor.Shared.Component;
    using EvviDor.Shared.Interface;

    public class Leesin : NetBehaviour
    {
        [SerializeField]
        private SkillSonicWave _wave;
        [SerializeField]
        private SkillSonicDash _dash;

        [SerializeField]
        private SkillLivingShadow _shadow1;
        [SerializeField]
        private SkillLivingShadow _shadow2;

        private Player _player;

        private PlayerBehaviour _behaviour;

        [SerializeField]
        private CharacterBehaviour _phantom;

        [SerializeField]
        private SkillSonicWave _phantomWave;
        [SerializeField]
        private SkillSonicDash _phantomDash;

        /// <summary>
        /// These constants are state values, and Dash also serves as the RPC id of RpcSkillDash.
        /// </summary>
        private const int Wave = 1;
        private const int Dash = 2;
        private const int Shadow1 = 3;
        private const int Shadow2 = 4;
        
        private int _sonicState = Wave;
        private int _shadowState = Shadow1;

        private EvviDor.Shared.Type.Interval _dashWaits;
        private EvviDor.Shared.Type.Interval _shadowWaits;
        
        private void Awake()
        {
            // Start rebuilds both intervals from the configured cooldowns, so these lengths apply
            // only before Start runs.
            _dashWaits = new EvviDor.Shared.Type.Interval(3);
            _shadowWaits = new EvviDor.Shared.Type.Interval(5);
            
            _player = GetComponent<Player>();
            _behaviour = GetComponent<PlayerBehaviour>();
            
            _dash.onPhase += OnDashingPhase;

            _shadow1.phantom = _phantom.transform;
            _shadow2.phantom = _phantom.transform;
            
            _behaviour.onStartSkill += OnDashSkill;
            _behaviour.onStartSkill += OnShadowPhasing;
            _behaviour.onAttack += OnShadowAttack;
        }

        private void Start()
        {
            // The phantom is active while its bones are tinted half transparent and its skills are
            // linked to the player's joysticks. It is then detached to world space and hidden
            // until the first shadow is cast.
            _phantom.gameObject.SetActive(true);
            _dashWaits = new EvviDor.Shared.Type.Interval(_dash.config.cooldown);
            _shadowWaits = new EvviDor.Shared.Type.Interval(_shadow2.config.cooldown);
            
            _phantom.SetBonesColor(new Color(1, 1, 1, 0.5F));
            
            _phantom.transform.SetParent(null);
            _phantom.gameObject.SetActive(false);

            _phantom.FindSkillOfIndex(0)
                    .EmployIndicator(_behaviour.FindSkillJoyOfIndex(0));
            _phantom.FindSkillOfIndex(1)
                    .EmployIndicator(_behaviour.FindSkillJoyOfIndex(1));
        }

        private void OnShadowAttack(AttackParameter ap)
        {
            // Attacks are copied to the phantom only during the second shadow stage.
            if (_shadowState != Shadow2) return;
            
            _phantom.Attack(ap, true);
        }

        private void OnDashSkill(SkillBehaviour skill)
        {
        }

        private void OnShadowPhasing(SkillBehaviour skill)
        {
            // Stage one: casting the first shadow starts the window, puts the second shadow in
            // slot 1, shows the phantom, and starts the joystick's next-phase display for the
            // window length.
            if (_shadowState == Shadow1)
            {
                if (skill.skillId == _shadow1.skillId)
                {
                    _shadowWaits.Start();
                    _behaviour.ChangeSkill(1, _shadow2);
                    _shadow2.usable = true;
                    _shadowState = Shadow2;
                    _phantom.gameObject.SetActive(true);
                    _behaviour.FindSkillJoyOfIndex(1).StartNextPhase(_shadowWaits.length);
                }
            }
            else if(_shadowState == Shadow2)
            {
                // Stage two: a cast whose id equals the phantom wave's or phantom dash's id is
                // replayed by the phantom with the same parameter. Casting the second shadow only
                // stops the joystick display; the stage itself ends in ShadowUpdate.
                SkillBehaviour phantomSkill = null;
                
                if (skill.skillId == _phantomWave.skillId)
                {
                    phantomSkill = _phantomWave;
                }
                
                if (skill.skillId == _phantomDash.skillId)
                {
                    phantomSkill = _phantomDash;
                }

                if (skill.skillId == _shadow2.skillId)
                {
                    _behaviour.FindSkillJoyOfIndex(1).StopNextPhase();
                }
                
                if(phantomSkill)
                {
                    phantomSkill.parameter = skill.parameter;
                    
                    _phantom.PlayAnimation(phantomSkill);
                    _phantom.FireSkillActor(phantomSkill);
                }
            }
        }

        private void OnDashingPhase(SkillBehaviour skill)
        {
            // Reaching the dash's Start phase returns slot 0 to the wave at once, without waiting
            // for the dash window to end.
            if (skill.phase == EvviDor.Shared.Type.SkillPhase.Start)
            {
                SonicWaving();
            }
        }
        
        [Rpc(Dash)]
        private void RpcSkillDash(NetworkMessage netMsg)
        {
            // The target is optional: without one the dash is still armed, but neither dash is
            // given a mark.
            var target = netMsg.reader.ReadObject<Unit>();

            if (target)
            {
                _dash.OnYourMark(target);
                _phantomDash.OnYourMark(target);
            }

            _dashWaits.Start();
            _behaviour.ChangeSkill(0, _dash);
            _dash.usable = true;
            _sonicState = Dash;
            _behaviour.FindSkillJoyOfIndex(0).StartNextPhase(_dashWaits.length);
        }

        private void OnDestroy()
        {
            if (_phantom)
            {
                Destroy(_phantom.gameObject);
            }
        }

        private void Update()
        {
            SonicUpdate();

            ShadowUpdate();
        }

        private void SonicUpdate()
        {
            if (_sonicState != Dash) return;
            // The window's Interval converting to true reverts slot 0, even when the dash was
            // never used.
            if (_dashWaits)
            {
                SonicWaving();
            }
        }

        private void ShadowUpdate()
        {
            if(_shadowState != Shadow2) return;
            // Death also ends the shadow stage, so a dead player's phantom is hidden and its
            // skills are shut down.
            if (_shadowWaits || _player.dead)
            {
                LivingShadow1();
            }
        }

        private void SonicWaving()
        {
            _behaviour.ChangeSkill(0, _wave);
            _wave.cooldown.Start();
            _dash.usable = false;
            _sonicState = Wave;
            _behaviour.FindSkillJoyOfIndex(0).StopNextPhase();
        }

        
        private void LivingShadow1()
        {
            _shadow1.usable = true;
            _behaviour.ChangeSkill(1, _shadow1);
            _shadow1.cooldown.Start();
            _shadow2.usable = false;
            _shadowState = Shadow1;
            
            _phantom.ShutdownSkills();
            _phantom.gameObject.SetActive(false);
        }
    }
}
