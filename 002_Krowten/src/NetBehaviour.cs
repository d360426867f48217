/*
 * Client-side network behaviour that applies incoming variable updates and routes sync-list
 * messages to the lists added with AddSyncList, matched by their id. Commands are written through
 * the owning identity between StartCommand and FinishCommand.
 */
using Krowten.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Krowten
{
    public class NetBehaviour : Core.NetBehaviour<ClientObject>
    {
        private List<ISyncList> _syncLists = new List<ISyncList>();

        /// <summary>
        /// An initial read has no mask, so every field is read. Later updates start with a packed
        /// dirty mask kept in dirtyBits1; a mask of zero means no field data follows, and OnPubVars
        /// is skipped.
        /// </summary>
        public void PubVarsIncoming(NetworkReader reader,
            bool init)
        {
            if (init)
            {
                OnPubVars(reader, true);
                return;
            }
            dirtyBits1 = (int)reader.ReadPackedUInt32();
            if (dirtyBits1 != 0)
            {
                OnPubVars(reader, false);
            }
        }

        public void PriVarsIncoming(NetworkReader reader,
            bool init)
        {
            if (init)
            {
                OnPriVars(reader, true);
                return;
            }
            dirtyBits2 = (int)reader.ReadPackedUInt32();
            if (dirtyBits2 != 0)
            {
                OnPriVars(reader, false);
            }
        }
        protected virtual void OnPubVars(NetworkReader reader, bool init) { }
        protected virtual void OnPriVars(NetworkReader r, bool init) { }

        /// <summary>
        /// The packed index picks a registered list; an unknown index is ignored.
        /// </summary>
        public void OnSpawnSyncList(NetworkReader reader)
        {
            int idx = (int)reader.ReadPackedUInt32();
            var sl = _syncLists.Find(idx);
            if (sl != null) sl.OnSpawnPayload(reader);
        }

        public void OnSyncList(int type, NetworkReader reader)
        {
            int idx = (int)reader.ReadPackedUInt32();
            var sl = _syncLists.Find(idx);
            if (sl != null) sl.OnSyncList(type, reader);
        }
        protected void AddSyncList(ISyncList list)
        {
            _syncLists.Add(list);
        }
        /// <summary>
        /// Passes this behaviour's id so the command reaches the matching behaviour; FinishCommand
        /// must follow once the arguments are written.
        /// </summary>
        public NetworkWriter StartCommand(int code)
        {
            return identity.StartCommand(id, code);
        }

        public void FinishCommand(int chn = 0)
        {
            identity.FinishCommand(chn);
        }
    }


}
