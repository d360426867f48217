// Stand-in for Unity's ContactFilter2D: the layers that a Collider2D cast looks at (all of them unless
// useLayerMask).
namespace UnityEngine
{
    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;

        internal int Mask { get { return useLayerMask ? layerMask.value : ~0; } }
    }
}
