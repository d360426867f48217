// Stand-in for the battle server's game: one battle (a DeathMatch room) with its players, their characters'
// positions and the battle clock. Plain: it moves characters by their input at their role's speed and tells every
// client where they are. Battle.Actions.cs answers the players' actions (attacks, skills, items, beans, ...);
// Battle.Life.cs keeps hit points, deaths, kills and the end of the battle.
using System;
using System.Collections.Generic;
using System.Linq;
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using GameMsg = EvviDor.Shared.Type.Msg;

namespace EvviDor.Stubs.Battle
{
    /// <summary>What the room says about a player before it joins (role, skin, team, name); see Battle.Seat.</summary>
    public sealed class Seat
    {
        public int roleId;
        public int skinId;
        public sbyte teamId;
        public string name;
    }

    /// <summary>One joined player and its character object.</summary>
    public sealed class BattlePlayer
    {
        public Connection conn;
        public int uid;
        public string name;
        public int netId;
        public PlayerConfig role;
        public int skinId;
        public sbyte teamId;

        public const byte Alive = 1;
        public const byte Dead = 250;
        public byte state = Alive;

        public Vector2 position;
        /// <summary>The facing sent with positions: the last aim, else the last move direction.</summary>
        public Vector2 facing;
        /// <summary>Client time of the last input applied (echoed to its owner with positions).</summary>
        public float inputTime;
        /// <summary>Distance of one input step at full stick (the client's PredictMovement: pos += speed × dir).</summary>
        public float moveSpeed;
        public int hitpoint, maxHitpoint;
        public int stamina, maxStamina;
        public float staminaSpeed;
        public float attackRange, attackInterval;
        public int emojiPaintTimes = 10;
        public uint bullshitCount = 10;

        public int roleId => role.configId;
        public int prefabId => PrefabTable.PlayerPrefabId(roleId);
    }

    public sealed partial class Battle
    {
        public GameMode mode = GameMode.DeathMatch;
        public GameConfig config;
        public GameState state = GameState.None;
        /// <summary>Server time (s) at which the current state began.</summary>
        float _stateSince;
        readonly Func<float> _clock;
        float _now => _clock();
        int _nextNetId = 1;
        int _joinCount;
        readonly Dictionary<int, BattlePlayer> _players = new Dictionary<int, BattlePlayer>();
        readonly Dictionary<int, Seat> _seats = new Dictionary<int, Seat>();
        readonly Action<string> _log;

        /// <param name="clock">Server time in seconds.</param>
        public Battle(Func<float> clock, Action<string> log)
        {
            _clock = clock;
            _log = log ?? (s => { });
            config = ConfigObject<GameConfig>.Find(1) ?? ConfigObject<GameConfig>.head;
        }

        public IEnumerable<BattlePlayer> players => _players.Values;
        public int playerCount => _players.Count;

        /// <summary>Gives a uid its role, skin, team and name for when it joins (the room's data).</summary>
        public void SetSeat(int uid, Seat seat) { _seats[uid] = seat; }

        public BattlePlayer Find(Connection conn) => _players.Values.FirstOrDefault(p => p.conn == conn);
        public BattlePlayer FindNet(int netId) { _players.TryGetValue(netId, out var p); return p; }

        /// <summary>Seconds left in the battle: the whole length while preparing, then counting down to 0.</summary>
        public float timeLeft
        {
            get
            {
                float length = config != null ? config.timeLength : 300;
                if (state == GameState.Battle) return Math.Max(0f, length - (_now - _stateSince));
                if (state >= GameState.End) return 0f;
                return length;
            }
        }

        // ---------------------------------------------------------------- connection events

        public void OnConnect(Connection conn)
        {
            conn.Send(Wire.BattleInfo(mode, _players.Count));
        }

        public void OnDisconnect(Connection conn)
        {
            var p = Find(conn);
            if (p == null)
                return;
            _players.Remove(p.netId);
            Broadcast(Wire.ObjectOnly(Krowten.Core.Msg.Destroy, p.netId));
            _log($"leave uid={p.uid} netId={p.netId} role={p.roleId} ({conn}); {_players.Count} left");
            if (_players.Count == 0)
            {
                // Left before its end, the battle forgets its rooms too; after it, a room that has since handed its
                // seats (End cleared the old ones) stays for the next battle.
                if (state != GameState.End)
                    masters.Clear();
                SetState(GameState.None);
            }
        }

