// Stand-in for Unity's ContactFilter2D: the layers that a Collider2D cast looks at (all of them unless
// useLayerMask).
namespace UnityEngine
{
    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;
        public bool useTriggers;

        /// Whether the filter filters anything, as Unity has it (triggers left out, or a layer mask used).
        public bool isFiltering { get { return !useTriggers || useLayerMask; } }

        internal int Mask { get { return useLayerMask ? layerMask.value : ~0; } }
    }
}
