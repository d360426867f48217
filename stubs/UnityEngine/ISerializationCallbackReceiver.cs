// Stand-in for Unity's ISerializationCallbackReceiver: told before its fields are read out and after they are
// filled in, by JsonUtility and by Instantiate's copy.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
