/*
 * Contract for a typed behaviour that can be enabled, disabled or broken.
 */
using EvviDor.Shared.Type;
using EvviDor.Shared.Tool;

namespace EvviDor.Shared.Interface
{
    public interface IBehaviour
    {
        BehaviourType btype { get; }
        void Enable();
        void Disable();
        void Break();
    }
}
