/*
 * Keeps a list of entries that mirrors changes sent over the network. Each operation deserializes
 * entries through ISyncEntry, changes the list and raises the matching event. The id tells a
 * behaviour which of its lists a message is for.
 */
using Krowten.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Krowten
{
    public interface ISyncList : IIdentifier, IList
    {
        void OnSyncList(int type, NetworkReader reader);
        void OnSpawnPayload(NetworkReader reader);
    }

    public class SyncList<T> : List<T>, ISyncList where T : ISyncEntry, new()
    {
        public event Action<int, T> onAdd;
        public event Action<int> onRemove;
        public event Action<int, T> onUpdate;
        public event Action onClear;

        public int id { get; set; }

        /// <summary>
        /// count only sets the initial capacity; the list starts empty.
        /// </summary>
        public SyncList(int id, int count)
            : base(count)
        {
            this.id = id;
        }

        /// <summary>
        /// An update with index equal to Count appends: with Count 3, index 3 adds a fourth entry
        /// and index 4 is dropped. onRemove and onClear fire before the change, so handlers still
        /// see the old entry. Unknown types are ignored.
        /// </summary>
        public void OnSyncList(int type, NetworkReader reader)
        {
            switch (type)
            {
                case Msg.SyncListAdd:
                    {
                        var entry = new T();
                        entry.Deserialize(reader);
                        Add(entry);
                        if (onAdd != null) onAdd(Count - 1, entry);
                        break;
                    }
                case Msg.SyncListUpdate:
                    {
                        int index = (int)reader.ReadPackedUInt32();
                        if (index < 0 || index > Count) { return; }
                        var entry = new T();
                        entry.Deserialize(reader);
                        if (index == Count)
                            Add(entry);
                        else this[index] = entry;
                        if (onUpdate != null)
                            onUpdate(index, entry);
                        break;
                    }
                case Msg.SyncListRemove:
                    {
                        int index = (int)reader.ReadPackedUInt32();
                        if (index < 0 || index >= Count) { return; }
                        if (onRemove != null) onRemove(index);
                        RemoveAt(index);
                        break;
                    }
                case Msg.SyncListClear:
                    {
                        ClearList();
                        break;
                    }
            }
        }

        public void ClearList()
        {
            if (onClear != null) onClear();
            Clear();
        }

        /// <summary>
        /// Entries are appended to the existing contents without clearing first, and onAdd gets
        /// each entry's new index.
        /// </summary>
        public void OnSpawnPayload(NetworkReader reader)
        {
            int count = (int)reader.ReadPackedUInt32();
            for (int i = 0; i < count; ++i)
            {
                var entry = new T();
                entry.Deserialize(reader);
                Add(entry);
                if (onAdd != null) onAdd(Count - 1, entry);
            }
        }
    }
}
