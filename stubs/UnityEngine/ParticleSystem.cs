// Stand-in for Unity's ParticleSystem: a component that would emit particles; nothing plays.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
    }
}
