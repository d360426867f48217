using UnityEngine;

namespace EvviDor.Shared.Constant
{
    /// <summary>
    /// Fixed values shared by the client's presentation code.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Offset of the walk dust from the character's bottom point, for a character facing
        /// right; WalkSand mirrors it for the other side. Zero puts the dust at the bottom point.
        /// </summary>
        public static Vector2 walkSandOffset;
    }
}
