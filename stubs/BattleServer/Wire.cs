// Stand-in for the battle server's message writers: the Krowten object protocol and the game messages, in the
// layouts that the client's readers take (shared/catalogue/krowten.md section 9, checked against the client code).
using System;
using System.Collections.Generic;
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;
using GameMsg = EvviDor.Shared.Type.Msg;

namespace EvviDor.Stubs.Battle
{
    public static class Wire
    {
        /// <summary>1015: i32 mode, pu playerCount (BattleInfoMessage.Deserialize).</summary>
        public static byte[] BattleInfo(GameMode mode, int playerCount)
        {
            var w = new NetworkWriter();
            w.StartMessage(GameMsg.BattleInfo);
            w.Write((int)mode);
            w.WritePackedUInt32((uint)playerCount);
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>57: u16 reqId, ResponseData{u8 error, str message, bytes payload} (Messager.OnResponse).</summary>
        public static byte[] Response(ushort requestId, byte error, string message, byte[] payload)
        {
            var w = new NetworkWriter();
            w.StartMessage(Krowten.Core.Msg.Response);
            w.Write(requestId);
            w.Write(new ResponseData { error = error, message = message, payload = payload });
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>1014: u8 GameState (BattleController.OnGameState).</summary>
        public static byte[] GameState(Shared.Type.GameState state)
        {
            var w = new NetworkWriter();
            w.StartMessage(GameMsg.GameState);
            w.Write((byte)state);
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>1004: f32 time (BattleClient.OnTimeMessage; the HUD counts it down: the battle's time left).</summary>
        public static byte[] Time(float time)
        {
            var w = new NetworkWriter();
            w.StartMessage(GameMsg.SyncTime);
            w.Write(time);
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>
        /// 52: pu spawnId, pu netId, v2 position, bytes payload1, bytes payload2 (SpawnMessage.Deserialize).
        /// payload1 = VARS(init, public) then LISTS; payload2 = VARS(init, private) or empty (ClientObject.OnSpawnPayload).
        /// </summary>
        public static byte[] Spawn(int spawnId, int netId, Vector2 position, byte[] payload1, byte[] payload2)
        {
            var w = new NetworkWriter();
            w.StartMessage(Krowten.Core.Msg.Spawn);
            w.WritePackedUInt32((uint)spawnId);
            w.WritePackedUInt32((uint)netId);
            w.Write(position);
            w.WriteBytesFull(payload1);
            w.WriteBytesFull(payload2);
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>54 Authority / 55 Destroy: pu netId (Krowten.Extension.ReadObject).</summary>
        public static byte[] ObjectOnly(short msgType, int netId)
        {
            var w = new NetworkWriter();
            w.StartMessage(msgType);
            w.WritePackedUInt32((uint)netId);
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>51 PubVars / 50 PriVars: pu netId, then VARS(update): u8 n × {u8 compId, bytes{pu mask, fields}}.</summary>
        public static byte[] Vars(short msgType, int netId, Payloads vars)
        {
            var w = new NetworkWriter();
            w.StartMessage(msgType);
            w.WritePackedUInt32((uint)netId);
            w.Write(vars);
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>
        /// 1007: pu netId, v2 pos, i8 dx, i8 dy (×0.01), and f32 time (the last input applied) only for the client
        /// with authority over that object (CharacterBehaviour.OnSyncPosition).
        /// </summary>
        public static byte[] Position(int netId, Vector2 position, Vector2 facing, float? inputTime)
        {
            var w = new NetworkWriter();
            w.StartMessage(GameMsg.Position);
            w.WritePackedUInt32((uint)netId);
            w.Write(position);
            w.Write(Clamp(facing.x).ToSbyte());
            w.Write(Clamp(facing.y).ToSbyte());
            if (inputTime.HasValue)
                w.Write(inputTime.Value);
            w.FinishMessage();
            return w.ToArray();
        }

        /// <summary>56 Rpc: pu netId, pu compId, pu rpcCode, then the args (ClientSimple.OnRpcMessage).</summary>
        public static byte[] Rpc(int netId, byte componentId, int code, Action<NetworkWriter> args)
        {
            var w = new NetworkWriter();
            w.StartMessage(Krowten.Core.Msg.Rpc);
            w.WritePackedUInt32((uint)netId);
            w.WritePackedUInt32(componentId);
            w.WritePackedUInt32((uint)code);
            args?.Invoke(w);
            w.FinishMessage();
            return w.ToArray();
        }

        static float Clamp(float v) => Math.Max(-1.27f, Math.Min(1.27f, v));

        /// <summary>A Payloads block (u8 count × {u8 id, bytes}) as bytes.</summary>
        public static byte[] Block(Payloads block)
        {
            var w = new NetworkWriter();
            w.Write(block);
            return w.ToArray();
        }

        /// <summary>One body built by a writer callback, as a Payload entry.</summary>
        public static Payload Entry(byte componentId, Action<NetworkWriter> write)
        {
            var w = new NetworkWriter();
            write(w);
            return new Payload { id = componentId, payload = w.ToArray() };
        }

        public static Payloads Payloads(IEnumerable<Payload> entries)
        {
            var p = new Payloads();
            foreach (var e in entries)
                p.Add(e);
            return p;
        }
    }
}