        public void OnMessage(Connection conn, short msgType, byte[] body)
        {
            var reader = new NetworkReader(body);
            switch (msgType)
            {
                case GameMsg.Input:
                    OnInput(conn, reader);
                    break;
                case Krowten.Core.Msg.Rpc:
                    OnCommand(conn, reader);
                    break;
                case GameMsg.Finger:
                    OnFinger(conn, reader);
                    break;
                default:
                    OnRequest(conn, msgType, reader);
                    break;
            }
        }

        /// <summary>56: pu netId, pu compId, pu code + args (ClientObject's commands); Battle.World.cs.</summary>
        partial void OnCommand(Connection conn, NetworkReader reader);
        /// <summary>1031: str cmd + arg (GoldenFinger); Battle.World.cs.</summary>
        partial void OnFinger(Connection conn, NetworkReader reader);
        /// <summary>A request other than JoinBattle (ChangePlayer: Battle.Life.cs); sets handled when it answers.</summary>
        partial void OnOtherRequest(Connection conn, ushort requestId, short type, NetworkReader reader, ref bool handled);
        /// <summary>The input's operation bits (attack, skills, items) of a live player; Battle.Actions.cs.</summary>
        partial void OnOperations(BattlePlayer p, PlayerInput input);
        /// <summary>Each tick while players are in: Battle.Actions.cs (cooldowns, stamina).</summary>
        partial void TickActions();
        /// <summary>A command to a skill component (Skill1/Skill2 ids); Battle.Actions.cs.</summary>
        partial void OnSkillCommand(BattlePlayer p, byte componentId, int code, NetworkReader reader);
        /// <summary>An item slot's operation bit (slot 0 or 1); Battle.World.cs.</summary>
        partial void UseItem(BattlePlayer p, int slot, PlayerInput input);
        /// <summary>Each tick while players are in: Battle.World.cs (crates, beans, bushes, tower).</summary>
        partial void TickWorld();
        /// <summary>Each tick while players are in: Battle.Life.cs (rebirths, the end at time or kill target).</summary>
        partial void TickLife();

        // ---------------------------------------------------------------- requests

        /// <summary>A request (Messager.Request): under its own type, u16 reqId + body; the reply goes under 57.</summary>
        void OnRequest(Connection conn, short type, NetworkReader reader)
        {
            ushort requestId = reader.ReadUInt16();
            switch (type)
            {
                case GameMsg.JoinBattle:
                    Join(conn, requestId, reader.ReadPackedInt32());
                    break;
                default:
                    bool handled = false;
                    OnOtherRequest(conn, requestId, type, reader, ref handled);
                    if (!handled)
                        conn.Send(Wire.Response(requestId, 1, "request " + type + " not served by this battle server", null));
                    break;
            }
        }

        /// <summary>
        /// JoinBattle: the reply, GameState, the spawns of every character (the joiner's with its private payload),
        /// Authority over its own; the others get the joiner's spawn.
        /// </summary>
        void Join(Connection conn, ushort requestId, int uid)
        {
            if (Find(conn) is BattlePlayer already)
            {
                conn.Send(Wire.Response(requestId, 2, "already joined as netId " + already.netId, NetIdPayload(already.netId)));
                return;
            }
            if (state == GameState.End)
            {
                // A join after the end starts the next battle, as if the ended one's players had left: those still on
                // its end screen keep their connections and results, and get nothing of the new battle.
                _players.Clear();
                SetState(GameState.None);
            }
            var p = NewPlayer(conn, uid);
            if (p == null)
            {
                conn.Send(Wire.Response(requestId, 3, "no role to play (Configs/PlayerConfig)", null));
                return;
            }
            if (state == GameState.None)
                SetState(GameState.Prepare); // nobody is in yet: the joiner gets the state after its reply
            _players[p.netId] = p;

            conn.Send(Wire.Response(requestId, 0, "joined", NetIdPayload(p.netId)));
            conn.Send(Wire.GameState(state));
            foreach (var other in _players.Values)
                if (other != p)
                    conn.Send(SpawnOf(other, false));
            conn.Send(SpawnOf(p, true));
            conn.Send(Wire.ObjectOnly(Krowten.Core.Msg.Authority, p.netId));
            foreach (var other in _players.Values)
                conn.Send(HitpointVars(other));
            conn.Send(Wire.Time(timeLeft));

            var spawn = SpawnOf(p, false);
            var hp = HitpointVars(p);
            foreach (var other in _players.Values)
                if (other != p)
                {
                    other.conn.Send(spawn);
                    other.conn.Send(hp);
                }
            _log($"join uid={uid} netId={p.netId} role={p.roleId} prefab={p.prefabId} at ({p.position.x:0.##}, {p.position.y:0.##}) ({conn}); {_players.Count} in battle");
        }

