// Stand-in for Unity's Renderer: holds its material and settings; nothing drawn. Every renderer starts with the
// one default material; asking for material makes the renderer its own copy, as in Unity.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        static readonly Material defaultMaterial = new Material { name = "Default-Material" };
        Material shared = defaultMaterial;
        [NonSerialized] Material owned;
        bool isEnabled = true;

        public bool enabled { get => isEnabled; set => isEnabled = value; }
        public Material sharedMaterial { get => shared; set => shared = value; }

        public Material material
        {
            get
            {
                if (owned == null || shared != owned) shared = owned = shared != null ? new Material(shared) : new Material { name = "Default-Material" };
                return owned;
            }
        }

        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;
    }
}
