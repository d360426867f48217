// Stand-in for the battle server's game, continued: hit points of the players' characters. Deaths, kills, rebirths
// and the end of the battle follow the hit points here.
using System;
using System.Collections.Generic;
using System.Linq;
using Krowten.Core;
using UnityEngine.Networking;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using GameMsg = EvviDor.Shared.Type.Msg;

namespace EvviDor.Stubs.Battle
{
    public sealed partial class Battle
    {
        /// <summary>A player's record in this battle, by uid (it outlives a role change's new character).</summary>
        public sealed class Record
        {
            public int kills, deaths;
            /// <summary>Server time of the last death.</summary>
            public float diedAt;
            /// <summary>The role asked for with ChangePlayer, taken at the next rebirth; null for none.</summary>
            public PlayerConfig nextRole;
        }

        readonly Dictionary<int, Record> _records = new Dictionary<int, Record>();
        int _rebirths;

        public Record RecordOf(BattlePlayer p)
        {
            if (!_records.TryGetValue(p.uid, out var r))
                _records[p.uid] = r = new Record();
            return r;
        }

        /// <summary>
        /// target loses amount hit points (from: the hitting player, null for none): its HP var to every client and
        /// Player RPC 4 TakeDamage (i16) for the damage number. At 0 it dies.
        /// </summary>
        public void Damage(BattlePlayer target, int amount, BattlePlayer from)
        {
            if (target.state != BattlePlayer.Alive || amount <= 0 || state >= GameState.End)
                return;
            target.hitpoint = Math.Max(0, target.hitpoint - amount);
            Broadcast(HitpointVars(target));
            Broadcast(Wire.Rpc(target.netId, PrefabTable.Player, 4, w => w.Write((short)amount)));
            if (target.hitpoint == 0)
                Die(target, from);
        }

        /// <summary>
        /// The dead state var and Player RPC 19 Death to every client, the kill and death counts (RPC 20 Kill to the
        /// killer), KillData (1023), the ranking (1013), and the end when the killer reaches the kill target.
        /// </summary>
        void Die(BattlePlayer target, BattlePlayer from)
        {
            var dead = RecordOf(target);
            target.state = BattlePlayer.Dead;
            dead.deaths++;
            dead.diedAt = _now;
            Broadcast(Wire.Vars(Krowten.Core.Msg.PubVar, target.netId, Wire.Payloads(new[] { StateAndRecord(target) })));
            Broadcast(Wire.Rpc(target.netId, PrefabTable.Player, 19, null));
            _log($"death uid={target.uid} netId={target.netId}" + (from != null ? $" by uid={from.uid}" : ""));
            if (from == null || from == target)
            {
                Broadcast(Statistic());
                return;
            }
            var killer = RecordOf(from);
            killer.kills++;
            Broadcast(Wire.Vars(Krowten.Core.Msg.PubVar, from.netId, Wire.Payloads(new[] { StateAndRecord(from) })));
            Broadcast(Wire.Rpc(from.netId, PrefabTable.Player, 20, null));
            // 1023: pu killerNetId, pu killedNetId (DeathMatchController.OnKillData).
            Broadcast(Message(GameMsg.KillInfo, w => { w.WritePackedUInt32((uint)from.netId); w.WritePackedUInt32((uint)target.netId); }));
            Broadcast(Statistic());
            if (config != null && config.killTarget > 0 && killer.kills >= config.killTarget)
                End();
        }

        /// <summary>Player pub vars update: [b3] u8 state, [b9] u8 kill, u8 death, u8 support.</summary>
        Payload StateAndRecord(BattlePlayer p) => Wire.Entry(PrefabTable.Player, w =>
        {
            var r = RecordOf(p);
            w.WritePackedUInt32((1u << 3) | (1u << 9));
            w.Write(p.state);
            w.Write((byte)r.kills);
            w.Write((byte)r.deaths);
            w.Write((byte)0);
        });

        /// <summary>The players, best first: most kills, then fewest deaths.</summary>
        public List<BattlePlayer> Standing()
            => _players.Values.OrderByDescending(p => RecordOf(p).kills).ThenBy(p => RecordOf(p).deaths).ThenBy(p => p.uid).ToList();

        /// <summary>1013: pu n × {pu uid, u8 rank (from 0), u16 score (kills)} (DeathMatchController.OnStatisticData).</summary>
        byte[] Statistic()
        {
            var standing = Standing();
            return Message(GameMsg.Statistic, w =>
            {
                w.WritePackedUInt32((uint)standing.Count);
                for (int i = 0; i < standing.Count; i++)
                {
                    w.WritePackedUInt32((uint)standing[i].uid);
                    w.Write((byte)i);
                    w.Write((ushort)RecordOf(standing[i]).kills);
                }
            });
        }

