// Stand-in for Unity's Vector4: a 4D float vector.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Vector4, no arithmetic or == operators, and no conversion but from Vector2.
    /// </summary>
    [Serializable]
    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Vector4 zero => new Vector4(0, 0, 0, 0);

        public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0, 0);

        public float this[int index]
        {
            get => index == 0 ? x : index == 1 ? y : index == 2 ? z : index == 3 ? w : throw new IndexOutOfRangeException("Invalid Vector4 index!");
            set
            {
                if (index == 0) x = value; else if (index == 1) y = value; else if (index == 2) z = value;
                else if (index == 3) w = value; else throw new IndexOutOfRangeException("Invalid Vector4 index!");
            }
        }
    }
}