        static byte[] NetIdPayload(int netId)
        {
            var w = new NetworkWriter();
            w.WritePackedUInt32((uint)netId);
            return w.ToArray();
        }

        BattlePlayer NewPlayer(Connection conn, int uid)
        {
            _seats.TryGetValue(uid, out var seat);
            var role = seat != null ? ConfigObject<PlayerConfig>.Find(seat.roleId) : null;
            if (role == null)
            {
                var roles = ConfigObject<PlayerConfig>.configs.Where(c => c.enabled).ToArray();
                if (roles.Length == 0)
                    return null;
                // The setting EVVIDOR_BATTLE_ROLE picks one role for everybody; else roles go round by join order.
                var setting = Environment.GetEnvironmentVariable("EVVIDOR_BATTLE_ROLE");
                role = int.TryParse(setting, out int id) ? ConfigObject<PlayerConfig>.Find(id) : null;
                role ??= roles[_joinCount % roles.Length];
            }
            int index = _joinCount++;
            var p = new BattlePlayer
            {
                conn = conn,
                uid = uid,
                name = string.IsNullOrEmpty(seat?.name) ? "Player" + uid : seat.name,
                netId = _nextNetId++,
                role = role,
                skinId = seat != null && seat.skinId != 0 ? seat.skinId : DefaultSkin(role.configId),
                teamId = seat?.teamId ?? 0,
                position = SpawnPoint(index),
                moveSpeed = role.moveSpeed,
                hitpoint = role.hitpoint,
                maxHitpoint = role.hitpoint,
                stamina = role.maxStamina,
                maxStamina = role.maxStamina,
                staminaSpeed = role.staminaSpeed,
                attackRange = role.attackRange,
                attackInterval = role.attackInterval,
            };
            return p;
        }

        static int DefaultSkin(int roleId)
        {
            var skin = ConfigObject<SkinConfig>.configs.FirstOrDefault(s => s.owner == roleId && s.isDefault);
            return skin != null ? skin.configId : 0;
        }

        /// <summary>Spawn points: six places on a ring of radius 4 round the map's centre, in join order.</summary>
        static Vector2 SpawnPoint(int index)
        {
            double angle = index % 6 * Math.PI / 3;
            return new Vector2((float)Math.Round(4 * Math.Cos(angle), 2), (float)Math.Round(4 * Math.Sin(angle), 2));
        }

        // ---------------------------------------------------------------- spawn payloads

        /// <summary>The Spawn of p's character; its private payload only for p's own client.</summary>
        byte[] SpawnOf(BattlePlayer p, bool owner)
        {
            return Wire.Spawn(p.prefabId, p.netId, p.position, PublicPayload(p), owner ? PrivatePayload(p) : Array.Empty<byte>());
        }

        /// <summary>VARS(init, public) then LISTS (none).</summary>
        static byte[] PublicPayload(BattlePlayer p)
        {
            var vars = new List<Payload>
            {
                // Player.OnPubVars init: i32 uid, str name, u8 state, i8 teamId, i32 skinId, pu mask3 (custom vars: none).
                Wire.Entry(PrefabTable.Player, w =>
                {
                    w.Write(p.uid);
                    w.Write(p.name);
                    w.Write(p.state);
                    w.Write(p.teamId);
                    w.Write(p.skinId);
                    w.WritePackedUInt32(0);
                }),
                // AttackBehaviour.OnPubVars init: f32 range, f32 cooldown.
                Wire.Entry(PrefabTable.Attack, w =>
                {
                    w.Write(p.attackRange);
                    w.Write(p.attackInterval);
                }),
                // ItemComponent.OnPubVars init: two slots, each pu itemId (0 = empty, nothing more).
                Wire.Entry(PrefabTable.Item, w =>
                {
                    w.WritePackedUInt32(0);
                    w.WritePackedUInt32(0);
                }),
                // EmojiComponent.OnPubVars init: pu paintTimes, pu n × {u8 slot, i32 emojiId}.
                Wire.Entry(PrefabTable.Emoji, w =>
                {
                    w.WritePackedInt32(p.emojiPaintTimes);
                    w.WritePackedUInt32(0);
                }),
            };
            if (PrefabTable.StaminaPublic)
                vars.Insert(1, StaminaInit(p));
            var block = new NetworkWriter();
            block.Write(Wire.Payloads(vars));
            block.Write(Wire.Payloads(new Payload[0])); // LISTS: no entries (BuffComponent's list starts empty)
            return block.ToArray();
        }

