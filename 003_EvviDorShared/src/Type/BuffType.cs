/*
 * Declares the buff operations, the buff interface and the buff kinds. The Union attributes let
 * MessagePack serialize an IBuff by tagging it 0, 1 or 2 for Buff, ValueBuff or PosBuff.
 */
using Krowten.Core;
using MessagePack;
using System;

namespace EvviDor.Shared.Type
{
    public enum BuffOp : byte
    {
        Add, Upgrade, Timeout, Remove, Clear
    }
    [Union(0, typeof(Buff))]
    [Union(1, typeof(ValueBuff))]
    [Union(2, typeof(PosBuff))]
    public interface IBuff : IIdentifier
    {
        BuffType type { get; set; }
        float length { get; set; }
        float left { get; }
        void Reset();
        bool Update();
    }
    public enum BuffType : byte
    {
        None = 0,
        Slow,
        Stun,
        Crip,
        Mute,
        Bleed,
        Blind,
        Sick,
        Heal,
        HeadShot,
        Enchant,
        Invincible,
        Invisible,
        Fall,
        Giant
    }
}
