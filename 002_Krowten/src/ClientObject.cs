/*
 * Holds the NetBehaviour components under one networked object and indexes them by id. It routes
 * incoming var, sync list, authority, spawn and destroy events to them, and builds outgoing
 * command messages. The behaviour array and id table are filled lazily on first use and then
 * cached, so components added afterwards are not picked up. An object has authority once
 * StartAuthority stores a connection, and commands are written and sent only when localAuthority
 * is also set. StartCommand and FinishCommand share one writer, so each command must be finished
 * before the next starts.
 */
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

namespace Krowten
{
    public class ClientObject : NetObject
    {
        /// <summary>
        /// Must be set for StartAuthority to accept a connection and for commands to be written.
        /// </summary>
        public bool localAuthority = false;
        NetBehaviour[] _behvrs;
        /// <summary>
        /// Built together with _behvrs by SearchBehaviours; if two behaviours share an id, the
        /// later one in child order wins.
        /// </summary>
        Dictionary<int, NetBehaviour> _behvrsTable;
        Payloads _payloads = new Payloads();
        NetworkWriter _commander = new NetworkWriter();

        public NetBehaviour[] behaviours
        {
            get
            {
                if (_behvrs == null)
                    SearchBehaviours();

                return _behvrs;
            }
        }

        void SearchBehaviours()
        {
            _behvrsTable = new Dictionary<int, NetBehaviour>();
            // The fallback keeps the array non-null, so later loops over behaviours are not
            // guarded.
            _behvrs = GetComponentsInChildren<NetBehaviour>() ?? new NetBehaviour[0];
            for (int i = 0; i < _behvrs.Length; ++i )
            {
                var behvr = _behvrs[i];
                _behvrsTable[behvr.id] = behvr;
            }
        }

        public void AddBehaviour(NetBehaviour behvr)
        {
        }

        /// <summary>
        /// True exactly when StartAuthority has stored a connection.
        /// </summary>
        public override bool authority
        {
            get
            {
                return conn != null;
            }
        }

        /// <summary>
        /// Every payload holds vars first. Only the initial public spawn payload is followed by
        /// sync list data in the same reader; the private one holds vars alone.
        /// </summary>
        internal void OnSpawnPayload(NetworkReader reader, bool init, bool pubvar)
        {
            // Every payload starts with var data; the caller's flags say whether a sync list block
            // follows in the same reader.
            OnSyncVars(reader, init, pubvar);
            if(init && pubvar)
                OnSyncLists(reader);
        }

        void OnSyncVars(NetworkReader reader, bool init, bool pubvar)
        {
            // The one Payloads instance is reused, so each Deserialize overwrites the previous
            // entries.
            _payloads.Deserialize(reader);
            if (_payloads.empty)
                return;

            for(int i = 0; i < _payloads.datas.Count; ++i)
            {
                var payload = _payloads.datas[i];
                var com = behaviours.Find(payload.id);
                // A missing component stops the remaining entries from being applied as well.
                if(!com)
                {
                    Debug.LogError("update sync var behaviour not found on:" + name + " id:" + payload.id.ToString());
                    return;
                }
  
                if(pubvar)
                    com.PubVarsIncoming(new NetworkReader(payload.payload), init);
                else
                    com.PriVarsIncoming(new NetworkReader(payload.payload), init);
            }
        }

        void OnSyncLists(NetworkReader reader)
        {
            // Reads the second block from the same reader, which is now positioned just after the
            // var data.
            _payloads.Deserialize(reader);
            if (_payloads.empty)
                return;

            for(int i = 0; i < _payloads.datas.Count; ++i)
            {
                var payload = _payloads.datas[i];
                var com = behaviours.Find(payload.id);
                if(!com)
                {
                    Debug.LogError("sync list behaviour not found on:" + name + " id:" + payload.id.ToString());
                    return;
                }

                com.OnSpawnSyncList(new NetworkReader(payload.payload));
            }
        }

        internal void OnSyncList(int type, NetworkReader reader)
        {
            // Layout is a packed component id and then the operation data; an unknown id is
            // ignored without logging.
            var compId = reader.ReadPackedUInt32();
            var com = behaviours.Find((int)compId);
            if (com)
                com.OnSyncList(type, reader);
        }

        public void StartAuthority(NetworkConnection connection)
        {
            // Without localAuthority the connection is not stored, so authority stays false.
            if(!localAuthority)
            {
                Debug.LogWarning("local authority required");
                return;
            }
            conn = connection;

            for(int i = 0; i < behaviours.Length; ++i)
            {
                var behvr = behaviours[i];
                if (behvr)
                    behvr.OnAuthority();
            }
        }

        internal void NetworkSpawn()
        {
            for (int i = 0; i < behaviours.Length; ++i)
            {
                var behvr = behaviours[i];
                if (behvr)
                    behvr.OnNetSpawn();
            }
        }

        internal void NetworkDestroy()
        {
            for(int i = 0; i < behaviours.Length; ++i)
            {
                var behvr = behaviours[i];
                if (behvr)
                    behvr.OnNetDestroy();
            }
        }

        public NetBehaviour Find(int componentId)
        {
            if (_behvrsTable == null)
                SearchBehaviours();

            NetBehaviour behvr;
            _behvrsTable.TryGetValue(componentId, out behvr);

            return behvr;
        }

        public T Find<T>() where T : NetBehaviour
        {
            for (int i = 0; i < behaviours.Length; ++i)
            {
                var behvr = behaviours[i];
                if (!behvr)
                    continue;

                var t = behvr as T;
                if (t != null)
                    return t;
            }

            return null;
        }

        /// <summary>
        /// Writes an RPC header of netId, component id and code; the caller appends arguments to
        /// the returned writer and then calls FinishCommand. Returns null without authority, so
        /// callers must check before writing.
        /// </summary>
        public NetworkWriter StartCommand(int comId, int code)
        {
            if (localAuthority && authority)
            {
                _commander.StartMessage(Msg.Rpc);
                _commander.WritePackedUInt32((uint)netId);
                _commander.WritePackedUInt32((uint)comId);
                _commander.WritePackedUInt32((uint)code);

                return _commander;
            }

            return null;
        }

        /// <summary>
        /// Closes the message opened by StartCommand and sends it on channel chn, which defaults to
        /// 0.
        /// </summary>
        public void FinishCommand(int chn = 0)
        {
            if (localAuthority && authority)
            {
                _commander.FinishMessage();
                conn.SendWriter(_commander, chn);
            }
        }
   }
}
