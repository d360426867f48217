// Stand-in for Unity's UNET NetworkClient: TCP to the battle server; each received message is handed to its handler on the main thread through Host.Post.
// The round-trip time is measured over the running connection by the transport's ping (NetworkTransport).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        // Touched on the main thread only; the socket thread reaches game code through Host.Post alone.
        readonly Dictionary<short, NetworkMessageDelegate> _handlers = new Dictionary<short, NetworkMessageDelegate>();
        NetworkConnection _connection;
        volatile float _rtt;
        readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>Held only: the local port is left to the system.</summary>
        public int hostPort { get; set; }

        public NetworkConnection connection { get { return _connection; } }
        public bool isConnected { get { return _connection != null && _connection.isConnected; } }

        /// <summary>Any config, null too, gives channels 0 (reliable) and 1 (unreliable), both on the one TCP stream.</summary>
        public bool Configure(ConnectionConfig config, int maxConnections) { return true; }

        /// <summary>One handler per type; a later registration replaces it and takes effect at once.</summary>
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { _handlers[msgType] = handler; }

        /// <summary>The round-trip time in ms (at least 1 once connected): the TCP connect's, then each ping's echo moves it an
        /// eighth of the way to that ping's.</summary>
        public int GetRTT() { return (int)Math.Ceiling(_rtt); }

        public bool SendWriter(NetworkWriter writer, int channelId)
        {
            return _connection != null && _connection.SendWriter(writer, channelId);
        }

        /// <summary>Same as Connect: no latency or loss is simulated.</summary>
        public void ConnectWithSimulator(string serverIp, int serverPort, int latency, float packetLoss)
        {
            Connect(serverIp, serverPort);
        }

        /// <summary>Connects on a background thread (a DNS name or an IP); raises Connect, or Error then Disconnect, on the main thread.</summary>
        public void Connect(string serverIp, int serverPort)
        {
            if (_connection != null)
                Disconnect();
            var conn = new NetworkConnection(serverIp);
            _connection = conn;
            new Thread(() => Run(conn, serverIp, serverPort)) { IsBackground = true, Name = "NetworkClient " + conn }.Start();
        }

        /// <summary>Closes the connection; no Disconnect message is raised, as in Unity.</summary>
        public void Disconnect()
        {
            var conn = _connection;
            _connection = null;
            if (conn != null)
                conn.End();
        }

        public void Shutdown()
        {
            Disconnect();
            _handlers.Clear();
        }

        // Socket thread: connect, then read [u16 body length][i16 msgType][body] until the stream ends.
        void Run(NetworkConnection conn, string serverIp, int serverPort)
        {
            var tcp = new TcpClient { NoDelay = true };
            var watch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                tcp.Connect(serverIp, serverPort);
            }
            catch (Exception e)
            {
                tcp.Close();
                var error = e is SocketException se && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData)
                    ? NetworkError.DNSFailure : NetworkError.Timeout;
                Host.Post(() => OnConnectFailed(conn, error));
                return;
            }
            _rtt = Math.Max(1, (int)watch.ElapsedMilliseconds);
            if (!conn.Attach(tcp))
                return; // Disconnect was called while connecting.
            Host.Post(() => OnConnected(conn));
            new Thread(() => Ping(conn)) { IsBackground = true, Name = "NetworkClient ping " + conn }.Start();

            try
            {
                var stream = tcp.GetStream();
                var head = new byte[4];
                while (true)
                {
                    stream.ReadExactly(head, 0, 4);
                    int length = BinaryPrimitives.ReadUInt16LittleEndian(head);
                    short msgType = BinaryPrimitives.ReadInt16LittleEndian(head.AsSpan(2));
                    var body = new byte[length];
                    stream.ReadExactly(body, 0, length);
                    if (msgType == NetworkTransport.PingMsgType)
                        _rtt += ((int)_clock.ElapsedMilliseconds - BinaryPrimitives.ReadInt32LittleEndian(body) - _rtt) / 8;
                    else
                        Host.Post(() => OnData(conn, msgType, body));
                }
            }
            catch (Exception)
            {
                Host.Post(() => OnLost(conn));
            }
        }

        // Ping thread: a ping with the clock every PingInterval until the connection ends (none goes before Connect is raised).
        void Ping(NetworkConnection conn)
        {
            while (!conn.ended)
            {
                Thread.Sleep(NetworkTransport.PingInterval);
                var writer = new NetworkWriter();
                writer.StartMessage(NetworkTransport.PingMsgType);
                writer.Write((int)_clock.ElapsedMilliseconds);
                writer.FinishMessage();
                conn.SendWriter(writer, 0);
            }
        }

        bool Live(NetworkConnection conn) { return _connection == conn && !conn.ended; }

        void OnConnected(NetworkConnection conn)
        {
            if (!Live(conn))
                return;
            conn.isConnected = true;
            Raise(conn, MsgType.Connect, Array.Empty<byte>());
        }

        void OnConnectFailed(NetworkConnection conn, NetworkError error)
        {
            if (!Live(conn))
                return;
            var writer = new NetworkWriter();
            writer.Write(new ErrorMessage { errorCode = (int)error });
            Raise(conn, MsgType.Error, writer.ToArray());
            OnLost(conn);
        }

        void OnLost(NetworkConnection conn)
        {
            if (!Live(conn))
                return;
            conn.End();
            Raise(conn, MsgType.Disconnect, Array.Empty<byte>());
        }

        void OnData(NetworkConnection conn, short msgType, byte[] body)
        {
            if (!Live(conn))
                return;
            if (!_handlers.ContainsKey(msgType))
            {
                Debug.LogError("Unknown message ID " + msgType + " connId:" + conn.connectionId);
                return;
            }
            Raise(conn, msgType, body);
        }

        // System messages without a handler are dropped silently, as in Unity.
        void Raise(NetworkConnection conn, short msgType, byte[] body)
        {
            NetworkMessageDelegate handler;
            if (_handlers.TryGetValue(msgType, out handler))
                handler(new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader(body), channelId = 0 });
        }
    }
}
