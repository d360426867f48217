/*
 * Byte-backed flag set naming the kind of action an actor takes.
 */
using System;

namespace EvviDor.Shared.Type
{
    [Flags]
    public enum BehaviourType : byte
    {
        None = 0x0,
        Control = 0x1,
        Attack = 0x2,
        Item = 0x3,
        Skill = 0x4
    }
}
