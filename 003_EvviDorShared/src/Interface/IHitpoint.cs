/*
 * Hit point holder; DamageWatcher forwards each received Damage to TakeDamage.
 */
using UnityEngine;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Interface
{
    public interface IHitpoint
    {
        int hitpoint { get; set; }
        int maxHitpoint { get; set; }
        bool TakeDamage(Damage damage);
    }

}
