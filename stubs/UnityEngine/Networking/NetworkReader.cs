// Stand-in for Unity's UNET NetworkReader: reads what NetworkWriter writes; reading past the end throws.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        readonly byte[] _buffer;
        int _position;

        public NetworkReader(byte[] buffer)
        {
            _buffer = buffer ?? Array.Empty<byte>();
        }

        public uint Position { get { return (uint)_position; } }
        public int Length { get { return _buffer.Length; } }

        ReadOnlySpan<byte> Take(int count, string what)
        {
            if (count < 0 || _position + count > _buffer.Length)
                throw new IndexOutOfRangeException("NetworkReader:" + what + " out of range: position " + _position + ", " + count + " of " + _buffer.Length + " bytes");
            var span = new ReadOnlySpan<byte>(_buffer, _position, count);
            _position += count;
            return span;
        }

        public byte ReadByte() { return Take(1, "ReadByte")[0]; }
        public sbyte ReadSByte() { return (sbyte)Take(1, "ReadSByte")[0]; }
        public bool ReadBoolean() { return Take(1, "ReadBoolean")[0] != 0; }
        public short ReadInt16() { return BinaryPrimitives.ReadInt16LittleEndian(Take(2, "ReadInt16")); }
        public ushort ReadUInt16() { return BinaryPrimitives.ReadUInt16LittleEndian(Take(2, "ReadUInt16")); }
        public int ReadInt32() { return BinaryPrimitives.ReadInt32LittleEndian(Take(4, "ReadInt32")); }
        public float ReadSingle() { return BinaryPrimitives.ReadSingleLittleEndian(Take(4, "ReadSingle")); }

        public string ReadString()
        {
            // This stub reads the string length as a packed count, where UNET's ReadString reads a
            // UInt16 byte count.
            int length = (int)ReadPackedUInt32();
            return Encoding.UTF8.GetString(Take(length, "ReadString"));
        }

        public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }

        /// <summary>
        /// This stub packs seven bits per byte, low group first, and keeps reading while the top
        /// bit is set; UNET's packed form differs, storing values under 241 in one byte and larger
        /// ones after a marker byte.
        /// </summary>
        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                byte b = ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    return value;
            }
            throw new IndexOutOfRangeException("NetworkReader:ReadPackedUInt32 longer than 5 bytes");
        }

        /// <summary>Never null: an empty array for length 0.</summary>
        public byte[] ReadBytesAndSize()
        {
            int length = (int)ReadPackedUInt32();
            return Take(length, "ReadBytesAndSize").ToArray();
        }
    }
}
