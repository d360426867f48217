using UnityEngine;

namespace EvviDor.Client
{
    /// <summary>
    /// One predicted step of the local player: input time, move direction and predicted position.
    /// </summary>
    public struct Footprint
    {
        public float time;
        public Vector2 dir;
        public Vector2 pos;
    }
}
