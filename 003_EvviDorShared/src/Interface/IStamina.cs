/*
 * Contract for an object with stamina, a cap and a rate, able to spend and recover it.
 */
using Krowten.Core;

namespace EvviDor.Shared.Interface
{
    public interface IStamina
    {
        float stamina { get; set; }
        float maxStamina { get; set; }
        float staminaSpeed { get; set; }

        bool CostStamina(int value);
        void RecoverStamina();
    }
}
