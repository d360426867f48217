// Stand-in for Unity's UNET NetworkError: transport error codes, Unity's names and values.
namespace UnityEngine.Networking
{
    public enum NetworkError
    {
        Ok,
        WrongHost,
        WrongConnection,
        WrongChannel,
        NoResources,
        BadMessage,
        Timeout,
        MessageToLong,
        WrongOperation,
        VersionMismatch,
        CRCMismatch,
        DNSFailure,
        UsageError,
    }
}
