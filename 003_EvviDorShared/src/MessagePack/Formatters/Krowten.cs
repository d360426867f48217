namespace MessagePack.Formatters
{
    /// <summary>
    /// The array is written as a single bin value; readSize returns the full length consumed,
    /// header included, so callers can advance past it.
    /// </summary>
    public sealed class ByteArrayFormatter : IMessagePackFormatter<byte[]>, IMessagePackFormatter
    {
        ByteArrayFormatter() { }
        public static readonly ByteArrayFormatter Instance = new ByteArrayFormatter();
        public int Serialize(ref byte[] bytes, int offset, byte[] value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteBytes(ref bytes, offset, value);
        }
        public byte[] Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return MessagePackBinary.ReadBytes(bytes, offset, out readSize);
        }
    }
    /// <summary>
    /// Strings go straight to the library's string writer and reader, with no extra framing around
    /// them.
    /// </summary>
    public sealed class NullableStringFormatter : IMessagePackFormatter<string>, IMessagePackFormatter
    {
        NullableStringFormatter() { }
        public static readonly NullableStringFormatter Instance = new NullableStringFormatter();
        public int Serialize(ref byte[] bytes, int offset, string value, IFormatterResolver typeResolver)
        {
            return MessagePackBinary.WriteString(ref bytes, offset, value);
        }
        public string Deserialize(byte[] bytes, int offset, IFormatterResolver typeResolver, out int readSize)
        {
            return MessagePackBinary.ReadString(bytes, offset, out readSize);
        }
    }
    public sealed class NullableStringArrayFormatter : IMessagePackFormatter<string[]>, IMessagePackFormatter
    {
        NullableStringArrayFormatter()
        {
        }
        public static readonly NullableStringArrayFormatter Instance = new NullableStringArrayFormatter();
        public int Serialize(ref byte[] bytes, int offset, string[] value, IFormatterResolver typeResolver)
        {
            // A null array becomes a single nil, distinct from an empty array, which writes a
            // zero-length header.
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            else
            {
                var startOffset = offset;
                // The header carries the element count; each element follows as its own string
                // value, so a null element is handed to WriteString on its own.
                offset += MessagePackBinary.WriteArrayHeader(ref bytes, offset, value.Length);
                for (int i = 0; i < value.Length; i++)
                {
                    offset += MessagePackBinary.WriteString(ref bytes, offset, value[i]);
                }
                // Serialize returns the number of bytes written, not the new offset.
                return offset - startOffset;
            }
        }
        public string[] Deserialize(byte[] bytes, int offset, IFormatterResolver typeResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil is one byte in MessagePack, so the consumed size is 1.
                readSize = 1;
                return null;
            }
            else
            {
                var startOffset = offset;
                var len = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
                offset += readSize;
                var array = new string[len];
                for (int i = 0; i < array.Length; i++)
                {
                    // readSize is reused for each element and only holds the total after the loop
                    // finishes.
                    array[i] = MessagePackBinary.ReadString(bytes, offset, out readSize);
                    offset += readSize;
                }
                // Callers need header plus all elements here, not the size of the last string.
                readSize = offset - startOffset;
                return array;
            }
        }
    }
    /// <summary>
    /// Decimals travel as text so no precision is lost to a float; invariant culture keeps the
    /// separator a dot, e.g. 1234.50m is "1234.50" on every machine, and the trailing zero keeps
    /// its scale after Parse.
    /// </summary>
    public sealed class DecimalFormatter : IMessagePackFormatter<decimal>, IMessagePackFormatter
    {
        DecimalFormatter() { }
        public static readonly DecimalFormatter Instance = new DecimalFormatter();
        public int Serialize(ref byte[] bytes, int offset, decimal value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteString(ref bytes, offset, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        public decimal Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return decimal.Parse(MessagePackBinary.ReadString(bytes, offset, out readSize), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
    public sealed class TimeSpanFormatter : IMessagePackFormatter<System.TimeSpan>, IMessagePackFormatter
    {
        TimeSpanFormatter() { }
        public static readonly IMessagePackFormatter<System.TimeSpan> Instance = new TimeSpanFormatter();
        public int Serialize(ref byte[] bytes, int offset, System.TimeSpan value, IFormatterResolver formatterResolver)
        {
            // Ticks round-trip exactly; one tick is 100 ns.
            return MessagePackBinary.WriteInt64(ref bytes, offset, value.Ticks);
        }
        public System.TimeSpan Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return new System.TimeSpan(MessagePackBinary.ReadInt64(bytes, offset, out readSize));
        }
    }
    public sealed class DateTimeOffsetFormatter : IMessagePackFormatter<System.DateTimeOffset>, IMessagePackFormatter
    {
        DateTimeOffsetFormatter() { }
        public static readonly IMessagePackFormatter<System.DateTimeOffset> Instance = new DateTimeOffsetFormatter();
        /// <summary>
        /// Stored as a two-element array: the clock time and the offset in minutes.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, System.DateTimeOffset value, IFormatterResolver formatterResolver)
        {
            var startOffset = offset;
            offset += MessagePackBinary.WriteArrayHeader(ref bytes, offset, 2);
            // value.Ticks is the local clock time, not UTC; it is tagged Utc only so it can be
            // written as a DateTime, and Deserialize pairs it back with the offset. For 10:00
            // +02:00 the array holds 10:00 and 120.
            offset += MessagePackBinary.WriteDateTime(ref bytes, offset, new System.DateTime(value.Ticks, System.DateTimeKind.Utc));
            // Offsets are whole minutes within ±14 hours (±840), which fits a short.
            offset += MessagePackBinary.WriteInt16(ref bytes, offset, (short)value.Offset.TotalMinutes);
            return offset - startOffset;
        }
        public System.DateTimeOffset Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            var startOffset = offset;
            var len = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Anything but exactly two elements is rejected before reading further.
            if (len != 2) throw new System.InvalidOperationException("Invalid DateTimeOffset format.");
            var utcDateTime = MessagePackBinary.ReadDateTime(bytes, offset, out readSize);
            offset += readSize;
            var timeSpan = MessagePackBinary.ReadInt16(bytes, offset, out readSize);
            offset += readSize;
            readSize = offset - startOffset;
            return new System.DateTimeOffset(utcDateTime.Ticks, System.TimeSpan.FromMinutes(timeSpan));
        }
    }
    public sealed class GuidFormatter : IMessagePackFormatter<System.Guid>, IMessagePackFormatter
    {
        GuidFormatter()
        {
        }
        public static readonly IMessagePackFormatter<System.Guid> Instance = new GuidFormatter();
        public int Serialize(ref byte[] bytes, int offset, System.Guid value, IFormatterResolver formatterResolver)
        {
            // Raw bytes are written below, so the buffer must be grown first.
            MessagePackBinary.EnsureCapacity(ref bytes, offset, 38); // 2 + 36
            // Str8 is the smallest header for 36 bytes, since fixstr holds at most 31, giving a
            // fixed size of 38.
            bytes[offset] = MessagePackCode.Str8;
            bytes[offset + 1] = 36; // 36 bytes(ascii format)
            var bits = new MessagePack.Internal.GuidBits(ref value);
            bits.Write(bytes, offset + 2);
            return 38;
        }
        public System.Guid Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            // Any string header form is accepted, not only the Str8 one written above, and the
            // characters reach GuidBits as a segment without building a string.
            var segment = MessagePackBinary.ReadStringSegment(bytes, offset, out readSize);
            var guidBits = new MessagePack.Internal.GuidBits(segment);
            return guidBits.Value;
        }
    }
    public sealed class UriFormatter : IMessagePackFormatter<System.Uri>, IMessagePackFormatter
    {
        UriFormatter() { }
        public static readonly IMessagePackFormatter<System.Uri> Instance = new UriFormatter();
        public int Serialize(ref byte[] bytes, int offset, System.Uri value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            else
            {
                return MessagePackBinary.WriteString(ref bytes, offset, value.ToString());
            }
        }
        public System.Uri Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            else
            {
                // RelativeOrAbsolute lets relative URIs read back instead of throwing.
                return new System.Uri(MessagePackBinary.ReadString(bytes, offset, out readSize), System.UriKind.RelativeOrAbsolute);
            }
        }
    }
    public sealed class VersionFormatter : IMessagePackFormatter<System.Version>, IMessagePackFormatter
    {
        VersionFormatter() { }
        public static readonly IMessagePackFormatter<System.Version> Instance = new VersionFormatter();
        public int Serialize(ref byte[] bytes, int offset, System.Version value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            else
            {
                return MessagePackBinary.WriteString(ref bytes, offset, value.ToString());
            }
        }
        public System.Version Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            else
            {
                // The Version constructor parses the text from ToString, so two to four components
                // round-trip.
                return new System.Version(MessagePackBinary.ReadString(bytes, offset, out readSize));
            }
        }
    }
    /// <summary>
    /// No shared Instance because it is generic; the key and value formatters come from the
    /// resolver on every call.
    /// </summary>
    public sealed class KeyValuePairFormatter<TKey, TValue> : IMessagePackFormatter<System.Collections.Generic.KeyValuePair<TKey, TValue>>, IMessagePackFormatter
    {
        public int Serialize(ref byte[] bytes, int offset, System.Collections.Generic.KeyValuePair<TKey, TValue> value, IFormatterResolver formatterResolver)
        {
            var startOffset = offset;
            // Key then value; Deserialize reads them in the same order.
            offset += MessagePackBinary.WriteArrayHeader(ref bytes, offset, 2);
            offset += formatterResolver.GetFormatterWithVerify<TKey>().Serialize(ref bytes, offset, value.Key, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<TValue>().Serialize(ref bytes, offset, value.Value, formatterResolver);
            return offset - startOffset;
        }
        public System.Collections.Generic.KeyValuePair<TKey, TValue> Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            var startOffset = offset;
            var len = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            if (len != 2) throw new System.InvalidOperationException("Invalid KeyValuePair format.");
            var key = formatterResolver.GetFormatterWithVerify<TKey>().Deserialize(bytes, offset, formatterResolver, out readSize);
            offset += readSize;
            var value = formatterResolver.GetFormatterWithVerify<TValue>().Deserialize(bytes, offset, formatterResolver, out readSize);
            offset += readSize;
            readSize = offset - startOffset;
            return new System.Collections.Generic.KeyValuePair<TKey, TValue>(key, value);
        }
    }
    public sealed class StringBuilderFormatter : IMessagePackFormatter<System.Text.StringBuilder>, IMessagePackFormatter
    {
        StringBuilderFormatter() { }
        public static readonly IMessagePackFormatter<System.Text.StringBuilder> Instance = new StringBuilderFormatter();
        public int Serialize(ref byte[] bytes, int offset, System.Text.StringBuilder value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            else
            {
                // Only the text travels; the rebuilt builder's capacity comes from the string
                // length.
                return MessagePackBinary.WriteString(ref bytes, offset, value.ToString());
            }
        }
        public System.Text.StringBuilder Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            else
            {
                return new System.Text.StringBuilder(MessagePackBinary.ReadString(bytes, offset, out readSize));
            }
        }
    }
    public sealed class BitArrayFormatter : IMessagePackFormatter<System.Collections.BitArray>, IMessagePackFormatter
    {
        BitArrayFormatter()
        {
        }
        public static readonly IMessagePackFormatter<System.Collections.BitArray> Instance = new BitArrayFormatter();
        public int Serialize(ref byte[] bytes, int offset, System.Collections.BitArray value, IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return MessagePackBinary.WriteNil(ref bytes, offset);
            }
            else
            {
                var startOffset = offset;
                var len = value.Length;
                // One MessagePack boolean per bit, each one byte, so 100 bits take 100 bytes plus
                // the array header.
                offset += MessagePackBinary.WriteArrayHeader(ref bytes, offset, len);
                for (int i = 0; i < len; i++)
                {
                    offset += MessagePackBinary.WriteBoolean(ref bytes, offset, value.Get(i));
                }
                return offset - startOffset;
            }
        }
        public System.Collections.BitArray Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            else
            {
                var startOffset = offset;
                var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
                offset += readSize;
                var boolArray = new System.Collections.BitArray(length);
                for (int i = 0; i < length; i++)
                {
                    boolArray[i] = MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                    offset += readSize;
                }
                readSize = offset - startOffset;
                return boolArray;
            }
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Always writes nil and reads it back as Nil.
    /// </summary>
    public class NilFormatter : IMessagePackFormatter<Nil>, IMessagePackFormatter
    {
        NilFormatter()
        {
        }
        public static readonly IMessagePackFormatter<Nil> Instance = new NilFormatter();
        public int Serialize(ref byte[] bytes, int offset, Nil value, IFormatterResolver typeResolver)
        {
            return MessagePackBinary.WriteNil(ref bytes, offset);
        }
        public Nil Deserialize(byte[] bytes, int offset, IFormatterResolver typeResolver, out int readSize)
        {
            return MessagePackBinary.ReadNil(bytes, offset, out readSize);
        }
    }
    public class NullableNilFormatter : IMessagePackFormatter<Nil?>, IMessagePackFormatter
    {
        NullableNilFormatter()
        {
        }
        public static readonly IMessagePackFormatter<Nil?> Instance = new NullableNilFormatter();
        /// <summary>
        /// Writes nil whether or not value holds a Nil, so null and Nil look the same on the wire;
        /// reading always gives a Nil, never null.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, Nil? value, IFormatterResolver typeResolver)
        {
            return MessagePackBinary.WriteNil(ref bytes, offset);
        }
        public Nil? Deserialize(byte[] bytes, int offset, IFormatterResolver typeResolver, out int readSize)
        {
            return MessagePackBinary.ReadNil(bytes, offset, out readSize);
        }
    }

}
