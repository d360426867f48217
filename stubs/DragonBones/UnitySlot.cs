// Stand-in for DragonBones' UnitySlot: a slot shown by a GameObject (renderDisplay) with a MeshRenderer.
using UnityEngine;

namespace DragonBones
{
    public class UnitySlot : Slot
    {
        public GameObject renderDisplay { get; internal set; }
        public MeshRenderer meshRenderer { get; internal set; }
    }
}
