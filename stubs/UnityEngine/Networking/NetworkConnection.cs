// Stand-in for Unity's UNET NetworkConnection: the client's end of one TCP stream; sends finished writers whole.
using System;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        static int s_NextId;

        public int connectionId;
        public string address;
        /// <summary>Set on the main thread when the Connect message is raised, cleared on disconnect.</summary>
        public bool isConnected;

        volatile TcpClient _tcp;
        /// <summary>True once Disconnect has been raised or the client let the connection go: later events are dropped.</summary>
        internal volatile bool ended;
        readonly object _sendLock = new object();
        readonly object _stateLock = new object();
        float _maxDelay;

        internal NetworkConnection(string address)
        {
            connectionId = Interlocked.Increment(ref s_NextId);
            this.address = address;
        }

        /// <summary>Held only: every send goes out at once (no Nagle).</summary>
        public void SetMaxDelay(float seconds) { _maxDelay = seconds; }

        /// <summary>Sends writer.ToArray() on the stream; channels 0 and 1 share it.</summary>
        public bool SendWriter(NetworkWriter writer, int channelId)
        {
            if (channelId < 0 || channelId > 1)
            {
                Debug.LogError("Invalid channelId " + channelId + " for " + this);
                return false;
            }
            var client = _tcp;
            if (!isConnected || client == null)
                return false;
            var bytes = writer.ToArray();
            try
            {
                lock (_sendLock)
                    client.GetStream().Write(bytes, 0, bytes.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Socket thread: hands over the connected socket, or closes it if the connection has already ended.</summary>
        internal bool Attach(TcpClient client)
        {
            bool open;
            lock (_stateLock)
            {
                open = !ended;
                if (open)
                    _tcp = client;
            }
            if (!open)
                client.Close();
            return open;
        }

        /// <summary>Main thread: ends the connection and closes its socket; the socket thread then stops.</summary>
        internal void End()
        {
            isConnected = false;
            TcpClient client;
            lock (_stateLock)
            {
                ended = true;
                client = _tcp;
                _tcp = null;
            }
            client?.Close();
        }

        public override string ToString()
        {
            return "connection(" + connectionId + ") " + address;
        }
    }
}
