using System;

namespace MessagePack.Decoders
{
    /// <summary>
    /// Each decoder reads one value at offset and reports the consumed bytes through readSize.
    /// </summary>
    interface IUInt64Decoder { UInt64 Read(byte[] bytes, int offset, out int readSize); }
    interface IUInt32Decoder { UInt32 Read(byte[] bytes, int offset, out int readSize); }
    interface IUInt16Decoder { UInt16 Read(byte[] bytes, int offset, out int readSize); }

    interface IInt64Decoder { Int64 Read(byte[] bytes, int offset, out int readSize); }
    interface IInt32Decoder { Int32 Read(byte[] bytes, int offset, out int readSize); }
    interface IInt16Decoder { Int16 Read(byte[] bytes, int offset, out int readSize); }

    interface IByteDecoder { byte Read(byte[] bytes, int offset, out int readSize); }
    interface ISByteDecoder { sbyte Read(byte[] bytes, int offset, out int readSize); }

    interface ISingleDecoder { Single Read(byte[] bytes, int offset, out int readSize); }
    interface IDoubleDecoder { double Read(byte[] bytes, int offset, out int readSize); }
    /// <summary>
    /// Takes no input because the value follows from which decoder is picked.
    /// </summary>
    interface IBooleanDecoder { bool Read(); }

    interface IBytesDecoder { byte[] Read(byte[] bytes, int offset, out int readSize); }
    interface IBytesSegmentDecoder { ArraySegment<byte> Read(byte[] bytes, int offset, out int readSize); }
    interface IStringDecoder { string Read(byte[] bytes, int offset, out int readSize); }
    interface IStringSegmentDecoder { ArraySegment<byte> Read(byte[] bytes, int offset, out int readSize); }

    /// <summary>
    /// Returns the element count; the elements themselves follow.
    /// </summary>
    interface IArrayHeaderDecoder { UInt32 Read(byte[] bytes, int offset, out int readSize); }
    interface IMapHeaderDecoder { UInt32 Read(byte[] bytes, int offset, out int readSize); }
    interface IExtHeaderDecoder { ExtensionHeader Read(byte[] bytes, int offset, out int readSize); }
    interface IExtDecoder { ExtensionResult Read(byte[] bytes, int offset, out int readSize); }
    interface IDateTimeDecoder { DateTime Read(byte[] bytes, int offset, out int readSize); }

    /// <summary>
    /// Returns the byte length of the next value so it can be skipped.
    /// </summary>
    interface IReadNextDecoder { int Read(byte[] bytes, int offset); }
}
