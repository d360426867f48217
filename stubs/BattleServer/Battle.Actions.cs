// Stand-in for the battle server's game, continued: the players' actions. An input's attack bit plays the role's
// attack (Player RPC 1) and hits the first hostile player in range along the aim (AttackBehaviour RPC HitAt, hit points
// through Damage); a skill bit casts the role's skill (Player RPC 3 with the skill's args, its cooldown in the skill's
// private vars) and hits as the skill does (SkillBehaviour RPC 9). Attacks and skills cost stamina, which comes back
// at the role's stamina speed. The item bits go to UseItem.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Stubs.Battle
{
    public sealed partial class Battle
    {
        /// <summary>How a skill's component reads its cast and its hits (prefab data: the component that plays each
        /// SkillConfig row, as the player program's prefab table puts it on the character).</summary>
        enum SkillKind { None, Storm, Shield, Shooter, Wave }

        static readonly Dictionary<int, SkillKind> skillKinds = new Dictionary<int, SkillKind>
        {
            [1] = SkillKind.Storm,   // SkillBladeStorm: no args; hits round the caster
            [2] = SkillKind.Shield,  // SkillBlastShield: f32 face
            [3] = SkillKind.Shooter, // SkillShooter: v2 pos, v2 dir, u8 localId; hit: + u8 localId
            [4] = SkillKind.Wave,    // SkillSonicWave: v2 pos, v2 dir
        };

        /// <summary>Half the width of a player's body: how far off the aimed line an attack or a bullet still hits.</summary>
        const float BodyRadius = 0.5f;

        // SkillBehaviour's private var bits (the shared SyncBits, and SkillBehaviour.UsableBit).
        const int CdLengthBit = SyncBits.SkillCdLength, CostBit = SyncBits.SkillCost, UsableBit = 4;

        /// <summary>What the actions keep of a player: stamina coming back, when it may attack next, its skills' cooldowns.</summary>
        sealed class Actions
        {
            public float regain;
            /// <summary>The stamina the clients were last told (-1: not yet).</summary>
            public int sentStamina = -1;
            public float nextAttack;
            public byte nextBulletId;
            public readonly SkillState[] skills = new SkillState[2];
        }

        sealed class SkillState
        {
            public SkillConfig config;
            public byte componentId;
            public float readyAt;
            public bool usable;
        }

        readonly Dictionary<int, Actions> _actions = new Dictionary<int, Actions>();

        /// <summary>The player's action state; new, it tells the owner its skills' cost and usable (their cooldowns
        /// start ready, and go out as each is cast).</summary>
        Actions ActionsOf(BattlePlayer p)
        {
            if (_actions.TryGetValue(p.netId, out var a))
                return a;
            a = _actions[p.netId] = new Actions();
            int[] ids = { p.role.skill1Id, p.role.skill2Id };
            byte[] components = { PrefabTable.Skill1, PrefabTable.Skill2 };
            for (int i = 0; i < 2; i++)
            {
                var config = ConfigObject<SkillConfig>.Find(ids[i]);
                if (config == null)
                    continue;
                var skill = a.skills[i] = new SkillState { config = config, componentId = components[i], usable = true };
                p.conn.Send(SkillVars(p, skill, (1 << UsableBit) | (1 << CostBit), 0));
            }
            return a;
        }

        /// <summary>PriVars of a skill component: [b4] bool usable, [b1] f32 cooldown length, f32 percent, [b3] pu cost.</summary>
        static byte[] SkillVars(BattlePlayer p, SkillState skill, int mask, float percent)
        {
            var entry = Wire.Entry(skill.componentId, w =>
            {
                w.WritePackedUInt32((uint)mask);
                if ((mask & (1 << UsableBit)) != 0) w.Write(skill.usable);
                if ((mask & (1 << CdLengthBit)) != 0)
                {
                    w.Write(skill.config.cooldown);
                    w.Write(percent);
                }
                if ((mask & (1 << CostBit)) != 0) w.WritePackedUInt32((uint)skill.config.cost);
            });
            return Wire.Vars(Krowten.Core.Msg.PriVar, p.netId, Wire.Payloads(new[] { entry }));
        }

        partial void OnOperations(BattlePlayer p, PlayerInput input)
        {
            if (state != GameState.Battle && state != GameState.Prepare)
                return;
            var a = ActionsOf(p);
            var aim = input.HasInput2() ? input.Vector2() : p.facing;
            if (aim == Vector2.zero)
                aim = Vector2.right;
            aim = aim.normalized;
            if (input.IsAttack())
                Attack(p, a, aim);
            if (input.IsSkill1())
                Cast(p, a, 0, aim);
            if (input.IsSkill2())
                Cast(p, a, 1, aim);
            if (input.IsItem1())
                UseItem(p, 0, input);
            if (input.IsItem2())
                UseItem(p, 1, input);
        }

        partial void TickActions()
        {
            foreach (var p in _players.Values)
            {
                var a = ActionsOf(p);
                a.regain = p.stamina < p.maxStamina ? a.regain + p.staminaSpeed / BattleServer.TickRate : 0;
                for (; a.regain >= 1 && p.stamina < p.maxStamina; a.regain--)
                    p.stamina++;
                // The stamina spent and regained goes out as SyncStamina's value ([b1] pu value), which the clients
                // take over their own guess (a client stops its regain while fighting).
                if (p.stamina != a.sentStamina)
                {
                    a.sentStamina = p.stamina;
                    var entry = Wire.Entry(PrefabTable.Stamina, w => { w.WritePackedUInt32(1u << 1); w.WritePackedUInt32((uint)p.stamina); });
                    var vars = Wire.Vars(PrefabTable.StaminaPublic ? Krowten.Core.Msg.PubVar : Krowten.Core.Msg.PriVar, p.netId, Wire.Payloads(new[] { entry }));
                    if (PrefabTable.StaminaPublic) Broadcast(vars); else p.conn.Send(vars);
                }
                foreach (var skill in a.skills)
                {
                    bool usable = skill != null && p.stamina >= skill.config.cost;
                    if (skill == null || usable == skill.usable)
                        continue;
                    skill.usable = usable;
                    p.conn.Send(SkillVars(p, skill, 1 << UsableBit, 0));
                }
            }
            foreach (var gone in _actions.Keys.Where(id => !_players.ContainsKey(id)).ToList())
                _actions.Remove(gone);
        }

        /// <summary>
        /// Player RPC 1 Attack to every client: sv2 pos, sb2 dir, then the attack's args (a shooter's u8 bullet id);
        /// the first hostile player along the aim within the attack's range takes the role's damage, and its point goes
        /// out as the attack's HitAt.
        /// </summary>
        void Attack(BattlePlayer p, Actions a, Vector2 aim)
        {
            if (_now < a.nextAttack || p.stamina < p.role.attackStaminaCost)
                return;
            a.nextAttack = _now + p.attackInterval;
            p.stamina -= p.role.attackStaminaCost;
            bool shoots = Shoots(p);
            byte bulletId = a.nextBulletId++;
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Player, RpcCode.Attack, w =>
            {
                w.WriteShortVector2(p.position);
                w.Write(aim.x.ToSbyte());
                w.Write(aim.y.ToSbyte());
                if (shoots) w.Write(bulletId);
            }));
            var target = AlongAim(p, aim, p.attackRange).FirstOrDefault();
            _log($"attack netId={p.netId} aim ({aim.x:0.##}, {aim.y:0.##}) hits {target.player?.netId.ToString() ?? "nobody"}");
            if (target.player == null)
                return;
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Attack, RpcCode.AttackHitAt, w =>
            {
                w.WriteShortVector2(target.point);
                if (shoots) w.Write(bulletId);
            }));
            Damage(target.player, p.role.damage, p);
        }

        /// <summary>The attack on the role's prefab: hand to hand up to a range of 2, else a shooter (as the player
        /// program's prefab table gives it).</summary>
        static bool Shoots(BattlePlayer p) => p.role.attackRange > 2;

        /// <summary>
        /// Player RPC 3 Skill to every client: u8 the skill's component id, then its args; the owner gets the cooldown
        /// started in the skill's private vars. The skill's targets take its damage, each hit a SkillBehaviour RPC 9.
        /// </summary>
        void Cast(BattlePlayer p, Actions a, int index, Vector2 aim)
        {
            var skill = a.skills[index];
            if (skill == null || _now < skill.readyAt || p.stamina < skill.config.cost)
                return;
            skill.readyAt = _now + skill.config.cooldown;
            p.stamina -= skill.config.cost;
            skillKinds.TryGetValue(skill.config.configId, out var kind);
            byte bulletId = a.nextBulletId++;
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Player, RpcCode.Skill, w =>
            {
                w.Write(skill.componentId);
                switch (kind)
                {
                    case SkillKind.Shield:
                        w.Write(aim.x);
                        break;
                    case SkillKind.Shooter:
                    case SkillKind.Wave:
                        w.Write(p.position);
                        w.Write(aim);
                        if (kind == SkillKind.Shooter) w.Write(bulletId);
                        break;
                }
            }));
            p.conn.Send(SkillVars(p, skill, 1 << CdLengthBit, 0));

            IEnumerable<(BattlePlayer player, Vector2 point)> hits;
            switch (kind)
            {
                case SkillKind.Storm:
                    hits = Foes(p).Where(o => (o.position - p.position).magnitude <= skill.config.skillRadius + BodyRadius)
                        .Select(o => (o, o.position));
                    break;
                case SkillKind.Shooter:
                    hits = AlongAim(p, aim, skill.config.launchRadius).Take(1);
                    break;
                case SkillKind.Wave:
                    hits = AlongAim(p, aim, skill.config.launchRadius);
                    break;
                default:
                    hits = Enumerable.Empty<(BattlePlayer, Vector2)>();
                    break;
            }
            var hit = hits.ToList();
            _log($"skill {skill.config.configId} ({kind}) netId={p.netId} aim ({aim.x:0.##}, {aim.y:0.##}) hits {(hit.Count > 0 ? string.Join(", ", hit.Select(h => h.player.netId)) : "nobody")}");
            foreach (var (target, point) in hit)
            {
                Broadcast(Wire.Rpc(p.netId, skill.componentId, RpcCode.SkillHitAt, w =>
                {
                    w.WriteShortVector2(point);
                    if (kind == SkillKind.Shooter) w.Write(bulletId);
                }));
                Damage(target, skill.config.damage, p);
            }
        }

        /// <summary>The players p's hits may reach: the other live players hostile to it (TeamConfig.IsHostile: its
        /// allies are passed through).</summary>
        IEnumerable<BattlePlayer> Foes(BattlePlayer p)
            => _players.Values.Where(o => o != p && o.state == BattlePlayer.Alive && TeamConfig.IsHostile(p.teamId, o.teamId));

        /// <summary>p's foes within range along the aim from p (off the line by a body's width at most), nearest first,
        /// each with the point on the aimed line where it is hit.</summary>
        IEnumerable<(BattlePlayer player, Vector2 point)> AlongAim(BattlePlayer p, Vector2 aim, float range)
        {
            return Foes(p)
                .Select(o =>
                {
                    var to = o.position - p.position;
                    float along = Vector2.Dot(to, aim);
                    float across = Math.Abs(to.x * aim.y - to.y * aim.x);
                    return (o, along, across);
                })
                .Where(t => t.along > 0 && t.along <= range + BodyRadius && t.across <= BodyRadius * 2)
                .OrderBy(t => t.along)
                .Select(t => (t.o, p.position + aim * t.along))
                .ToList();
        }
    }
}
