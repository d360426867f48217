/*
 * Keeps one TCP connection to the server, frames outgoing messages with MsgPacker and splits
 * incoming bytes back into opcode and payload pairs. Connecting and receiving run on socket
 * callbacks. Each decoded message goes to a handler registered here for its opcode, or else to the
 * game controller, both queued on ThreadDispatcher. Sends made while disconnected or connecting
 * can be queued on onConnected and run once a connect succeeds. A lost connection triggers a
 * loading notice and a reboot of the scene controller. The static methods forward to the shared
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Google.Protobuf;
using UnityEngine;
using EvviDor.Shared.Tool;
using EvviDor.UI;
using Fennono;
using Timer = System.Timers.Timer;

namespace EvviDor.Client
{
    public class MasterClient
    {

        public static MasterClient instance = new MasterClient();

        private int _port;
        private string _address;
       
        private Socket _clientSocket;
        private MsgPacker _msgReader = new MsgPacker();

        /// <summary>
        /// Each receive reads at most 1024 bytes here, and they are copied into the packer's ring
        /// buffer before messages are read out of it.
        /// </summary>
        private readonly byte[] _buffer = new byte[1024];
        private AsyncCallback _callback;

        /// <summary>
        /// Handlers keyed by opcode; messages without an entry go to
        /// GameController.Instance.HandlerResponse.
        /// </summary>
        private Dictionary<int, MsHandler> _handlers = new Dictionary<int, MsHandler>();
        
        public int serverPort;
        public string serverAddress;

        /// <summary>
        /// Holds sends queued while the connection is down; it is cleared each time it is taken to
        /// run.
        /// </summary>
        private event Action onConnected;
        // Taken to queue a send while connecting and to run the queue once connected.
        private readonly object _queueLock = new object();
        /// <summary>
        /// While this is true, SendRequest sends nothing; with retry set, it queues the request to
        /// run after the connect.
        /// </summary>
        private bool _isConnecting = false;

        /// <summary>
        /// Stores the target, so the parameterless overload used by later reconnects knows where to
        /// connect.
        /// </summary>
        public void StartClient(string address, int port)
        {
            serverAddress = address;
            serverPort = port;
            StartClient();
        }
        public void StartClient()
        {
            try
            {
                _isConnecting = true;
                _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _clientSocket.BeginConnect(serverAddress, serverPort, OnConnected, null);
            }
            catch (Exception e)
            {
                // No connect is under way, so the next send tries again.
                _isConnecting = false;
                Debug.LogWarning("无法连接到服务器，请检查网络:" + e.Message);
            }
        }
        public void StopClient()
        {
            if (_clientSocket != null && _clientSocket.Connected)
                _clientSocket.Close();
        }

        private void OnConnected(IAsyncResult result)
        {
            _isConnecting = false;
            // If EndConnect does not throw on this path, a fresh connect is started.
            if (!result.IsCompleted || !(_clientSocket.Connected))
            {
                // EndConnect on a failed attempt throws; the failure is logged and the next send
                // reconnects.
                try
                {
                    _clientSocket.EndConnect(result);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("无法连接到服务器，请检查网络:" + e.Message);
                    return;
                }
                StartClient();
                Debug.LogWarning("重新连接");
                return;
            }
            Debug.Log("连接TCP服务器成功");
            _callback = new AsyncCallback(ReceiveCallback);
            _clientSocket.EndConnect(result);
            _clientSocket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, _callback, _clientSocket);
            // The queue is taken and cleared under the lock but run outside it; each queued call
            // goes through SendRequest again.
            Action queued;
            lock (_queueLock)
            {
                queued = onConnected;
                onConnected = null;
            }
            if (queued != null)
            {
                queued();
            }
        }

        private void OnApplicationQuit()
        {
            StopClient();
        }


        private void ReceiveCallback(IAsyncResult result)
        {
            // A socket that StartClient has replaced since (a new GameController after a restart)
            // is closed, and what it received is dropped.
            if (result.AsyncState != _clientSocket)
            {
                ((Socket)result.AsyncState).Close();
                return;
            }

            try
            {
                int readCount = _clientSocket.EndReceive(result);
                // Nothing read: the server closed the connection, which is lost like any other.
                if (readCount == 0)
                {
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
                try
                {
                    // A failing handler or malformed message is logged here, and the receive loop
                    // goes on with the next read.
                    _msgReader.WriteRingBuffer(_buffer, 0, readCount);
                    int opCode;
                    byte[] data;
                    while (_msgReader.Read(out opCode, out data))
                    {
                        InvokeHandler(opCode, data);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Handler Error:" + e.Message);
                }
                _clientSocket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, _callback, _clientSocket);

            }
            catch (Exception e)
            {
                Debug.LogError("连接异常:" + e.Message);
                // The disconnect handling is queued on ThreadDispatcher, since this runs on a
                // socket callback.
                Singleton<ThreadDispatcher>.instance.AddCall(OnDisconnect);
                StopClient();
            }
            
        }

        private void OnDisconnect()
        {
            Muhammad.Loading("MCClose",5, "连接断开");
            Singleton<SceneController>.instance.Reboot();
        }

        /// <summary>
        /// Serializes the protobuf message to bytes and sends it through the byte overload.
        /// </summary>
        public bool SendRequest<T>(EMsgType opCode, T data, bool retry = true) where T : IMessage<T>
        {
            return SendRequest(opCode, data.ToByteArray(), retry);
        }

        /// <summary>
        /// Returns true only when the bytes were handed to the socket; offline, nothing is sent or
        /// queued. With retry set, a send that cannot go now is queued to run once a connect
        /// succeeds. The queued call retries again if the link is still down.
        /// </summary>
        public bool SendRequest(EMsgType opCode, byte[] data, bool retry = true)
        {
            if (Test.offline)
            {
                return false;
            }
            if (_isConnecting)
            {
                Muhammad.Notice("重新连接中");
                if (retry)
                {
                    lock (_queueLock)
                    {
                        // The connect may have finished and run its queue meanwhile: then it is sent now.
                        if (!_isConnecting)
                        {
                            return SendRequest(opCode, data);
                        }
                        onConnected += () => SendRequest(opCode, data);
                    }
                }
                return false;
            }
            // A dropped or never-opened socket starts a new connect here, so the next send after a
            // failure reconnects.
            if (_clientSocket == null || !_clientSocket.Connected)
            {
                Debug.LogError("连接异常");
                Muhammad.Notice("连接异常");
                if (retry)
                {
                    onConnected += () => SendRequest(opCode, data);
                }
                StartClient();
                return false;
            }
            // The opcode is narrowed to short for the packet header.
            _clientSocket.Send(MsgPacker.PackData((short)opCode, data));
            return true;
        }

        /// <summary>
        /// A handler whose host has been destroyed is removed on first use, and the message is
        /// dropped.
        /// </summary>
        private void InvokeHandler(int opCode, byte[] data)
        {
            MsHandler invoker;
            if (_handlers.TryGetValue(opCode, out invoker))
            {
                if (!invoker.IsAlive())
                {
                    _handlers.Remove(opCode);
                    return;
                }
                ThreadDispatcher.Add(() => invoker.handler(data));
            }
            else
            {
                ThreadDispatcher.Add(() => GameController.Instance.HandlerResponse((EMsgType)opCode, data));
            }
        }

        public void RegisterHandler(EMsgType msg, MsHandler handler)
        {
            if (_handlers.ContainsKey((int) msg))
            {
                Debug.LogWarning("replace MsHandler:"+msg);
            }
            _handlers[(int) msg] = handler;
        }
        public void RemoveHandler(EMsgType msg)
        {
            _handlers.Remove((int) msg);
        }

        // statics

        public static void Register(EMsgType msg, MsHandler handler)
        {
            instance.RegisterHandler(msg, handler);
        }

        public static void UnRegister(EMsgType msg)
        {
            instance.RemoveHandler(msg);
        }
        public static void Send<T>(EMsgType opCode, T data, bool retry = true) where T : IMessage<T>
        {
            instance.SendRequest(opCode, data,retry);
        }

    }
}
