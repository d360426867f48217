/*
 * Describes timed buffs and how they are created and sent. A BuffSeed carries a type, value,
 * duration and chance. True rolls that chance, and a Buff built from the seed keeps its type and
 * duration. Update then advances the buff's timer each frame until it expires. SyncBuff wraps any
 * IBuff, so it can be written to and read from a network stream in compressed form.
 */
using UnityEngine;
using Krowten.Core;
using UnityEngine.Networking;
using System;
using MessagePack;

namespace EvviDor.Shared.Type
{
    [Serializable, MessagePackObject()]
    public struct BuffSeed : IIdentifier
    {
        [Key(0)]
        public BuffType type;
        [Key(1)]
        public float value;
        [Key(2)]
        public float time;
        [Key(3)]
        public float percent;

        [IgnoreMember]
        public int id => (byte)type;

        public bool True()
        {
            // percent is on a 0–100 scale. At 25 this is true on about a quarter of calls, at 0 it
            // is never true, and above 100 it is always true.
            return UnityEngine.Random.Range(0f, 100f) < percent;
        }
    }

    public struct SyncBuff : ISyncEntry
    {
        public IBuff entry;

        public void Serialize(NetworkWriter writer)
        {
            // The type passed here must match the one used in Deserialize.
            writer.WriteBytesFull(entry.Serialize(SerializeType.Compress));
        }

        public void Deserialize(NetworkReader reader)
        {
            entry = reader.Deserialize<IBuff>(SerializeType.Compress);
        }
    }

    [MessagePackObject()]
    public class Buff : IBuff, IIdentifier
    {
        [Key(0)]
        public BuffType type { get; set; }

        [Key(1)]
        public float length { get; set; }

        [Key(2)]
        public float timer { get; set; }

        [IgnoreMember]
        public int id => (byte)type;

        /// <summary>
        /// Can be negative, since timer may overshoot length by up to one frame's deltaTime.
        /// </summary>
        [IgnoreMember]
        public float left => length - timer;

        public Buff(BuffSeed buffSeed)
        {
            type = buffSeed.type;
            // Only type and time are copied; timer starts at 0 and the seed's percent is not kept.
            length = buffSeed.time;
        }

        public Buff()
        {
        }

        public void Reset()
        {
            timer = 0f;
        }

        /// <summary>
        /// Returns false while running and true once timer reaches length. With length 1 and
        /// deltaTime 0.4, three calls give 0.4, 0.8 and 1.2, each returning false, and the fourth
        /// returns true. With length 0 the first call returns true.
        /// </summary>
        public bool Update()
        {
            if(timer < length)
            {
                timer += Time.deltaTime;
                return false;
            }

            return true;
        }
    }

    [MessagePackObject()]
    public class ValueBuff : Buff
    {
        /// <summary>
        /// Key 3 follows the base class keys 0–2; PosBuff uses key 3 for its own field.
        /// </summary>
        [Key(3)]
        public float value { get; set; }

        public ValueBuff(BuffSeed seed) : base(seed)
        {
            value = seed.value;
        }

        public ValueBuff() { }
    }

    [MessagePackObject()]
    public class PosBuff : Buff
    {
        [Key(3)]
        public Vector2 to { get; set; }

        public PosBuff(BuffSeed seed, Vector2 to) : base(seed)
        {
            this.to = to;
        }

        public PosBuff() { }
    }
}