        static byte[] Message(short type, Action<NetworkWriter> body)
        {
            var w = new NetworkWriter();
            w.StartMessage(type);
            body(w);
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>
        /// 1018 ChangePlayer: bytes{ i32 uid, pu roleId } (BattleClient.ChangePlayer). The role is taken at the
        /// player's next rebirth; the reply's error is 0 when the role is one to play.
        /// </summary>
        partial void OnOtherRequest(Connection conn, ushort requestId, short type, NetworkReader reader, ref bool handled)
        {
            if (type != GameMsg.ChangePlayer)
                return;
            handled = true;
            var body = new NetworkReader(reader.ReadBytesAndSize());
            int uid = body.ReadInt32();
            int roleId = body.ReadPackedInt32();
            var p = Find(conn);
            var role = ConfigObject<PlayerConfig>.Find(roleId);
            if (p == null || p.uid != uid || role == null || !role.enabled)
            {
                conn.Send(Wire.Response(requestId, 1, "no role " + roleId + " for uid " + uid, null));
                return;
            }
            RecordOf(p).nextRole = role;
            conn.Send(Wire.Response(requestId, 0, "role " + roleId + " at rebirth", null));
            _log($"change uid={uid} to role={roleId}");
        }

        /// <summary>Rebirths after the game config's reborn time; the end at the battle's time.</summary>
        partial void TickLife()
        {
            if (state == GameState.Battle && timeLeft <= 0)
            {
                End();
                return;
            }
            if (state >= GameState.End)
                return;
            float rebornTime = config != null ? config.rebornTime : 3;
            foreach (var p in _players.Values.ToList())
                if (p.state == BattlePlayer.Dead && _now - RecordOf(p).diedAt >= rebornTime)
                    Rebirth(p);
        }

        /// <summary>
        /// Full hit points at a spawn point, the live state var and Player RPC 18 Rebirth (sv2 pos). A role asked for
        /// comes as a new character of that role's prefab (the old one destroyed), with authority for its owner.
        /// </summary>
        void Rebirth(BattlePlayer p)
        {
            var record = RecordOf(p);
            p.state = BattlePlayer.Alive;
            p.position = SpawnPoint(_rebirths++);
            if (record.nextRole != null && record.nextRole != p.role)
            {
                Broadcast(Wire.ObjectOnly(Krowten.Core.Msg.Destroy, p.netId));
                _players.Remove(p.netId);
                var role = record.nextRole;
                p.netId = _nextNetId++;
                p.role = role;
                p.skinId = DefaultSkin(role.configId);
                p.moveSpeed = role.moveSpeed;
                p.maxHitpoint = role.hitpoint;
                p.stamina = p.maxStamina = role.maxStamina;
                p.staminaSpeed = role.staminaSpeed;
                p.attackRange = role.attackRange;
                p.attackInterval = role.attackInterval;
                _players[p.netId] = p;
                foreach (var to in _players.Values)
                    to.conn.Send(SpawnOf(p, to == p));
                p.conn.Send(Wire.ObjectOnly(Krowten.Core.Msg.Authority, p.netId));
            }
            record.nextRole = null;
            p.hitpoint = p.maxHitpoint;
            Broadcast(HitpointVars(p));
            Broadcast(Wire.Vars(Krowten.Core.Msg.PubVar, p.netId, Wire.Payloads(new[] { StateAndRecord(p) })));
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Player, 18, w => w.WriteShortVector2(p.position)));
            _log($"rebirth uid={p.uid} netId={p.netId} role={p.roleId}");
        }

        /// <summary>
        /// The end: GameState End to every client, then each player's result (1017 BattleResult: pu rank from 1,
        /// u16 n × pu member netIds, the player alone in a death match), and the standing to each room's master link.
        /// </summary>
        void End()
        {
            SetState(GameState.End);
            var standing = Standing();
            for (int i = 0; i < standing.Count; i++)
            {
                var p = standing[i];
                p.conn.Send(Message(GameMsg.BattleResult, w =>
                {
                    w.WritePackedUInt32((uint)(i + 1));
                    w.Write((ushort)1);
                    w.WritePackedUInt32((uint)p.netId);
                }));
            }
            // The standing on each master server link that handed a room's seats: pu n × {i32 uid, str name, i32 kills}.
            var frame = Message(BattleServer.StandingMsgType, w =>
            {
                w.WritePackedUInt32((uint)standing.Count);
                foreach (var p in standing)
                {
                    w.Write(p.uid);
                    w.Write(p.name);
                    w.Write(RecordOf(p).kills);
                }
            });
            foreach (var master in masters)
                master.Send(frame);
            masters.Clear();
        }

        /// <summary>The master server's links that handed seats (BattleServer.ReadSeats), one per room of this battle.</summary>
        public readonly List<Connection> masters = new List<Connection>();
    }
}
