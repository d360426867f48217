/*
 * Contract for a position with direction. The Union attributes let MessagePack serialize it as
 * either listed type, tagged 0 or 1.
 */
using System;
using UnityEngine;
using MessagePack;

namespace EvviDor.Shared.Type
{
    [Union(0, typeof(UniPosition))]
    [Union(1, typeof(AuthPosition))]
    public interface IPosition
    {
        Vector2 pos { get; }
        sbyte dirX { get; }
        sbyte dirY { get; }
    }
}
