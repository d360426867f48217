/*
 * MessagePack payload for using an item: a slot, a position, and a direction packed into two
 * sbytes through Util.SbyteVector. SetDirection and GetDirection convert between that pair and a
 * Vector2.
 */
using EvviDor.Shared.Tool;
using UnityEngine;
using MessagePack;

namespace EvviDor.Shared.Type
{
    [MessagePackObject(false)]
    public struct ItemUseData
    {
        [Key(0)]
        public byte slot;
        [Key(1)]
        public Vector2 pos;
        [Key(2)]
        public sbyte dx;
        [Key(3)]
        public sbyte dy;

        public void SetPosition(Vector2 p)
        {
            pos = p;
        }
        public void SetDirection(Vector2 dir)
        {
            Util.SbyteVector(dir, out dx, out dy);
        }
        public Vector2 GetDirection()
        {
            return Util.SbyteVector(dx, dy);
        }
    }
}
