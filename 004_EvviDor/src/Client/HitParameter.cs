using UnityEngine;
using UnityEngine.Networking;

namespace EvviDor.Client
{
    /// <summary>
    /// A hit reported by the server: the hit point, and the rpc reader positioned after it for
    /// any further hit data.
    /// </summary>
    public class HitParameter
    {
        public Vector2 point;
        public NetworkReader reader;
    }
}
