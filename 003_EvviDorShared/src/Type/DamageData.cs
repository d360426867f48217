/*
 * Carries a damage amount as a 16-bit MessagePack field, plus a damage kind.
 */
using MessagePack;
using System;

namespace EvviDor.Shared.Type
{
    [MessagePackObject]
    public struct DamageData
    {
        [Key(0)]
        public short value;
    }

    public enum DamageType : byte
    {
        Standard = 0,
        Real = 1
    }
}
