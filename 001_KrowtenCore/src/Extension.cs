/*
 * Byte serialization helpers that forward to the installed Serializer; the reader overload first
 * reads one length-prefixed block.
 */
using UnityEngine.Networking;

namespace Krowten.Core
{
    public static partial class Extension
    {
        public static T Deserialize<T>(this byte[] bytes, int type = SerializeType.Compress)
        {
            // Null or empty input returns default without calling the serializer.
            if (bytes == null || bytes.Length == 0) return default;

            // Requires Serializer.serializer to be set, as Serializer.Initialize does.
            return Serializer.serializer.Deserialize<T>(bytes, type);
        }


        public static byte[] Serialize<T>(this T data, int type = SerializeType.Compress)
        {
            return Serializer.serializer.Serialize(data, type);
        }
    }


    public static partial class Extension
    {
        public static T Deserialize<T>(this NetworkReader reader, int type = SerializeType.Compress)
        {
            return Deserialize<T>(reader.ReadBytesAndSize(), type);
        }
    }
}
