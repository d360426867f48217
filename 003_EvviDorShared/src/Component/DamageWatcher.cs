/*
 * Relays damage to a registered IHitpoint. With auto set, Awake registers the nearest IHitpoint on
 * this object or a parent. Without it, Register must be called before TakeDamage, or the damage is
 * logged and dropped.
 */
using UnityEngine;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Component
{
    public class DamageWatcher : MonoBehaviour
    {
        public bool auto;
        public IHitpoint hitpoint;
        void Awake()
        {
            if (auto) Register(GetComponentInParent<IHitpoint>());
        }
        public void Register(IHitpoint value)
        {
            hitpoint = value;
        }
        public void TakeDamage(Damage damage)
        {
            if (hitpoint == null)
            {
                Debug.LogError("damage watcher not registed");
                return;
            }
            hitpoint.TakeDamage(damage);
        }
    }
}
