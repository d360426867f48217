/*
 * Request/response messaging over UNet connections. A request registers its handler under a fresh
 * ushort id, then writes msgType, the id and the body into one shared writer and sends it
 * reliably. The receiver answers with Msg.Response carrying the same id and a ResponseData.
 * OnResponse looks the id up, runs the handler once and drops the entry. The Send and Return
 * extensions only forward to Request and Response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Krowten.Core
{
    public static partial class Messager
    {
        /// <summary>
        /// Shared by every send method, so a StartPost must be finished with FinishPost before any
        /// other method here writes again.
        /// </summary>
        private static NetworkWriter _writer = new NetworkWriter();
		private static Dictionary<ushort, MessageInfo> _responses = new Dictionary<ushort, MessageInfo>();
		/// <summary>
		/// One instance reused for every reply; a handler that keeps it sees it overwritten by the
		/// next response.
		/// </summary>
		private static ResponseData _respdata = new ResponseData();


        private static ushort msgId;


        public static ushort GetMsgId()
        {
            ushort result = msgId;
            // The ushort cast wraps, so after 65535 the next id is 0 and ids repeat every 65536
            // requests.
            msgId = (ushort)(msgId + 1);

            return result;
        }


        private static ushort RegisterMessage(Action<ResponseData> handler)
        {
            ushort id = GetMsgId();
            // The indexer replaces any pending entry with the same id; timeout stays 0, which
            // IsTimeout treats as no limit.
            _responses[id] = new MessageInfo() { startTime = Time.time, handler = handler };

            return id;
        }


        public static void Request(NetworkConnection conn,
                                    short msgType,
                                    MessageBase content,
                                    Action<ResponseData> handler)
        {
            ushort id = RegisterMessage(handler);

            // Requests go out under their own msgType followed by the id, which the reply carries back.
            _writer.StartMessage(msgType);
			_writer.Write(id);
            _writer.Write(content);
            _writer.FinishMessage();

            conn.SendWriter(_writer, Channel.Reliable);
        }


        public static void Request(NetworkConnection conn,
                                    short msgType,
                                    byte[] bytes,
                                    Action<ResponseData> handler)
        {
            ushort id = RegisterMessage(handler);
            
            _writer.StartMessage(msgType);
			_writer.Write(id);
            // WriteBytesFull prefixes the length, which the receiver reads back with
            // ReadBytesAndSize.
            _writer.WriteBytesFull(bytes);
            _writer.FinishMessage();
            
            conn.SendWriter(_writer, Channel.Reliable);
        }

        /// <summary>
        /// Leaves the message open: the caller writes the body into the returned writer, then calls
        /// FinishPost.
        /// </summary>
        public static NetworkWriter StartPost(short msgType, Action<ResponseData> handler)
        {
            ushort id = RegisterMessage(handler);
            
            _writer.StartMessage(msgType);
			_writer.Write(id);

            return _writer;
        }


        public static void FinishPost(NetworkConnection conn)
        {
            _writer.FinishMessage();
            
            conn.SendWriter(_writer, Channel.Reliable);
        }


        public static void Response(NetworkConnection conn, ushort id, ResponseData data)
        {
            _writer.StartMessage(Msg.Response);
            _writer.Write(id);
            _writer.Write(data);
            _writer.FinishMessage();

            conn.SendWriter(_writer, Channel.Reliable);
        }


        public static void Response(NetworkConnection conn, ushort id, byte error = 0, string msg = null)
        {
            Response(conn, id, new ResponseData() { message = msg, error = error });
        }


        public static void Response(NetworkMessage netMsg, byte error = 0, string msg = null)
        {
            // Reads the request id from the reader's current position, so this must run before any
            // of the request body is read.
            ushort idMsg = netMsg.reader.ReadUInt16();
            Response(netMsg.conn, idMsg, new ResponseData() { message = msg, error = error });
        }


        public static void OnResponse(NetworkMessage netMsg)
        {
			MessageInfo message;
			ushort id = netMsg.reader.ReadUInt16();
            // Ids with no pending entry are ignored, including replies whose entry was already
            // removed.
            if (_responses.TryGetValue(id, out message))
            {
				// A late reply is dropped along with its entry, and the handler is not called.
				if (message.IsTimeout())
                    _responses.Remove(id);
                else
				{
					netMsg.ReadMessage<ResponseData>(_respdata);
					
					message.handler(_respdata);

					// Removed only after the handler returns, so if the handler throws the entry
					// stays registered.
					_responses.Remove(id);
				}
            }
        }
    }


    public static partial class Messager
    {
        public static void Send(this NetworkConnection conn,
                                short msgType,
                                MessageBase msg,
                                Action<ResponseData> response)
        {
            Request(conn, msgType, msg, response);
        }


        public static void Send(this NetworkConnection conn,
                                short msgType,
                                byte[] bytes,
                                Action<ResponseData> response)
        {
            Request(conn, msgType, bytes, response);
        }


        public static void Send(this NetworkConnection conn,
                                short msgType,
                                NetworkWriter writer,
                                Action<ResponseData> response)
        {
            // Sends the writer's bytes as one length-prefixed block inside a new request, not as a
            // message of their own.
            Request(conn, msgType, writer.ToArray(), response);
        }


        public static void Return(this NetworkConnection conn, ushort id, byte error = 0, string msg = null)
        {
            Response(conn, id, error, msg);
        }


        public static void Return(this NetworkMessage netMsg, byte error = 0, string msg = null)
        {
            Response(netMsg, error, msg);
        }
    }
}
