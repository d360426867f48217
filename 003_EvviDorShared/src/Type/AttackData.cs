/*
 * Carries an attack's position and direction in compact fields for MessagePack. The position is
 * held as two shorts counting hundredths, and the direction as two sbytes converted both ways by
 * Util.SbyteVector.
 */
using MessagePack;
using UnityEngine;
using EvviDor.Shared.Tool;

namespace EvviDor.Shared.Type
{
    [MessagePackObject()]
    public struct AttackData
    {
        [Key(0)]
        public short x1;
        [Key(1)]
        public short y1;
        [Key(2)]
        public sbyte x2;
        [Key(3)]
        public sbyte y2;

        public void SetPosition(Vector2 pos)
        {
            // Casting truncates toward zero, so 1.237 is stored as 123 and reads back as 1.23.
            x1 = (short)(pos.x * 100f);
            y1 = (short)(pos.y * 100f);
        }

        public Vector2 GetPosition()
        {
            return new Vector2(x1 / 100f, y1 / 100f);
        }

        public void SetDirection(Vector2 dir)
        {
            Util.SbyteVector(dir, out x2, out y2);
        }

        public Vector2 GetDirection()
        {
            return Util.SbyteVector(x2, y2);
        }
    }
}
