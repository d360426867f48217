/*
 * Serializes an int array for network messages as a ushort count followed by each element as a
 * packed unsigned int; the reader expects exactly this layout, so both methods must change
 * together.
 */
using System.Runtime.InteropServices;
using UnityEngine.Networking;

namespace Unity
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
        {
            // A null array is written as count 0, so it reads back as an empty array rather than
            // null.
            if (value == null)
                writer.Write((ushort) 0);
            else
            {
                writer.Write((ushort) value.Length);
                for (ushort index = 0; index < value.Length; ++index)
                    writer.WritePackedUInt32((uint) value[index]);
            }
        }

        public static int[] _ReadArrayInt32_None(NetworkReader reader)
        {
            var length = (int) reader.ReadUInt16();
            if (length == 0)
                return new int[0];
            
            var numArray = new int[length];
            for (var index = 0; index < length; ++index)
                numArray[index] = (int) reader.ReadPackedUInt32();
            
            return numArray;
        }
    }
}
