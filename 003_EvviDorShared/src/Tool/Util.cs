/*
 * Extension helpers for Unity's NetworkReader and NetworkWriter, plus 2D and 3D conversions.
 * Positions travel as two shorts holding the value times ten, and small vectors as two sbytes
 * holding the value times one hundred. Readers must use the matching scale and order. The rest
 * convert between the XY and XZ planes, pick a facing sign from a float, and compare raycast hits
 * or components by root transform or layer.
 */
using UnityEngine;
using UnityEngine.Networking;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Tool
{
    public static class Util
    {
        public static void WriteShortVector2(this NetworkWriter writer, Vector2 vector)
        {
            // Each value is scaled by 10 and truncated, so 12.37 becomes 123 and reads back as
            // 12.3. Magnitudes beyond about 3276.7 do not fit a short.
            writer.Write(ToShort(vector.x));
            writer.Write(ToShort(vector.y));
        }

        public static void WriteShortVector2(this NetworkWriter writer, ShortVector2 vector)
        {
            // These are already short values and are written as is, so this pairs with
            // ReadShortVector2 when they hold tenths.
            writer.Write(vector.x);
            writer.Write(vector.y);
        }

        public static Vector2 ReadShortVector2(this NetworkReader reader)
        {
            // Arguments are evaluated left to right, so x is read first, matching the write order.
            return new Vector2(ToFloat(reader.ReadInt16()), ToFloat(reader.ReadInt16()));
        }

        public static Vector2 ReadSbyteVector2(this NetworkReader reader)
        {
            sbyte x = reader.ReadSByte();
            sbyte y = reader.ReadSByte();
            return SbyteVector(x, y);
        }

        public static bool Eof(this NetworkReader reader)
        {
            // True once every byte has been read.
            return reader.Position >= reader.Length;
        }
        
        public static Vector2 SbyteVector(sbyte x, sbyte y)
        {
            // For example, 127 reads as 1.27 and -50 as -0.5.
            return new Vector2(x/100f, y/100f);
        }

        public static void SbyteVector(float x, float y, out sbyte xb, out sbyte yb)
        {
            // 127 is the largest sbyte, so 1.27 is the largest magnitude that fits after scaling
            // by 100.
            if (Mathf.Abs(x) > 1.27f || Mathf.Abs(y) > 1.27f)
            {
                throw new System.ArgumentOutOfRangeException();
            }
                
            // The cast truncates toward zero, so 0.999 becomes 99.
            xb = (sbyte)(x * 100f);
            yb = (sbyte)(y * 100f);
        }

        public static void SbyteVector(Vector2 vec, out sbyte x, out sbyte y)
        {
            SbyteVector(vec.x, vec.y, out x, out y);
        }
        
        public static Vector3 Vector2To3(Vector2 vector)
        {
            // The 2D y becomes world z at height 0, and Vector3To2 reverses this.
            return new Vector3(vector.x, 0, vector.y);
        }
        
        public static Vector2 Vector3To2(Vector3 vector)
        {
            return new Vector2(vector.x, vector.z);
        }
        
        public static float ToFloat(this sbyte value)
        {
            return value / 100f;
        }
        
        public static sbyte ToSbyte(this float value)
        {
            return (sbyte)(value * 100);
        } 

        public static float ToFloat(this short value)
        {
            return value / 10f;
        }

        public static short ToShort(this float value)
        {
            return (short)(value * 10);
        }
        
        public static int ReadPackedInt32(this NetworkReader reader)
        {
            // The casts to and from uint keep the bits, so -1 survives the trip as uint
            // 4294967295.
            return (int)reader.ReadPackedUInt32();
        }
        
        public static void WritePackedInt32(this NetworkWriter writer, int value)
        {
            writer.WritePackedUInt32((uint)value);
        }
        
        public static NetworkReader BytesToReader(this NetworkMessage netMsg)
        {
            // Reads a length-prefixed byte block from the message and wraps it in a reader of its
            // own.
            return new NetworkReader(netMsg.reader.ReadBytesAndSize());
        }

        public static NetworkReader ToReader(this byte[] bytes)
        {
            return new NetworkReader(bytes);
        }
        
        public static float DirSign(float f)
        {
            // Zero counts as positive.
            return f >= 0 ? 1 : -1;
        }
        
        public static bool FlipX(float f)
        {
            return f < 0;
        }
        
        public static bool RootTest(this RaycastHit2D cast, UnityEngine.Component other)
        {
            // False if nothing was hit or other is missing. True when both share a root transform.
            return cast && other &&
                cast.transform.root == other.transform.root;
        }
        
        public static bool RootTest(this UnityEngine.Component me, UnityEngine.Component you)
        {
            return me && you &&
                me.transform.root == you.transform.root;
        }
        
        public static bool LayerTest(this RaycastHit2D cast, int layer)
        {
            // Compares the hit collider's own GameObject layer number, not a layer mask.
            return cast &&
                cast.collider.gameObject.layer == layer;
        }
    }
}
