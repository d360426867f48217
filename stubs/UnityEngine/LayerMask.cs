// Stand-in for Unity's LayerMask: the layers that the code names, with fixed numbers (Default is Unity's
// built-in layer 0; the game's own layers take the first user layers from 8 on).
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Serializable]
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "Ground", 8 }, { "Projectile", 9 }, { "Player", 10 }, { "Misc", 11 },
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        /// -1 for a name that is no layer, as in Unity.
        public static int NameToLayer(string layerName)
        {
            return layerName != null && layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
    }
}
