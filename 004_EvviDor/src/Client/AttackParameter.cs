using UnityEngine;
using UnityEngine.Networking;

namespace EvviDor.Client
{
    /// <summary>
    /// An attack received from the server: the attack position and direction, and the rpc reader
    /// positioned after them for the attack's own data.
    /// </summary>
    public class AttackParameter
    {
        public Vector2 pos;
        public Vector2 dir;
        public NetworkReader reader;
    }
}
