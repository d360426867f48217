using System.Reflection.Emit;
using MessagePack.Formatters;
using MessagePack.Internal;

namespace MessagePack.Internal
{
    /// <summary>
    /// Returns the number of bytes written from offset; the buffer may be replaced through ref.
    /// </summary>
    internal delegate int AnonymousSerializeFunc<T>(
        byte[][] stringByteKeysField,
        object[] customFormatters,
        ref byte[] bytes,
        int offset,
        T value,
        IFormatterResolver resolver);

    /// <summary>
    /// readSize reports how many bytes were consumed.
    /// </summary>
    internal delegate T AnonymousDeserializeFunc<T>(
        object[] customFormatters,
        byte[] bytes,
        int offset,
        IFormatterResolver resolver,
        out int readSize);
}
