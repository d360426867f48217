// Stand-in for the battle server's game, continued: the world of the battle and the players' own components. Item
// crates (ships) spawned now and then and by the GM command, picked into the players' two item slots and used by
// the item operation bits; beans; the tower; and the commands of the emoji, chat barrage and talent components.
// Plain: each answer is what the client's readers take (shared/catalogue/krowten.md section 9), computed from the
// request and the battle's state.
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
    /// <summary>An item crate (ItemShip) on the map.</summary>
    public sealed class Crate
    {
        public int netId;
        public ItemConfig item;
        public Vector2 position;
    }

    /// <summary>An item in one of a player's two slots: the item's own net object and its uses left.</summary>
    public sealed class HeldItem
    {
        public ItemConfig item;
        public byte quantity;
        public int netId;
    }

    /// <summary>A bean on the map: what a player sucking it scores.</summary>
    public sealed class MapBean
    {
        public short id;
        public byte score;
        public Vector2 position;
    }

    public sealed partial class Battle
    {
        /// <summary>The ship's prefab id (DeathMatchController's ship pool) and its ItemShip component id.</summary>
        public const int ShipPrefabId = PrefabTable.OtherPrefabsFrom;
        const byte ShipComponent = 0;
        /// <summary>How near a player comes to a crate to pick it.</summary>
        const float PickRadius = 1f;
        const int MaxCrates = 3;

        readonly Dictionary<int, Crate> _crates = new Dictionary<int, Crate>();
        readonly Dictionary<int, HeldItem[]> _held = new Dictionary<int, HeldItem[]>();
        float _nextCrate = -1;
        readonly System.Random _random = new System.Random();

        public IEnumerable<Crate> crates => _crates.Values;

        /// <summary>The two item slots of a player.</summary>
        public HeldItem[] Held(BattlePlayer p)
        {
            if (!_held.TryGetValue(p.netId, out var slots))
                _held[p.netId] = slots = new HeldItem[2];
            return slots;
        }

        // ---------------------------------------------------------------- commands and GM commands

        /// <summary>56: pu netId, pu compId, pu code + args, from the client that owns the object.</summary>
        partial void OnCommand(Connection conn, NetworkReader reader)
        {
            var p = FindNet(reader.ReadPackedInt32());
            byte componentId = (byte)reader.ReadPackedUInt32();
            int code = (int)reader.ReadPackedUInt32();
            if (p == null || p.conn != conn)
                return;
            switch (componentId)
            {
                case PrefabTable.Skill1:
                case PrefabTable.Skill2:
                    OnSkillCommand(p, componentId, code, reader);
                    break;
                case PrefabTable.Emoji:
                    if (code == PaintCommand)
                        Paint(p, reader.ReadInt32(), reader.ReadVector2());
                    break;
                case PrefabTable.Bullshit:
                    if (code == BullshitCommand)
                        Barrage(p, reader.ReadString());
                    break;
                case PrefabTable.Talent:
                    if (code == RpcCode.SelectTalent)
                        ChooseTalent(p, reader.ReadPackedInt32(), reader.ReadPackedInt32());
                    break;
            }
        }

        /// <summary>
        /// 1031: str cmd + arg (GoldenFinger). GfCreateItem i32 itemId: a crate of that item at the player's feet;
        /// GfSuicide: the player loses all its hit points.
        /// </summary>
        partial void OnFinger(Connection conn, NetworkReader reader)
        {
            var p = Find(conn);
            string command = reader.ReadString();
            if (p == null)
                return;
            switch (command)
            {
                case "GfSuicide":
                    Damage(p, p.hitpoint, null);
                    break;
                case "GfCreateItem":
                    var item = ConfigObject<ItemConfig>.Find(reader.ReadInt32());
                    if (item != null)
                        SpawnCrate(item, p.position);
                    break;
            }
        }

        // ---------------------------------------------------------------- the world's tick

        partial void TickWorld()
        {
            if (_maxBeans == 0 && config != null)
                LayOutBeans();
            foreach (var p in _players.Values.Where(o => !_greeted.Contains(o.netId)).ToArray())
                Greet(p);
            _greeted.RemoveWhere(id => !_players.ContainsKey(id));
            TickCrates();
            TickSoaps();
            TickColossi();
            TickBeans();
            TickBarrage();
            TickTower();
        }

        /// <summary>The players told of the world since they joined.</summary>
        readonly HashSet<int> _greeted = new HashSet<int>();

        /// <summary>
        /// A newly joined player: the beans (1040), the tower and the crates to it; its doodles to everybody, and the
        /// others' doodles and items to it (the spawn's init vars hold none); its first talent point.
        /// </summary>
        void Greet(BattlePlayer p)
        {
            _greeted.Add(p.netId);
            p.conn.Send(SpawnBeans(_beans));
            if (_tower != null)
                p.conn.Send(TowerSpawn());
            Broadcast(EmojiVars(p));
            foreach (var other in _players.Values)
                if (other != p)
                {
                    p.conn.Send(EmojiVars(other));
                    for (int slot = 0; slot < 2; slot++)
                        if (Held(other)[slot] != null)
                            p.conn.Send(ItemVars(other, slot, true));
                }
            foreach (var crate in _crates.Values)
                p.conn.Send(CrateSpawn(crate));
            TalentPoint(p);
        }

        // ---------------------------------------------------------------- talents

        /// <summary>The talent points given and not chosen yet: by the point's uid, its player and the talents offered.</summary>
        readonly Dictionary<int, (BattlePlayer player, int[] talents)> _talentPoints = new Dictionary<int, (BattlePlayer, int[])>();
        int _nextTalentPoint = 1;
        /// <summary>How many talents a point offers (TalentBar's buttons).</summary>
        const int TalentChoices = 3;
        static readonly MsgPckSerializer _messagePack = new MsgPckSerializer();

        /// <summary>
        /// A talent point (each player starts with one): TalentMonitor RPC TalentPoint to its owner, pu uid then
        /// pu n × pu talentId, the talents of the lowest level.
        /// </summary>
        void TalentPoint(BattlePlayer p)
        {
            var talents = ConfigObject<TalentConfig>.configs.OrderBy(t => t.level).Take(TalentChoices).Select(t => t.configId).ToArray();
            if (talents.Length == 0)
                return;
            int uid = _nextTalentPoint++;
            _talentPoints[uid] = (p, talents);
            p.conn.Send(Wire.Rpc(p.netId, PrefabTable.Talent, RpcCode.TalentPoint, w =>
            {
                w.WritePackedUInt32((uint)uid);
                w.WritePackedUInt32((uint)talents.Length);
                foreach (var id in talents)
                    w.WritePackedUInt32((uint)id);
            }));
        }

        /// <summary>
        /// TalentChoose (pu uid, pu talentId) for one of the point's talents: the talent (RPC SelectTalent) and its
        /// effect (RPC TalentEffect), each mp(int), to everybody, and the effect on the player's values.
        /// </summary>
        void ChooseTalent(BattlePlayer p, int uid, int talentId)
        {
            if (!_talentPoints.TryGetValue(uid, out var point) || point.player != p || !point.talents.Contains(talentId))
                return;
            _talentPoints.Remove(uid);
            var id = _messagePack.Serialize(talentId, SerializeType.Compress);
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Talent, RpcCode.SelectTalent, w => w.WriteBytesFull(id)));
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Talent, RpcCode.TalentEffect, w => w.WriteBytesFull(id)));
            TalentEffect(p, ConfigObject<TalentConfig>.Find(talentId));
            _log($"talent uid={p.uid} point={uid} talent={talentId}");
        }

        /// <summary>
        /// A talent's value added to the attack's range (AttackBehaviour's pub vars [b1] f32) or to the hit points and
        /// their maximum (HitpointVars), or as a fraction more move speed (Player's pri vars [b4] f32, to its owner).
        /// </summary>
        void TalentEffect(BattlePlayer p, TalentConfig talent)
        {
            switch (talent.Type)
            {
                case TalentType.BonusAttackRange:
                    p.attackRange += talent.value;
                    Broadcast(Wire.Vars(Krowten.Core.Msg.PubVar, p.netId, Wire.Payloads(new[] { Wire.Entry(PrefabTable.Attack, w =>
                    {
                        w.WritePackedUInt32(1u << 1);
                        w.Write(p.attackRange);
                    }) })));
                    break;
                case TalentType.BonusHitpoint:
                    p.hitpoint += (int)talent.value;
                    p.maxHitpoint += (int)talent.value;
                    Broadcast(HitpointVars(p));
                    break;
                case TalentType.BonusMoveSpeed:
                    p.moveSpeed *= 1 + talent.value;
                    p.conn.Send(Wire.Vars(Krowten.Core.Msg.PriVar, p.netId, Wire.Payloads(new[] { Wire.Entry(PrefabTable.Player, w =>
                    {
                        w.WritePackedUInt32(1u << 4);
                        w.Write(p.moveSpeed);
                    }) })));
                    break;
            }
        }

        // ---------------------------------------------------------------- emoji painting

        /// <summary>EmojiComponent's command and RPC codes (both Cmd.Paint).</summary>
        const int PaintCommand = 2, PaintRpc = 2;
        /// <summary>EmojiComponent's pub var bits: PaintCount (1 &lt;&lt; 0) and PaintEquip (1 &lt;&lt; 1), taken as bit offsets.</summary>
        const int PaintCountBit = 1, PaintEquipBit = 2;
        /// <summary>The doodle slots (the pad's paint pallete).</summary>
        const int EmojiSlots = 4;

        /// <summary>The doodles of every player: the first painting emoji (type 0, not animated) in each slot.</summary>
        static EmojiConfig[] Doodles => ConfigObject<EmojiConfig>.configs.Where(e => e.type == 0 && !e.animation).Take(EmojiSlots).ToArray();

        /// <summary>EmojiComponent's pub vars update: [b1] pu paintTimes, [b2] pu n × {u8 slot, i32 emojiId}.</summary>
        static byte[] EmojiVars(BattlePlayer p)
        {
            var doodles = Doodles;
            var entry = Wire.Entry(PrefabTable.Emoji, w =>
            {
                w.WritePackedUInt32((1u << PaintCountBit) | (1u << PaintEquipBit));
                w.WritePackedInt32(p.emojiPaintTimes);
                w.WritePackedUInt32((uint)doodles.Length);
                for (int i = 0; i < doodles.Length; i++)
                {
                    w.Write((byte)i);
                    w.Write(doodles[i].configId);
                }
            });
            return Wire.Vars(Krowten.Core.Msg.PubVar, p.netId, Wire.Payloads(new[] { entry }));
        }

        /// <summary>Cmd.Paint (i32 emojiId, v2 pos): one paint less, and the painting (RPC Cmd.Paint, same args) to everybody.</summary>
        void Paint(BattlePlayer p, int emojiId, Vector2 at)
        {
            if (p.emojiPaintTimes <= 0 || !Doodles.Any(e => e.configId == emojiId))
                return;
            p.emojiPaintTimes--;
            var entry = Wire.Entry(PrefabTable.Emoji, w =>
            {
                w.WritePackedUInt32(1u << PaintCountBit);
                w.WritePackedInt32(p.emojiPaintTimes);
            });
            Broadcast(Wire.Vars(Krowten.Core.Msg.PubVar, p.netId, Wire.Payloads(new[] { entry })));
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Emoji, PaintRpc, w =>
            {
                w.Write(emojiId);
                w.Write(at);
            }));
            _log($"paint uid={p.uid} emoji={emojiId} at ({at.x:0.##}, {at.y:0.##}), {p.emojiPaintTimes} left");
        }

        // ---------------------------------------------------------------- the chat barrage

        /// <summary>BullshitComponent's command code and pri var bit; the barrage's prefab id and its Bullshit component id.</summary>
        const int BullshitCommand = 1, BullshitCountBit = 1;
        public const int BullshitPrefabId = PrefabTable.OtherPrefabsFrom + 10;
        const byte BullshitComponent = 0;
        /// <summary>A line scrolls left at this speed for this long, from this far right of the sender.</summary>
        const float BarrageSpeed = 3f, BarrageLife = 8f, BarrageFrom = 10f;

        /// <summary>The lines on screen: their net ids and when they go.</summary>
        readonly Dictionary<int, float> _barrage = new Dictionary<int, float>();

        /// <summary>
        /// BullshitComponent command 1 (str text): one line less for the sender (pri var [b1] pu count), and the line
        /// spawned for everybody (Bullshit init: f32 speed, f32 size, f32 life, str text).
        /// </summary>
        void Barrage(BattlePlayer p, string text)
        {
            if (p.bullshitCount == 0 || string.IsNullOrEmpty(text))
                return;
            p.bullshitCount--;
            var entry = Wire.Entry(PrefabTable.Bullshit, w =>
            {
                w.WritePackedUInt32(1u << BullshitCountBit);
                w.WritePackedUInt32(p.bullshitCount);
            });
            p.conn.Send(Wire.Vars(Krowten.Core.Msg.PriVar, p.netId, Wire.Payloads(new[] { entry })));
            int netId = _nextNetId++;
            var block = new NetworkWriter();
            block.Write(Wire.Payloads(new[] { Wire.Entry(BullshitComponent, w =>
            {
                w.Write(BarrageSpeed);
                w.Write(1f);
                w.Write(BarrageLife);
                w.Write(text);
            }) }));
            block.Write(Wire.Payloads(new Payload[0]));
            var at = p.position + new Vector2(BarrageFrom, (float)Math.Round(_random.NextDouble() * 4 - 2, 1));
            Broadcast(Wire.Spawn(BullshitPrefabId, netId, at, block.ToArray(), Array.Empty<byte>()));
            _barrage[netId] = _now + BarrageLife;
            _log($"barrage uid={p.uid} \"{text}\", {p.bullshitCount} left");
        }

        /// <summary>A line whose life is over goes.</summary>
        void TickBarrage()
        {
            foreach (var gone in _barrage.Where(b => b.Value <= _now).Select(b => b.Key).ToArray())
            {
                _barrage.Remove(gone);
                Broadcast(Wire.ObjectOnly(Krowten.Core.Msg.Destroy, gone));
            }
        }

        // ---------------------------------------------------------------- the tower

        /// <summary>The tower (a scene object of the mode scene): its scene id, its Tower component id, where it stands and how
        /// near a player comes to hold it.</summary>
        public const int TowerSceneId = 1;
        const byte TowerComponent = 0;
        public static readonly Vector2 TowerAt = new Vector2(2, 1);
        const float TowerRadius = 1.5f;
        /// <summary>Held alone this long, the tower is taken and cools down this long (Tower's ActiveDuration, CdDuration).</summary>
        const float TowerHold = 4f, TowerCooldown = 5f;

        sealed class TowerState
        {
            public int netId;
            public bool ready = true;
            public BattlePlayer holder;
            public float since;
        }

        TowerState _tower;

        public bool towerReady => _tower == null || _tower.ready;

        byte[] TowerSpawn()
        {
            var block = new NetworkWriter();
            block.Write(Wire.Payloads(new[] { Wire.Entry(TowerComponent, w => w.Write(_tower.ready)) }));
            block.Write(Wire.Payloads(new Payload[0]));
            // 53 SceneSpawn: pu sceneId, pu netId, v2 position, bytes payload1, bytes payload2 (only payload1 is read).
            var w = new NetworkWriter();
            w.StartMessage(Krowten.Core.Msg.SceneSpawn);
            w.WritePackedUInt32(TowerSceneId);
            w.WritePackedUInt32((uint)_tower.netId);
            w.Write(TowerAt);
            w.WriteBytesFull(block.ToArray());
            w.WriteBytesFull(Array.Empty<byte>());
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>
        /// The tower: one live player alone within its radius for TowerHold takes it (Tower pub var ready = false);
        /// after TowerCooldown it is ready again.
        /// </summary>
        void TickTower()
        {
            if (_tower == null)
            {
                _tower = new TowerState { netId = _nextNetId++, since = _now };
                Broadcast(TowerSpawn());
            }
            if (_tower.ready)
            {
                var near = _players.Values.Where(o => o.state == BattlePlayer.Alive && (o.position - TowerAt).magnitude <= TowerRadius).ToArray();
                var holder = near.Length == 1 ? near[0] : null;
                if (holder != _tower.holder)
                {
                    _tower.holder = holder;
                    _tower.since = _now;
                }
                else if (holder != null && _now - _tower.since >= TowerHold)
                {
                    SetTower(false);
                    _log($"tower taken by uid={holder.uid}");
                }
            }
            else if (_now - _tower.since >= TowerCooldown)
                SetTower(true);
        }

        void SetTower(bool ready)
        {
            _tower.ready = ready;
            _tower.holder = null;
            _tower.since = _now;
            var entry = Wire.Entry(TowerComponent, w =>
            {
                w.WritePackedUInt32(1u);
                w.Write(ready);
            });
            Broadcast(Wire.Vars(Krowten.Core.Msg.PubVar, _tower.netId, Wire.Payloads(new[] { entry })));
        }

        // ---------------------------------------------------------------- beans

        /// <summary>The beans laid out at the start: one every BeanSpacing units across the map.</summary>
        const float BeanSpacing = 4f;
        /// <summary>How near a player comes to a bean to suck it.</summary>
        const float SuckRadius = 1f;
        /// <summary>At most as many beans as the map starts with: popcorn over that pushes the oldest out.</summary>
        int _maxBeans;
        short _nextBeanId = 1;
        /// <summary>The beans on the map, oldest first.</summary>
        readonly List<MapBean> _beans = new List<MapBean>();
        /// <summary>The players' hit points when last seen (a loss pops beans out).</summary>
        readonly Dictionary<int, int> _beanWatch = new Dictionary<int, int>();

        public IEnumerable<MapBean> beans => _beans;

        /// <summary>
        /// The beans (laid out once; Greet tells each player of them: 1040): a live player near a bean sucks it (1043) and
        /// scores it in hit points; hit points lost pop out as beans round the player (1042).
        /// </summary>
        void TickBeans()
        {
            if (config == null)
                return;
            foreach (var p in _players.Values)
            {
                if (!_beanWatch.ContainsKey(p.netId))
                    _beanWatch[p.netId] = p.hitpoint;
                if (p.hitpoint < _beanWatch[p.netId])
                    Popcorn(p, _beanWatch[p.netId] - p.hitpoint);
                if (p.state == BattlePlayer.Alive)
                    foreach (var bean in _beans.Where(b => (b.position - p.position).magnitude <= SuckRadius).ToArray())
                        Suck(p, bean);
                _beanWatch[p.netId] = p.hitpoint;
            }
            foreach (var gone in _beanWatch.Keys.Where(id => !_players.ContainsKey(id)).ToArray())
                _beanWatch.Remove(gone);
        }

        void LayOutBeans()
        {
            for (float x = -config.mapWidth / 2 + BeanSpacing / 2; x < config.mapWidth / 2; x += BeanSpacing)
                for (float y = -config.mapHeight / 2 + BeanSpacing / 2 + 1; y < config.mapHeight / 2; y += BeanSpacing)
                    _beans.Add(NewBean(new Vector2(x, y), 1));
            _maxBeans = _beans.Count;
        }

        MapBean NewBean(Vector2 at, int score)
        {
            var bean = new MapBean { id = _nextBeanId, score = (byte)Math.Min(255, score), position = at };
            _nextBeanId = (short)(_nextBeanId == short.MaxValue ? 1 : _nextBeanId + 1);
            return bean;
        }

        /// <summary>1043: i16 id, obj sucker; the sucker's hit points (its score) grow by the bean's.</summary>
        void Suck(BattlePlayer p, MapBean bean)
        {
            _beans.Remove(bean);
            Broadcast(Message(GameMsg.SuckBeans, w =>
            {
                w.Write(bean.id);
                w.WritePackedUInt32((uint)p.netId);
            }));
            p.hitpoint += bean.score;
            p.maxHitpoint = Math.Max(p.maxHitpoint, p.hitpoint);
            Broadcast(HitpointVars(p));
        }

        /// <summary>
        /// 1042: v2 origin, pu n × BEAN: the lost hit points as up to 10 beans on a ring round the player; the oldest beans
        /// over the map's number go (1041: i16 id).
        /// </summary>
        void Popcorn(BattlePlayer p, int lost)
        {
            int n = Math.Min(10, Math.Max(1, lost / 10));
            var popped = new List<MapBean>();
            for (int i = 0; i < n; i++)
            {
                double angle = 2 * Math.PI * i / n;
                var at = p.position + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 2f;
                popped.Add(NewBean(new Vector2((float)Math.Round(at.x, 1), (float)Math.Round(at.y, 1)), Math.Max(1, lost / n)));
            }
            _beans.AddRange(popped);
            Broadcast(Message(GameMsg.Popcorn, w =>
            {
                w.Write(p.position);
                w.WritePackedUInt32((uint)popped.Count);
                foreach (var bean in popped)
                    WriteBean(w, bean);
            }));
            while (_beans.Count > _maxBeans)
            {
                var oldest = _beans[0];
                _beans.RemoveAt(0);
                Broadcast(Message(GameMsg.DestroyBeans, w => w.Write(oldest.id)));
            }
        }

        /// <summary>1040: i32 n × BEAN.</summary>
        static byte[] SpawnBeans(IList<MapBean> beans) => Message(GameMsg.SpawnBeans, w =>
        {
            w.Write(beans.Count);
            foreach (var bean in beans)
                WriteBean(w, bean);
        });

        /// <summary>BEAN: i16 id, u8 score, sv2 position (BeansManager.ReadBeanData).</summary>
        static void WriteBean(NetworkWriter w, MapBean bean)
        {
            w.Write(bean.id);
            w.Write(bean.score);
            w.WriteShortVector2(bean.position);
        }

        /// <summary>While the battle runs a crate comes every propSpawnTime (up to MaxCrates); a live player near one picks it.</summary>
        void TickCrates()
        {
            if (state == GameState.Battle && config != null && _now >= _nextCrate)
            {
                if (_nextCrate >= 0 && _crates.Count < MaxCrates && ConfigObject<ItemConfig>.configs.Length > 0)
                {
                    var items = ConfigObject<ItemConfig>.configs;
                    var at = new Vector2((float)(_random.NextDouble() - 0.5) * config.mapWidth, (float)(_random.NextDouble() - 0.5) * config.mapHeight);
                    SpawnCrate(items[_random.Next(items.Length)], at);
                }
                _nextCrate = _now + config.propSpawnTime;
            }
            foreach (var crate in _crates.Values.ToArray())
            {
                var p = _players.Values.FirstOrDefault(o => o.state == BattlePlayer.Alive && (o.position - crate.position).magnitude <= PickRadius);
                if (p != null)
                    Pick(p, crate);
            }
        }

        /// <summary>Spawn of a ship: its ItemShip init var (pu itemId), no lists.</summary>
        void SpawnCrate(ItemConfig item, Vector2 at)
        {
            var crate = new Crate { netId = _nextNetId++, item = item, position = at };
            _crates[crate.netId] = crate;
            Broadcast(CrateSpawn(crate));
            _log($"crate netId={crate.netId} item={item.configId} {item.itemName} at ({at.x:0.##}, {at.y:0.##})");
        }

        static byte[] CrateSpawn(Crate crate)
        {
            var block = new NetworkWriter();
            block.Write(Wire.Payloads(new[] { Wire.Entry(ShipComponent, w => w.WritePackedUInt32((uint)crate.item.configId)) }));
            block.Write(Wire.Payloads(new Payload[0]));
            return Wire.Spawn(ShipPrefabId, crate.netId, crate.position, block.ToArray(), Array.Empty<byte>());
        }

        /// <summary>
        /// A trigger item acts at once (ItemShip RPC 1 with the player); a carried one goes into the first empty slot
        /// (none empty: the crate stays). Then the crate goes.
        /// </summary>
        void Pick(BattlePlayer p, Crate crate)
        {
            if (crate.item.UseType == ItemUseType.Trigger)
            {
                Broadcast(Wire.Rpc(crate.netId, ShipComponent, 1, w => w.WritePackedUInt32((uint)p.netId)));
                ItemEffect(p, crate.item, default);
            }
            else
            {
                var slots = Held(p);
                int slot = Array.FindIndex(slots, s => s == null);
                if (slot < 0)
                    return;
                slots[slot] = new HeldItem { item = crate.item, quantity = (byte)Math.Max(1, crate.item.useTimes), netId = _nextNetId++ };
                Broadcast(ItemVars(p, slot, true));
            }
            _crates.Remove(crate.netId);
            Broadcast(Wire.ObjectOnly(Krowten.Core.Msg.Destroy, crate.netId));
            _log($"pick uid={p.uid} item={crate.item.configId} {crate.item.itemName}");
        }

        /// <summary>
        /// ItemComponent's pub vars update: [b1] slot 0 / [b3] slot 1 as pu itemId, u8 quantity, pu item netId (added),
        /// or [b2] / [b4] u8 quantity (changed; 0 empties the slot).
        /// </summary>
        byte[] ItemVars(BattlePlayer p, int slot, bool added)
        {
            var held = Held(p)[slot];
            var entry = Wire.Entry(PrefabTable.Item, w =>
            {
                int bit = added ? (slot == 0 ? 1 : 3) : (slot == 0 ? 2 : 4);
                w.WritePackedUInt32(1u << bit);
                if (added)
                {
                    w.WritePackedUInt32((uint)held.item.configId);
                    w.Write(held.quantity);
                    w.WritePackedUInt32((uint)held.netId);
                }
                else
                    w.Write(held != null ? held.quantity : (byte)0);
            });
            return Wire.Vars(Krowten.Core.Msg.PubVar, p.netId, Wire.Payloads(new[] { entry }));
        }

        /// <summary>
        /// An item slot's operation bit: Player RPC 5 (u8 slot + what the item's skill reads) to every client, then
        /// one use less (the slot empties at 0).
        /// </summary>
        partial void UseItem(BattlePlayer p, int slot, PlayerInput input)
        {
            var held = Held(p)[slot];
            if (held == null)
                return;
            var from = p.position;
            ItemEffect(p, held.item, input);
            if (held.item.itemName == "Soap")
                _soaps.Add(new SoapTrail { player = p, itemNetId = held.netId, until = _now + held.item.value });
            var aim = input.HasInput2() ? input.Vector2().normalized : p.facing.normalized;
            if (aim == Vector2.zero)
                aim = Vector2.right;
            bool thrown = held.item.itemName == "CatLover" || held.item.itemName == "CaptainHook";
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Player, 5, w =>
            {
                w.Write((byte)slot);
                // ItemBlink.OnStartCast reads where the blink started; the cat lover and the hook read where they are
                // thrown from and the aim; the other items read nothing.
                if (held.item.itemName == "Blink" || thrown)
                    w.Write(from);
                if (thrown)
                    w.Write(aim);
            }));
            if (held.item.itemName == "CaptainHook")
                Hook(p, held, aim);
            held.quantity--;
            Broadcast(ItemVars(p, slot, false));
            if (held.quantity == 0)
                Held(p)[slot] = null;
            _log($"use uid={p.uid} slot={slot} item={held.item.configId} {held.item.itemName}, {held.quantity} left");
        }

        /// <summary>The hook's component id on its item, and its RPCs: a player caught, nobody caught.</summary>
        const byte HookComponent = 0;
        const int HookCaught = 1, HookMissed = 2;

        /// <summary>
        /// The hook: the nearest hostile live player along the aim within the hook skill's launch radius is caught (RPC 1:
        /// obj, v2 the point it is pulled back to, a body's width before the thrower) and is put there; else RPC 2.
        /// </summary>
        void Hook(BattlePlayer p, HeldItem held, Vector2 aim)
        {
            var skill = ConfigObject<SkillConfig>.Find(100 + held.item.configId);
            var sinner = AlongAim(p, aim, skill.launchRadius).Select(h => h.player).FirstOrDefault();
            if (sinner == null)
            {
                Broadcast(Wire.Rpc(held.netId, HookComponent, HookMissed, w => { }));
                return;
            }
            var back = p.position + aim * BodyRadius * 2;
            Broadcast(Wire.Rpc(held.netId, HookComponent, HookCaught, w =>
            {
                w.WritePackedUInt32((uint)sinner.netId);
                w.Write(back);
            }));
            sinner.position = back;
            _log($"hook uid={p.uid} caught uid={sinner.uid}, pulled to ({back.x:0.##}, {back.y:0.##})");
        }

        /// <summary>What an item does on the server: Blink moves the player value units along its aim (else its facing);
        /// HealHerb gives value hit points back; Colossus makes the player twice its size for its skill's time
        /// (TickColossi). The others only play on the clients (Soap with its trail: TickSoaps).</summary>
        void ItemEffect(BattlePlayer p, ItemConfig item, PlayerInput input)
        {
            switch (item.itemName)
            {
                case "Blink":
                    var dir = input.HasInput2() ? input.Vector2() : p.facing;
                    if (dir == Vector2.zero)
                        dir = Vector2.right;
                    p.position += dir.normalized * item.value;
                    break;
                case "HealHerb":
                    p.hitpoint = Math.Min(p.maxHitpoint, p.hitpoint + (int)item.value);
                    Broadcast(HitpointVars(p));
                    break;
                case "Colossus":
                    _colossi[p] = _now + ConfigObject<SkillConfig>.Find(100 + item.configId).timeLength;
                    SetForm(p, 2);
                    break;
            }
        }

        /// <summary>Player RPC 16 (sync var) for its form: pu 2, f32 the body's size.</summary>
        void SetForm(BattlePlayer p, float form)
        {
            Broadcast(Wire.Rpc(p.netId, PrefabTable.Player, 16, w => { w.WritePackedUInt32(2); w.Write(form); }));
            _log($"form uid={p.uid} {form}");
        }

        /// <summary>The players grown by a Colossus, until when.</summary>
        readonly Dictionary<BattlePlayer, float> _colossi = new Dictionary<BattlePlayer, float>();

        /// <summary>A Colossus's time over: the player's size again.</summary>
        void TickColossi()
        {
            foreach (var (p, until) in _colossi.ToArray())
                if (_now >= until)
                {
                    _colossi.Remove(p);
                    if (_players.ContainsKey(p.netId))
                        SetForm(p, 1);
                }
        }

        /// <summary>The soap's trail: its point list on the item's skill (ItemSoap, component 0, list 1).</summary>
        const byte SoapComponent = 0;
        const int SoapListId = 1;
        /// <summary>A point of the trail every this far.</summary>
        const float SoapStep = 0.5f;

        sealed class SoapTrail
        {
            public BattlePlayer player;
            public int itemNetId;
            public float until;
            public Vector2 last;
        }

        readonly List<SoapTrail> _soaps = new List<SoapTrail>();

        /// <summary>While a soap lasts (its value in seconds), the player's way adds points to its trail (SyncListAdd: v2).</summary>
        void TickSoaps()
        {
            foreach (var soap in _soaps.ToArray())
            {
                if (_now >= soap.until || !_players.ContainsKey(soap.player.netId))
                {
                    _soaps.Remove(soap);
                    continue;
                }
                if (soap.last != default && (soap.player.position - soap.last).magnitude < SoapStep)
                    continue;
                soap.last = soap.player.position;
                var w = new NetworkWriter();
                w.StartMessage(Krowten.Core.Msg.SyncListAdd);
                w.WritePackedUInt32((uint)soap.itemNetId);
                w.WritePackedUInt32(SoapComponent);
                w.WritePackedUInt32(SoapListId);
                w.Write(soap.last);
                w.FinishMessage();
                Broadcast(w.ToArray());
            }
        }
    }
}
