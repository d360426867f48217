using System;
using System.Linq;
using EvviDor.Client;
using EvviDor.Shared.Config;
using EvviDor.Shared.Type;
using EvviDor.Stubs.Battle;
using EvviDor.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvviDor.Tests
{
    /// Attacks and skills in battle as a user runs them: the attack and skill sticks dragged on the pad, against the
    /// battle server stand-in, with another player on the wire (OtherClient) to hit and to see the RPCs.
    public class AttackTests : BattleRun
    {
        /// Joins as the given role, then another player (the same role) joins on the wire.
        Player Join(int role)
        {
            Environment.SetEnvironmentVariable("EVVIDOR_BATTLE_ROLE", role.ToString());
            Join();
            return Another();
        }

        /// The other player walks up to this one (within 2); returns the direction from them to it (x100).
        Vector2 Approach(Player them, OtherClient other)
        {
            var aim = ((Vector2)(Player.local.transform.position - them.transform.position)).normalized * 100;
            for (int i = 0; i < 5; i++) other.Move((sbyte)aim.x, (sbyte)aim.y, i * 0.2f);
            run.Until(() => Vector2.Distance(them.transform.position, Player.local.transform.position) < 2, "them to come near", 5);
            return aim;
        }

        int ServerHitpoint(int uid)
        {
            int hp = 0;
            OnLoop(() => hp = battleServer.battle.players.Single(p => p.uid == uid).hitpoint);
            return hp;
        }

        /// Role 1 fights hand to hand (AttackMelee), role 2 shoots (AttackShooter).
        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void DraggingTheAttackStickHitsTheOtherPlayerInRangeAndTheyHitBack(int role)
        {
            var them = Join(role);
            int full = ServerHitpoint(4242);
            var aim = Approach(them, other);
            DragTowards("AttackJoystick", them);
            Assert.True(Player.local.GetComponentInChildren<AttackBehaviour>().indicator.gameObject.activeSelf);
            run.Until(() => ServerHitpoint(4242) < full, "the server's hit points of the other player to drop", 5);
            Typed("drag PadUiew(Clone)/AttackJoystick up");
            // Their HP bar and a damage number show the hit.
            run.Until(() => them.hitpoint == ServerHitpoint(4242), "the client to get the hit points", 5);
            Assert.Equal(them.hitpoint.ToString(), them.hud.hitpointValue.text);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<JumpText>(), t => t.GetComponent<Text>().text == Player.local.playerConfig.damage.ToString());
            // They shoot back: this client plays their attack, and its own hit points drop.
            other.Input(0, 0, (sbyte)aim.x, (sbyte)aim.y, 1 << PlayerInput.Attack, 1);
            run.Until(() => them.behaviour.atkAnimIndex == 1, "their attack to play", 5);
            run.Until(() => Player.local.hud.hitpointValue.text == (Player.local.maxHitpoint - them.playerConfig.damage).ToString(), "the own HP bar", 5);
        }

        [Fact]
        public void ClickingLockAndHoldingTheShotButtonAttacksTheNearestPlayer()
        {
            var them = Join(1);
            int full = ServerHitpoint(4242);
            Approach(them, other);
            Typed("click PadUiew(Clone)/lockAttackButton");
            Assert.False(LoginHarness.Shown("PadUiew(Clone)/AttackJoystick"));
            // The switch stick marks the nearest player, and the held shot button attacks towards them.
            run.Until(() => PadUiew.current.SwitchJoystick.SelectMark.parent == them.canvas.transform, "the lock on them", 5);
            var at = LoginHarness.Find("ShotButton").transform.position;
            Typed($"drag ShotButton {at.x} {at.y}");
            run.Until(() => ServerHitpoint(4242) < full, "the server's hit points of the other player to drop", 5);
            Typed("drag ShotButton up");
        }

        [Fact]
        public void StaminaSpentOnAttacksComesBackAsTheServerRegainsIt()
        {
            var them = Join(1);
            int cost = Player.local.playerConfig.attackStaminaCost;
            DragTowards("AttackJoystick", them);
            run.Until(() => Player.local.stamina < cost, "the stamina spent", 15);
            Typed("drag PadUiew(Clone)/AttackJoystick up");
            run.Until(() => Player.local.stamina >= 2 * cost, "the stamina back", 10);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void DraggingASkillStickCastsTheRolesSkillAndTheOtherPlayerSeesIt(int role)
        {
            var them = Join(role);
            var skill = Player.local.GetComponentsInChildren<SkillBehaviour>().Single(s => s.id == PrefabTable.Skill1);
            Assert.Equal(ConfigObject<PlayerConfig>.Find(role).skill1Id, skill.skillId);
            var aim = Approach(them, other);
            DragTowards("skillJoystick1", them);
            // An aimed skill (role 2's) shows its indicator while the stick is held.
            Assert.Equal(skill.config.targetType != SkillTargetType.None, skill.indicator && skill.indicator.gameObject.activeSelf);
            Typed("drag PadUiew(Clone)/skillJoystick1 up");
            run.Until(() => skill.activated, "the skill to be cast", 5);
            run.Until(() => them.hitpoint == them.maxHitpoint - skill.config.damage, "the skill to hit them", 5);
            // The server's private vars for it: cost and cooldown, which the stick shows; unusable while stamina is short.
            Assert.Equal(skill.config.cost, skill.cost);
            Assert.True(skill.cooldown.inside && skill.cooldown.length == skill.config.cooldown);
            int uid = Player.local.uid;
            battleServer.Post(() => battleServer.battle.players.Single(p => p.uid == uid).stamina = 0);
            run.Until(() => !skill.usable, "the skill to be unusable", 5);
            Assert.Equal(skill.config.cost, skill.cost);
            // The other player casts its second skill at this one; this client plays it on their character.
            var theirs = them.GetComponentsInChildren<SkillBehaviour>().Single(s => s.id == PrefabTable.Skill2);
            other.Input(0, 0, (sbyte)aim.x, (sbyte)aim.y, 1 << PlayerInput.Skill2, 1);
            run.Until(() => theirs.activated, "the other player's skill", 5);
        }
    }
}
