/*
 * Joins a battle as a second player over a raw TCP socket and then sends that player's inputs. The
 * constructor sends a join request holding the uid and reads frames, dropping all but the first
 * Response; that reply's payload gives the netId that every Input message starts with. Read takes
 * one frame: a 4-byte head, then the body it announces.
 */
using System;
using System.Net.Sockets;
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;

namespace EvviDor.Tests
{
    /// Another player's client on the wire: joins with that uid and sends move inputs as PlayerBehaviour does.
    internal sealed class OtherClient : IDisposable
    {
        /// <summary>
        /// This initializer opens the connection before the constructor body runs, so the static
        /// Port must be set before any OtherClient is made.
        /// </summary>
        readonly TcpClient tcp = new TcpClient("127.0.0.1", Port);
        public static int Port;
        public int netId;

        public OtherClient(int uid)
        {
            var w = new NetworkWriter();
            w.StartMessage(EvviDor.Shared.Type.Msg.JoinBattle);
            // This ushort sits ahead of the uid, in the place of a request id; the reply's id is
            // skipped below, so its value is not checked.
            w.Write((ushort)0);
            w.WritePackedUInt32((uint)uid);
            w.FinishMessage();
            Send(w);
            // The reply (57) carries the character's netId.
            for (var frame = Read(); ; frame = Read())
                if (frame.type == Krowten.Core.Msg.Response)
                {
                    var r = new NetworkReader(frame.body);
                    // Skips the request id that a Response frame puts before its ResponseData.
                    r.ReadUInt16();
                    var reply = new ResponseData();
                    reply.Deserialize(r);
                    netId = (int)new NetworkReader(reply.payload).ReadPackedUInt32();
                    return;
                }
        }

        public void Move(sbyte x, sbyte y, float time) => Input(x, y, 0, 0, 0, time);

        /// 1008: pu netId, i8 x1 y1 x2 y2 (x0.01), u8 ops, f32 time, v2 predictPosition.
        public void Input(sbyte x1, sbyte y1, sbyte x2, sbyte y2, byte op, float time)
        {
            var w = new NetworkWriter();
            w.StartMessage(EvviDor.Shared.Type.Msg.Input);
            w.WritePackedUInt32((uint)netId);
            w.Write(x1); w.Write(y1); w.Write(x2); w.Write(y2);
            w.Write(op);
            w.Write(time);
            // The predicted position is always sent as zero.
            w.Write(Vector2.zero);
            w.FinishMessage();
            Send(w);
        }

        public void Send(NetworkWriter w) { var bytes = w.ToArray(); tcp.GetStream().Write(bytes, 0, bytes.Length); }

        public (short type, byte[] body) Read()
        {
            var head = new byte[4];
            tcp.GetStream().ReadExactly(head);
            // The head holds the body length as a UInt16 at offset 0 and the type as an Int16 at
            // offset 2, both read in the machine's byte order. ReadExactly blocks until every byte
            // arrives and throws if the stream ends first.
            var body = new byte[BitConverter.ToUInt16(head, 0)];
            tcp.GetStream().ReadExactly(body);
            return (BitConverter.ToInt16(head, 2), body);
        }

        public void Dispose() => tcp.Close();
    }
}
