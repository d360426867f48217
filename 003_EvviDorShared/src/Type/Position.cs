/*
 * Two MessagePack position records implementing IPosition, each holding a Vector2 and a direction
 * packed as two sbytes. AuthPosition uses the same keys 0 to 2 and adds a time value under key 3.
 */
using System;
using UnityEngine;
using MessagePack;

namespace EvviDor.Shared.Type
{
    [MessagePackObject(false)]
    public struct UniPosition : IPosition
    {
        [Key(0)]
        public Vector2 pos { get; set; }
        [Key(1)]
        public sbyte dirX { get; set; }
        [Key(2)]
        public sbyte dirY { get; set; }
    }

    [MessagePackObject(false)]
    public struct AuthPosition : IPosition
    {
        [Key(0)]
        public Vector2 pos { get; set; }
        [Key(1)]
        public sbyte dirX { get; set; }
        [Key(2)]
        public sbyte dirY { get; set; }
        [Key(3)]
        public float time { get; set; }
    }
}
