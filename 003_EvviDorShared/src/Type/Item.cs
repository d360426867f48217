/*
 * MessagePack payloads for adding an item to a slot or updating a slot's times count, plus an
 * item's use kind.
 */
using Krowten.Core;
using MessagePack;
using System;

namespace EvviDor.Shared.Type
{
    [MessagePackObject]
    public struct ItemUpdateData
    {
        [Key(0)]
        public byte times;
        [Key(1)]
        public byte slot;
    }

    [MessagePackObject]
    public struct ItemAddData
    {
        [Key(0)]
        public int id;
        [Key(1)]
        public int netId;
        [Key(2)]
        public byte times;
        [Key(3)]
        public byte slot;
    }

    public enum ItemUseType : byte
    {
        None = 0, Trigger = 1 << 0,
        /// <summary>
        /// Trigger and Carry use separate bits, so one value can hold both (1 | 2 = 3).
        /// </summary>
        Carry = 1 << 1
    }
}
