namespace MessagePack
{
    /// <summary>
    /// Hooks called around MessagePack serialization of the implementing object.
    /// </summary>
    public interface IMessagePackSerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

}
