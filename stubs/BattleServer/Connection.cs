// Stand-in for the battle server's side of one client's TCP stream: reads [u16 body length][i16 msgType][body]
// frames (the UNET stand-in's framing) and sends finished NetworkWriter messages whole; the transport's pings go
// straight back, as UNET's transport answers them.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking;

namespace EvviDor.Stubs.Battle
{
    public sealed class Connection
    {
        static int s_nextId;

        public readonly int id = Interlocked.Increment(ref s_nextId);
        readonly TcpClient _tcp;
        readonly NetworkStream _stream;
        readonly object _sendLock = new object();
        volatile bool _closed;

        public string address { get; }
        public bool closed => _closed;

        internal Connection(TcpClient tcp)
        {
            _tcp = tcp;
            _tcp.NoDelay = true;
            _stream = tcp.GetStream();
            address = tcp.Client.RemoteEndPoint?.ToString() ?? "?";
        }

        /// <summary>Socket thread: hands each frame but pings to onMessage until the stream ends, then calls onClosed once.</summary>
        internal void Run(Action<Connection, short, byte[]> onMessage, Action<Connection> onClosed)
        {
            try
            {
                var head = new byte[4];
                while (true)
                {
                    _stream.ReadExactly(head, 0, 4);
                    int length = BinaryPrimitives.ReadUInt16LittleEndian(head);
                    short msgType = BinaryPrimitives.ReadInt16LittleEndian(head.AsSpan(2));
                    var body = new byte[length];
                    _stream.ReadExactly(body, 0, length);
                    if (msgType == NetworkTransport.PingMsgType)
                        Send([.. head, .. body]);
                    else
                        onMessage(this, msgType, body);
                }
            }
            catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException || e is SocketException)
            {
            }
            Close();
            onClosed(this);
        }

        /// <summary>Sends the writer's finished message (StartMessage ... FinishMessage); false once the stream is gone.</summary>
        public bool Send(NetworkWriter writer)
        {
            return Send(writer.ToArray());
        }

        public bool Send(byte[] frame)
        {
            if (_closed)
                return false;
            try
            {
                lock (_sendLock)
                    _stream.Write(frame, 0, frame.Length);
                return true;
            }
            catch (Exception)
            {
                Close();
                return false;
            }
        }

        public void Close()
        {
            _closed = true;
            try { _tcp.Close(); } catch (Exception) { }
        }

        public override string ToString() => "conn " + id + " (" + address + ")";
    }
}
