// Stand-in for Unity's UnityWebRequestAsyncOperation: the operation of a sent UnityWebRequest.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }
}
