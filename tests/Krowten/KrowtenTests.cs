/*
 * Tests ClientSimple against a LoopbackPeer that takes the server's side. The constructor
 * registers a prefab whose child carries a Probe with component id 1, starts the client and waits
 * for the connection. Each test has the peer send raw spawn, variable, sync list, authority, RPC,
 * response, scene spawn or destroy messages. It then pumps until a Probe field or a ClientSimple
 * lookup shows the effect, and asserts on it; messages the client sends back are read with
 * _peer.Receive. Host.Reset at both ends of each test keeps one test's objects out of the next.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Krowten;
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace EvviDor.Tests
{
    /// <summary>A ClientSimple as a game makes it: it only decodes its own spawn message.</summary>
    public class ProbeClient : ClientSimple
    {
        /// <summary>
        /// Every spawn is decoded as a ProbeSpawn, so its reads must follow the order that
        /// SendSpawn writes.
        /// </summary>
        protected override ISpawnData OnCreateSpawnMessage(NetworkMessage msg)
        {
            return msg.ReadMessage<ProbeSpawn>();
        }
    }

    public class ProbeSpawn : MessageBase, ISpawnData
    {
        public int SpawnId { get; set; }
        public int NetId { get; set; }
        public byte[] Payload1 { get; set; }
        public byte[] Payload2 { get; set; }
        public Vector3 Position { get; set; }
        /// <summary>
        /// Rotation always reads as identity and ignores sets, because the spawn body written in
        /// these tests carries no rotation.
        /// </summary>
        public Quaternion Rotation { get { return Quaternion.identity; } set { } }

        public override void Deserialize(NetworkReader reader)
        {
            SpawnId = (int)reader.ReadPackedUInt32();
            NetId = (int)reader.ReadPackedUInt32();
            // The Vector2 is turned into a Vector3 with z 0 by implicit conversion, so (3, 4)
            // arrives as (3, 4, 0), as the spawn test expects.
            Position = reader.ReadVector2();
            // The public block comes first, then the private one, each as written whole by
            // WriteBytesFull in SendSpawn.
            Payload1 = reader.ReadBytesAndSize();
            Payload2 = reader.ReadBytesAndSize();
        }
    }

    public class ProbeBase : NetBehaviour
    {
        public int baseRpc;

        /// <summary>
        /// This RPC is declared on the base class with id 4; the RPC test reaches it through a
        /// Probe, while id 3 goes to Probe's own RpcHit.
        /// </summary>
        [Rpc(4)]
        private void RpcFromBase(NetworkMessage netMsg) { baseRpc = netMsg.reader.ReadInt32(); }
    }

    /// <summary>
    /// Records in public fields what the client hands it, so the tests can wait on those fields and
    /// assert them.
    /// </summary>
    public class Probe : ProbeBase
    {
        public int hp;
        public string label;
        public int speed;
        public int rpcValue;
        public bool spawned, destroyed, authorized;
        public List<string> listEvents = new List<string>();
        public SyncList<SyncVector2> marks = new SyncList<SyncVector2>(1, 8);

        void Awake()
        {
            AddSyncList(marks);
            // Each handler logs its kind and index as a string, such as "add2", and the sync list
            // test compares this log.
            marks.onAdd += (i, v) => listEvents.Add("add" + i);
            marks.onRemove += i => listEvents.Add("remove" + i);
            marks.onUpdate += (i, v) => listEvents.Add("update" + i);
            marks.onClear += () => listEvents.Add("clear");
        }

        /// <summary>
        /// On spawn, init is true and both fields are read in order; on an update only the dirty
        /// ones are read. In the var test the mask 1 &lt;&lt; 2 = 4 reads only label, so hp keeps
        /// 120. Each read must match the writer's order, or later fields come out misaligned.
        /// </summary>
        protected override void OnPubVars(NetworkReader reader, bool init)
        {
            if (init || IsDirty1(1)) hp = reader.ReadInt32();
            if (init || IsDirty1(2)) label = reader.ReadString();
        }

        protected override void OnPriVars(NetworkReader reader, bool init)
        {
            // In the var test the private mask 1 << 1 = 2 marks speed, which is then read as a
            // packed value (9).
            if (init || IsDirty2(1)) speed = (int)reader.ReadPackedUInt32();
        }

        [Rpc(3)]
        private void RpcHit(NetworkMessage netMsg) { rpcValue = netMsg.reader.ReadInt32(); }

        public override void OnNetSpawn() { spawned = true; }
        public override void OnNetDestroy() { destroyed = true; }
        public override void OnAuthority() { authorized = true; }
    }

    public class KrowtenTests : IDisposable
    {
        /// <summary>
        /// Must equal the registered prefab's prefabId for a spawn to find it; the 99 used in the
        /// error test matches nothing, so nothing spawns.
        /// </summary>
        private const int PrefabId = 7;
        private readonly LoopbackPeer _peer = new LoopbackPeer();
        private readonly ProbeClient _client;

        public KrowtenTests()
        {
            // Clears objects and time left by an earlier test before anything is created.
            Host.Reset();
            var prefab = new GameObject("ProbePrefab").AddComponent<ClientObject>();
            prefab.prefabId = PrefabId;
            prefab.localAuthority = true;
            var child = new GameObject("Probe");
            child.transform.SetParent(prefab.transform);
            // Sets the private component id to 1 through reflection; every payload block and RPC
            // body in these tests addresses the component by that 1.
            typeof(NetBehaviourBase).GetField("_id", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(child.AddComponent<Probe>(), 1);

            _client = new GameObject("BattleClient").AddComponent<ProbeClient>();
            _client.address = "127.0.0.1";
            _client.port = _peer.port;
            _client.registeredObjects = new List<ClientObject> { prefab };
            // Cleared first, so the wait below sees the connection that this start makes and not a
            // stale static one.
            ClientSimple.clientConnection = null;
            _client.StartClient();
            _peer.Accept();
            LoopbackPeer.PumpUntil(() => ClientSimple.clientConnection != null, "connect");
        }

        public void Dispose()
        {
            // Stops the client before closing the peer, then resets Host for the next test.
            _client.StopClient();
            _peer.Dispose();
            Host.Reset();
        }

        /// <summary>Writes a Payloads block holding one component's body.</summary>
        private static void Block(NetworkWriter writer, byte comId, Action<NetworkWriter> body)
        {
            var inner = new NetworkWriter();
            body(inner);
            var payloads = new Payloads();
            payloads.Add(new Payload { id = comId, payload = inner.ToArray() });
            payloads.Serialize(writer);
        }

        private void SendSpawn(int prefabId, int netId)
        {
            var pub = new NetworkWriter();
            // A plain int literal picks the Int32 overload, so 120 takes four bytes and matches
            // ReadInt32 in OnPubVars.
            Block(pub, 1, w => { w.Write(120); w.Write("scout"); });
            // A second block for the same component carries the sync list: 1, 2, then the items
            // (1, 1) and (2, 2); the spawn test expects (2, 2) at marks[1].
            Block(pub, 1, w =>
            {
                w.WritePackedUInt32(1);
                w.WritePackedUInt32(2);
                w.Write(new Vector2(1, 1));
                w.Write(new Vector2(2, 2));
            });
            var pri = new NetworkWriter();
            Block(pri, 1, w => w.WritePackedUInt32(5));
            // Spawn body: prefab id, netId, position, then the public and private blocks, each
            // written whole with WriteBytesFull.
            _peer.Send(Msg.Spawn, w =>
            {
                w.WritePackedUInt32((uint)prefabId);
                w.WritePackedUInt32((uint)netId);
                w.Write(new Vector2(3, 4));
                w.WriteBytesFull(pub.ToArray());
                w.WriteBytesFull(pri.ToArray());
            });
        }

        private Probe Spawn(int netId)
        {
            SendSpawn(PrefabId, netId);
            // Object's implicit bool operator turns Find's result into the condition, so the wait
            // ends once the object exists and is not destroyed.
            LoopbackPeer.PumpUntil(() => ClientSimple.Find(netId), "spawn");
            return ClientSimple.FindNetCom<Probe>(netId);
        }

        private void SendToProbe(short msgType, int netId, Action<NetworkWriter> body)
        {
            // Every per-object message starts with the packed netId; the body writes the rest.
            _peer.Send(msgType, w => { w.WritePackedUInt32((uint)netId); body(w); });
        }

        [Fact]
        public void Connect_SetsTheConnectionAndAnRtt()
        {
            Assert.True(_client.client.isConnected);
            // The round-trip time must be known right after connecting and lie within 0 to 500.
            Assert.InRange(ClientSimple.GetRtt(), 0, 500);
        }

        [Fact]
        public void Spawn_AppliesPublicAndPrivatePayloads()
        {
            var probe = Spawn(40);

            Assert.Equal(new Vector3(3, 4, 0), ClientSimple.Find(40).transform.position);
            Assert.Equal(40, probe.netId);
            Assert.Equal(120, probe.hp);
            Assert.Equal("scout", probe.label);
            Assert.Equal(5, probe.speed);
            Assert.Equal(new Vector2(2, 2), (Vector2)probe.marks[1]);
            Assert.True(probe.spawned);
        }

        [Fact]
        public void VarUpdates_ReadOnlyTheDirtyFields()
        {
            var probe = Spawn(41);

            // Mask 1 << 2 = 4 marks only label, so only "ace" follows; in the private message,
            // mask 1 << 1 = 2 marks speed.
            SendToProbe(Msg.PubVar, 41, w => Block(w, 1, b => { b.WritePackedUInt32(1 << 2); b.Write("ace"); }));
            SendToProbe(Msg.PriVar, 41, w => Block(w, 1, b => { b.WritePackedUInt32(1 << 1); b.WritePackedUInt32(9); }));
            // Only the later private message is waited on; the earlier public one must already be
            // applied, since the checks below run without another pump.
            LoopbackPeer.PumpUntil(() => probe.speed == 9, "private vars");

            Assert.Equal("ace", probe.label);
            Assert.Equal(120, probe.hp);

            // A zero mask with no fields must change nothing; there is no effect to wait for, so
            // Settle is used instead of PumpUntil.
            SendToProbe(Msg.PubVar, 41, w => Block(w, 1, b => b.WritePackedUInt32(0)));
            LoopbackPeer.Settle();
            Assert.Equal(120, probe.hp);
        }

        [Fact]
        public void SyncList_AddRemoveUpdateClear()
        {
            var probe = Spawn(42);
            // Drops whatever the spawn logged, so only the four messages below count.
            probe.listEvents.Clear();

            // Each body holds component id 1, another 1, an index for remove and update, then the
            // item.
            SendToProbe(Msg.SyncListAdd, 42, w => { w.WritePackedUInt32(1); w.WritePackedUInt32(1); w.Write(new Vector2(9, 9)); });
            SendToProbe(Msg.SyncListRemove, 42, w => { w.WritePackedUInt32(1); w.WritePackedUInt32(1); w.WritePackedUInt32(0); });
            SendToProbe(Msg.SyncListUpdate, 42, w => { w.WritePackedUInt32(1); w.WritePackedUInt32(1); w.WritePackedUInt32(0); w.Write(new Vector2(5, 5)); });
            SendToProbe(Msg.SyncListUpdate, 42, w => { w.WritePackedUInt32(1); w.WritePackedUInt32(1); w.WritePackedUInt32(2); w.Write(new Vector2(6, 6)); });
            LoopbackPeer.PumpUntil(() => probe.listEvents.Count == 4, "list operations");

            // Trace: the spawn left (1,1) and (2,2). Add appends (9,9) at index 2. Remove 0 leaves
            // (2,2) and (9,9). Update 0 sets (5,5). Update 2, one past the last item, is expected
            // to put (6,6) at index 2.
            Assert.Equal(new[] { "add2", "remove0", "update0", "update2" }, probe.listEvents);
            Assert.Equal(new Vector2(5, 5), (Vector2)probe.marks[0]);
            Assert.Equal(new Vector2(9, 9), (Vector2)probe.marks[1]);
            Assert.Equal(new Vector2(6, 6), (Vector2)probe.marks[2]);

            SendToProbe(Msg.SyncListClear, 42, w => { w.WritePackedUInt32(1); w.WritePackedUInt32(1); });
            LoopbackPeer.PumpUntil(() => probe.marks.Count == 0, "clear");
            // The clear event follows the four logged above, so it sits at index 4.
            Assert.Equal("clear", probe.listEvents[4]);
        }

        [Fact]
        public void Authority_ThenACommandGoesBackOverThatConnection()
        {
            var probe = Spawn(43);
            // Without authority StartCommand gives null, so no command can be written.
            Assert.Null(probe.StartCommand(5));

            SendToProbe(Msg.Authority, 43, w => { });
            LoopbackPeer.PumpUntil(() => probe.authorized, "authority");
            Assert.True(probe.authority);

            // Once the Probe has authority, command 5 is written with an int body and sent by
            // FinishCommand.
            probe.StartCommand(5).Write(77);
            probe.FinishCommand();

            var reader = _peer.Receive(out var msgType);
            Assert.Equal(Msg.Rpc, msgType);
            // The command goes out as an Rpc message: netId 43, component id 1, command id 5, then
            // the int 77.
            Assert.Equal(43u, reader.ReadPackedUInt32());
            Assert.Equal(1u, reader.ReadPackedUInt32());
            Assert.Equal(5u, reader.ReadPackedUInt32());
            Assert.Equal(77, reader.ReadInt32());
        }

        [Fact]
        public void Rpc_ReachesTheRpcMethodsOfTheClassAndItsBase()
        {
            var probe = Spawn(44);

            // Both messages target component 1; id 3 reaches Probe's private RpcHit and id 4
            // reaches ProbeBase's private RpcFromBase, and each reads an Int32.
            SendToProbe(Msg.Rpc, 44, w => { w.WritePackedUInt32(1); w.WritePackedUInt32(3); w.Write(42); });
            SendToProbe(Msg.Rpc, 44, w => { w.WritePackedUInt32(1); w.WritePackedUInt32(4); w.Write(8); });
            // Waiting on the second RPC also covers the first, which was sent before it.
            LoopbackPeer.PumpUntil(() => probe.baseRpc == 8, "rpc");

            Assert.Equal(42, probe.rpcValue);
        }

        [Fact]
        public void Request_GetsItsReplyThroughMessager()
        {
            ResponseData reply = null;
            // The callback copies the reply's error, message and payload into a new ResponseData,
            // and the wait below looks for it.
            var writer = Messager.StartPost(1011, r => reply = new ResponseData { error = r.error, message = r.message, payload = r.payload });
            writer.WritePackedUInt32(12);
            Messager.FinishPost(ClientSimple.clientConnection);

            // The request goes out under its own type, 1011, led by a UInt16 id and followed by
            // the body written above.
            var request = _peer.Receive(out var msgType);
            Assert.Equal((short)1011, msgType);
            var id = request.ReadUInt16();
            Assert.Equal(12u, request.ReadPackedUInt32());

            // The Response carries the same id, then the ResponseData; with error left unset,
            // Success() is expected to be true.
            _peer.Send(Msg.Response, w => { w.Write(id); w.Write(new ResponseData { message = "joined", payload = new byte[] { 7 } }); });
            LoopbackPeer.PumpUntil(() => reply != null, "reply");

            Assert.True(reply.Success());
            Assert.Equal("joined", reply.message);
            Assert.Equal(new byte[] { 7 }, reply.payload);
        }

        [Fact]
        public void SceneSpawn_FindsTheSceneObjectAfterARestart()
        {
            // Made before the restart, so the restarted client can find it by its sceneId.
            var tower = new GameObject("Tower").AddComponent<SceneObject>();

            // Restarts the client with the connection cleared, as the constructor does, so the
            // wait below sees the new connection.
            _client.StopClient();
            ClientSimple.clientConnection = null;
            _client.StartClient();
            _peer.Accept();
            LoopbackPeer.PumpUntil(() => ClientSimple.clientConnection != null, "reconnect");
            // Scene spawn body: the sceneId in place of a prefab id, netId 49, a position, and two
            // empty payload blocks.
            _peer.Send(Msg.SceneSpawn, w =>
            {
                w.WritePackedUInt32((uint)tower.sceneId);
                w.WritePackedUInt32(49);
                w.Write(new Vector2(2, 1));
                w.WriteBytesFull(new byte[0]);
                w.WriteBytesFull(new byte[0]);
            });
            LoopbackPeer.PumpUntil(() => ClientSimple.Find(49), "the scene spawn");

            Assert.Same(tower, ClientSimple.Find(49));
        }

        [Fact]
        public void Destroy_RemovesTheObject()
        {
            var probe = Spawn(45);
            var obj = ClientSimple.Find(45);

            SendToProbe(Msg.Destroy, 45, w => { });
            // !obj uses Object's bool operator, which turns false once the object is destroyed,
            // even though the reference itself stays set.
            LoopbackPeer.PumpUntil(() => !obj, "destroy");

            Assert.True(probe.destroyed);
            Assert.Null(ClientSimple.Find(45));
        }

        [Fact]
        public void ErrorPaths_UnknownAndDuplicateIdsAreIgnored()
        {
            var probe = Spawn(46);

            // A second spawn under the same netId leaves the first object registered.
            SendSpawn(PrefabId, 46);
            // An unknown prefab spawns nothing.
            SendSpawn(99, 47);
            // Vars, RPCs and a destroy for an unknown netId are dropped.
            SendToProbe(Msg.PubVar, 48, w => Block(w, 1, b => { b.WritePackedUInt32(1 << 1); b.Write(1); }));
            SendToProbe(Msg.Rpc, 48, w => { w.WritePackedUInt32(1); w.WritePackedUInt32(3); w.Write(1); });
            SendToProbe(Msg.Destroy, 48, w => { });
            // A reply to an id nobody asked for calls nothing.
            bool called = false;
            Messager.StartPost(1018, r => called = true);
            // The id is 100 past Messager.GetMsgId(), so it is not the id of the post just
            // started.
            _peer.Send(Msg.Response, w => { w.Write((ushort)(Messager.GetMsgId() + 100)); w.Write(new ResponseData { message = "stray" }); });
            // None of these messages has an effect to wait for, so Settle lets them all run first.
            LoopbackPeer.Settle();

            // The duplicate spawn did not replace the first Probe.
            Assert.Same(probe, ClientSimple.FindNetCom<Probe>(46));
            Assert.Null(ClientSimple.Find(47));
            // hp stays 120, so the var for netId 48 (mask 1 << 1, value 1) was not applied to this
            // Probe; rpcValue staying 0 shows the same for the RPC.
            Assert.Equal(120, probe.hp);
            Assert.Equal(0, probe.rpcValue);
            Assert.False(called);
        }
    }
}
