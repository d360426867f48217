namespace MessagePack
{
    /// <summary>
    /// Token kinds of the small JSON reader.
    /// </summary>
    internal enum TinyJsonToken
    {
        None,
        StartObject,
        EndObject,
        StartArray,
        EndArray,
        Number,
        String,
        True,
        False,
        Null
    }

    internal enum ValueType : byte
    {
        Null, True, False, Double, Long, ULong, Decimal, String
    }
}
