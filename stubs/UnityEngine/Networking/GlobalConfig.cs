// Stand-in for Unity's UNET GlobalConfig: inspector data only; nothing reads it.
using System;

namespace UnityEngine.Networking
{
    [Serializable]
    public class GlobalConfig
    {
    }
}
