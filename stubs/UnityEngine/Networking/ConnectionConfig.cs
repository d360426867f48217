// Stand-in for Unity's UNET ConnectionConfig: inspector data only; every client has channels 0 (reliable) and 1 (unreliable) over one TCP stream.
using System;

namespace UnityEngine.Networking
{
    [Serializable]
    public class ConnectionConfig
    {
    }
}
