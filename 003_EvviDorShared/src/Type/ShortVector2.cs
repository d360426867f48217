/*
 * Stores a Vector2 as two shorts and converts it back through Util.ToShort and Util.ToFloat, which
 * set its precision and range.
 */
using UnityEngine;
using EvviDor.Shared.Tool;

namespace EvviDor.Shared.Type
{
    public struct ShortVector2
    {
        public short x;
        public short y;

        public ShortVector2(Vector2 vector)
        {
            x = Util.ToShort(vector.x);
            y = Util.ToShort(vector.y);
        }

        public Vector2 ToVector2()
        {
            return new Vector2(Util.ToFloat(x), Util.ToFloat(y));
        }
    }
}
