/*
 * Network spawn record whose ISpawnData properties read and write the matching public fields.
 * Serialize writes the two ids, the position and the two byte arrays in a fixed order. Deserialize
 * must read them back in exactly that order, or every later field is misread.
 */
using Krowten.Core;
using UnityEngine;
using UnityEngine.Networking;

namespace EvviDor.Client
{

    public partial class SpawnMessage : MessageBase, ISpawnData
    {
        public int spawnId;
        public int netId;
        public byte[] payload;
        public byte[] priload;
        public Vector2 position;

        public int SpawnId
        {
            get { return spawnId; }
            set { spawnId = value; }
        }

        public int NetId
        {
            get { return netId; }
            set { netId = value; }
        }

        public byte[] Payload1
        {
            get { return payload; }
            set { payload = value; }
        }

        public byte[] Payload2
        {
            get { return priload; }
            set { priload = value; }
        }

        /// <summary>
        /// Rotation is not carried: it always reads as identity, ignores assignments and is not
        /// serialized.
        /// </summary>
        public Quaternion Rotation
        {
            get { return Quaternion.identity; }
            set { }
        }
        /// <summary>
        /// Position is stored as a Vector2, so setting (1, 2, 3) reads back as (1, 2, 0).
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public override void Serialize(NetworkWriter writer)
        {
            // Ids go as packed uints. A negative id such as -1 is sent as 4294967295 and cast back
            // to -1 on read.
            writer.WritePackedUInt32((uint)spawnId);
            writer.WritePackedUInt32((uint)netId);
            writer.Write(position);
            // WriteBytesFull writes a length prefix, which ReadBytesAndSize below reads.
            writer.WriteBytesFull(payload);
            writer.WriteBytesFull(priload);
        }

        public override void Deserialize(NetworkReader reader)
        {
            spawnId = (int)reader.ReadPackedUInt32();
            netId = (int)reader.ReadPackedUInt32();
            position = reader.ReadVector2();
            payload = reader.ReadBytesAndSize();
            priload = reader.ReadBytesAndSize();
        }
    }
}
