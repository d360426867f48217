/*
 * Holds a compact stamina payload plus two small records: RankData is serialized with MessagePack,
 * while KillShred is a plain set of counters.
 */
using System;
using MessagePack;

namespace EvviDor.Shared.Type
{
    [MessagePackObject(false)]
    public struct StaminaData
    {
        [Key(0)]
        public byte value;
        [Key(1)]
        public byte maxValue;
        [Key(2)]
        public sbyte speed;

        /// <summary>
        /// Stores speed in tenths; e.g. 1.25 becomes 12.5, the cast truncates it to 12, and
        /// ReadSpeed returns 1.2. Speeds outside -12.8 to 12.7 do not fit in an sbyte.
        /// </summary>
        public void WriteSpeed(float speedValue)
        {
            speed = (sbyte)(speedValue * 10);
        }

        public float ReadSpeed()
        {
            return speed / 10f;
        }
    }

    [MessagePackObject(false)]
    public class RankData
    {
        [Key(0)]
        public ushort id;
        [Key(1)]
        public ushort score;
        [Key(2)]
        public ushort rank;
    }

    public class KillShred
    {
        public byte kill { get; set; }
        public byte death { get; set; }
        public byte support { get; set; }
    }
}
