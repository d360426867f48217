// Stand-in for Unity's Input: answers from a state that the player program's input stand-in sets (SetAxis);
// an axis never set is at rest (0).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// The stand-in's own: sets a virtual axis ("Horizontal", "Vertical", ...) to -1..1.
        public static void SetAxis(string axisName, float value) => axes[axisName] = Mathf.Clamp(value, -1f, 1f);

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }
}
