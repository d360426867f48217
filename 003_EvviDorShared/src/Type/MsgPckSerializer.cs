/*
 * Plugs MessagePack into the Krowten.Core Serializer contract. When type equals
 * SerializeType.Compress it uses the LZ4 MessagePack serializer, and otherwise plain MessagePack,
 * so writer and reader must pass the same type.
 */
using System;
using MessagePack;
using Krowten.Core;

namespace EvviDor.Shared.Type
{
    public class MsgPckSerializer : Serializer
    {
        public override T Deserialize<T>(byte[] bytes, int type)
        {
            return type == SerializeType.Compress ? LZ4MessagePackSerializer.Deserialize<T>(bytes) : MessagePackSerializer.Deserialize<T>(bytes);
        }

        public override byte[] Serialize<T>(T entry, int type)
        {
            return type == SerializeType.Compress ? LZ4MessagePackSerializer.Serialize(entry) : MessagePackSerializer.Serialize(entry);
        }
    }
}
