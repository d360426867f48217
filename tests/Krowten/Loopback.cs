using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Krowten;
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvviDor.Tests
{
    /// <summary>
    /// The server end of one battle connection on loopback: it writes with the stand-in's
    /// NetworkWriter and reads the frames the client sends.
    /// </summary>
    public sealed class LoopbackPeer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient _socket;
        private NetworkStream _stream;

        public LoopbackPeer() { _listener.Start(); }

        public int port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Accept()
        {
            var accept = _listener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(5000), "the client did not connect");
            _socket?.Close();
            _socket = accept.Result;
            _stream = _socket.GetStream();
            _stream.ReadTimeout = 5000;
        }

        public void Send(short msgType, Action<NetworkWriter> body)
        {
            var writer = new NetworkWriter();
            writer.StartMessage(msgType);
            body(writer);
            writer.FinishMessage();
            var bytes = writer.ToArray();
            _stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Reads one message: [u16 body length][i16 type][body]; the transport's pings are passed over.</summary>
        public NetworkReader Receive(out short msgType)
        {
            var head = ReadExactly(4);
            msgType = BitConverter.ToInt16(head, 2);
            var body = ReadExactly(BitConverter.ToUInt16(head, 0));
            return msgType == NetworkTransport.PingMsgType ? Receive(out msgType) : new NetworkReader(body);
        }

        private byte[] ReadExactly(int count)
        {
            var bytes = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = _stream.Read(bytes, read, count - read);
                if (n <= 0) throw new InvalidOperationException("peer closed");
                read += n;
            }
            return bytes;
        }

        public void Dispose()
        {
            _socket?.Close();
            _listener.Stop();
        }

        /// <summary>Runs frames until the condition holds, failing after five seconds.</summary>
        public static void PumpUntil(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out waiting for " + what);
                Host.Frame();
                Thread.Sleep(1);
            }
        }

        /// <summary>Runs a few frames so that nothing more is pending.</summary>
        public static void Settle()
        {
            for (int i = 0; i < 20; ++i) { Host.Frame(); Thread.Sleep(2); }
        }
    }
}
