// Stand-in for Unity's UNET NetworkWriter: little-endian bytes; a message is [u16 body length][i16 msgType][body].
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        byte[] _buffer = new byte[64];
        int _position;

        /// <summary>Restarts the writer and writes the header; FinishMessage fills in the length.</summary>
        public void StartMessage(short msgType)
        {
            _position = 0;
            Write((ushort)0);
            Write(msgType);
        }

        public void FinishMessage()
        {
            int length = _position - 4;
            if (length < 0 || length > ushort.MaxValue)
                throw new InvalidOperationException("NetworkWriter: message body of " + length + " bytes");
            BinaryPrimitives.WriteUInt16LittleEndian(_buffer.AsSpan(0, 2), (ushort)length);
        }

        public byte[] ToArray()
        {
            var bytes = new byte[_position];
            Array.Copy(_buffer, bytes, _position);
            return bytes;
        }

        Span<byte> Take(int count)
        {
            if (_position + count > _buffer.Length)
                Array.Resize(ref _buffer, Math.Max(_buffer.Length * 2, _position + count));
            var span = _buffer.AsSpan(_position, count);
            _position += count;
            return span;
        }

        public void Write(byte value) { Take(1)[0] = value; }
        public void Write(sbyte value) { Take(1)[0] = (byte)value; }
        public void Write(bool value) { Take(1)[0] = value ? (byte)1 : (byte)0; }
        public void Write(short value) { BinaryPrimitives.WriteInt16LittleEndian(Take(2), value); }
        public void Write(ushort value) { BinaryPrimitives.WriteUInt16LittleEndian(Take(2), value); }
        public void Write(int value) { BinaryPrimitives.WriteInt32LittleEndian(Take(4), value); }
        public void Write(uint value) { BinaryPrimitives.WriteUInt32LittleEndian(Take(4), value); }
        public void Write(float value) { BinaryPrimitives.WriteSingleLittleEndian(Take(4), value); }

        /// <summary>Packed byte length, then UTF-8; null is written as "".</summary>
        public void Write(string value)
        {
            var bytes = value == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(value);
            WritePackedUInt32((uint)bytes.Length);
            bytes.CopyTo(Take(bytes.Length));
        }

        public void Write(Vector2 value) { Write(value.x); Write(value.y); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(MessageBase msg) { msg.Serialize(this); }

        /// <summary>7 bits a byte, low bits first, high bit set on every byte but the last.</summary>
        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                Write((byte)(value | 0x80));
                value >>= 7;
            }
            Write((byte)value);
        }

        /// <summary>Packed length, then the bytes; null is written as length 0.</summary>
        public void WriteBytesFull(byte[] buffer)
        {
            int length = buffer == null ? 0 : buffer.Length;
            WritePackedUInt32((uint)length);
            if (length > 0)
                buffer.CopyTo(Take(length));
        }
    }
}