        /// <summary>VARS(init, private); private payloads carry no lists block.</summary>
        static byte[] PrivatePayload(BattlePlayer p)
        {
            var vars = new List<Payload>
            {
                // Player.OnPriVars init: pu hp, f32 speed.
                Wire.Entry(PrefabTable.Player, w =>
                {
                    w.WritePackedInt32(p.hitpoint);
                    w.Write(p.moveSpeed);
                }),
                // ItemComponent.OnPriVars init: pu mask3 (0: no cooldown bonus follows).
                Wire.Entry(PrefabTable.Item, w => w.WritePackedUInt32(0)),
                // BullshitComponent.OnPriVars init: pu count.
                Wire.Entry(PrefabTable.Bullshit, w => w.WritePackedUInt32(p.bullshitCount)),
            };
            if (!PrefabTable.StaminaPublic)
                vars.Insert(1, StaminaInit(p));
            return Wire.Block(Wire.Payloads(vars));
        }

        /// <summary>SyncStamina init: pu value, pu max, f32 speed.</summary>
        static Payload StaminaInit(BattlePlayer p) => Wire.Entry(PrefabTable.Stamina, w =>
        {
            w.WritePackedUInt32((uint)p.stamina);
            w.WritePackedUInt32((uint)p.maxStamina);
            w.Write(p.staminaSpeed);
        });

        /// <summary>
        /// PubVars for the hit points, which the init vars leave out (Player.OnPubVars update: [b1] pu hp, [b2] pu maxHp).
        /// </summary>
        static byte[] HitpointVars(BattlePlayer p)
        {
            var entry = Wire.Entry(PrefabTable.Player, w =>
            {
                w.WritePackedUInt32((1u << 1) | (1u << 2));
                w.WritePackedInt32(p.hitpoint);
                w.WritePackedInt32(p.maxHitpoint);
            });
            return Wire.Vars(Krowten.Core.Msg.PubVar, p.netId, Wire.Payloads(new[] { entry }));
        }

        // ---------------------------------------------------------------- input and moving

        /// <summary>
        /// 1008: pu netId, i8 x1 y1 x2 y2 (×0.01), u8 op bits, f32 time, v2 predictPosition (PlayerBehaviour.SendInput).
        /// One input moves the character by speed × its move vector, as the client predicts it.
        /// </summary>
        void OnInput(Connection conn, NetworkReader reader)
        {
            int netId = reader.ReadPackedInt32();
            var input = new PlayerInput
            {
                x1 = reader.ReadSByte(),
                y1 = reader.ReadSByte(),
                x2 = reader.ReadSByte(),
                y2 = reader.ReadSByte(),
                op = reader.ReadByte(),
                time = reader.ReadSingle(),
            };
            input.predictPosition = reader.ReadVector2();

            var p = FindNet(netId);
            if (p == null || p.conn != conn || p.state != BattlePlayer.Alive || state >= GameState.End)
                return;
            // The time echoed to the owner is that of the last input the client keeps a footprint of (one with a
            // move or an aim vector: PlayerBehaviour.PredictMovement), so that its CheckPrediction finds it.
            if (input.HasInput1() || input.HasInput2())
                p.inputTime = input.time;
            if (input.HasInput1())
            {
                var dir = input.Vector1();
                p.position = p.position + p.moveSpeed * dir;
                p.facing = dir;
            }
            if (input.HasInput2())
                p.facing = input.Vector2();
            if (input.op != 0)
                OnOperations(p, input);
        }

        // ---------------------------------------------------------------- clock

        int _ticks;

        /// <summary>One server tick: the state clock, then every character's position (and now and then the time) to every client.</summary>
        public void Tick(int timeEvery)
        {
            if (state == GameState.Prepare && config != null && _now - _stateSince >= config.prepareTime)
                SetState(GameState.Battle);
            if (_players.Count == 0)
                return;
            TickActions();
            TickWorld();
            TickLife();

            foreach (var p in _players.Values)
            {
                var others = Wire.Position(p.netId, p.position, p.facing, null);
                foreach (var to in _players.Values)
                    to.conn.Send(to == p ? Wire.Position(p.netId, p.position, p.facing, p.inputTime) : others);
            }
            if (_ticks++ % timeEvery == 0)
                Broadcast(Wire.Time(timeLeft));
        }

        void SetState(GameState value)
        {
            if (state == value)
                return;
            state = value;
            _stateSince = _now;
            if (value == GameState.None)
            {
                _joinCount = 0;
                _records.Clear();
                return;
            }
            Broadcast(Wire.GameState(value));
            _log("state " + value);
        }

        internal void Broadcast(byte[] frame)
        {
            foreach (var p in _players.Values)
                p.conn.Send(frame);
        }
    }
}
