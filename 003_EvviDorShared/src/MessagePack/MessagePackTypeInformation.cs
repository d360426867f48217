namespace MessagePack
{
    /// <summary>
    /// Broad MessagePack value kinds.
    /// </summary>
    public enum MessagePackType : byte
    {
        Unknown = 0,
        Integer,
        Nil,
        Boolean,
        Float,
        String,
        Binary,
        Array,
        Map,
        Extension,
    }

    /// <summary>
    /// Limits of the MessagePack fix formats that fit into a single header byte.
    /// </summary>
    public static class MessagePackRange
    {
        public const int MinFixNegativeInt = -32;
        public const int MaxFixNegativeInt = -1;
        public const int MaxFixPositiveInt = 127;
        public const int MinFixStringLength = 0;
        public const int MaxFixStringLength = 31;
        public const int MaxFixMapCount = 15;
        public const int MaxFixArrayCount = 15;
    }

    public static class ReservedMessagePackExtensionTypeCode
    {
        /// <summary>
        /// Negative extension type codes are reserved by the MessagePack spec.
        /// </summary>
        public const sbyte DateTime = -1;
    }
}
