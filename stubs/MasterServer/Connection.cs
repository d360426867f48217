// Stand-in for the master server's link to one client: reads MsgPacker frames (4-byte little-endian length L = 2 + N,
// 2-byte opcode, N bytes of protobuf) on its own thread and writes replies in the same framing.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using Fennono;

namespace EvviDor.Stubs
{
    public class Connection
    {
        // MsgPacker's bounds: a frame must fit in the client's 20480-byte ring buffer.
        private const int MaxLength = 20480 - 4;

        public readonly int id;
        /// The account logged in on this link, null before login and after logout.
        public Account account;

        private readonly MasterServer _server;
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly object _sendLock = new object();

        public Connection(MasterServer server, TcpClient client, int id)
        {
            _server = server;
            _client = client;
            _stream = client.GetStream();
            this.id = id;
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true, Name = "master #" + id }.Start();
        }

        private void Run()
        {
            var header = new byte[6];
            try
            {
                while (ReadExactly(header))
                {
                    var length = BinaryPrimitives.ReadInt32LittleEndian(header);
                    if (length < 2 || length > MaxLength)
                        throw new InvalidDataException("bad frame length " + length);
                    var body = new byte[length - 2];
                    if (!ReadExactly(body))
                        break;
                    _server.Dispatch(this, (EMsgType)BinaryPrimitives.ReadInt16LittleEndian(header.AsSpan(4)), body);
                }
            }
            catch (InvalidDataException e)
            {
                Console.WriteLine("[#" + id + "] " + e.Message);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                // The client went away.
            }
            Close();
            _server.Closed(this);
        }

        private bool ReadExactly(byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var n = _stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        public void Send(EMsgType opCode, IMessage message)
        {
            var frame = EvviDor.Client.MsgPacker.PackData((short)opCode, message.ToByteArray());
            try
            {
                lock (_sendLock)
                    _stream.Write(frame, 0, frame.Length);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Close();
            }
        }

        public void Close()
        {
            _client.Close();
        }
    }
}
