/*
 * Applies a damage template to a victim. The point overloads work out a victim and a hit point,
 * store the template in lastDamage along with that position and the victim, and pass it on. The
 * final overload looks for a DamageWatcher on the victim or any of its parents. If it finds one,
 * it jitters the value by floatValue, invokes preDamage, hands the damage to the watcher and
 * invokes postDamage. If it finds none, it does nothing.
 */
using UnityEngine;
using EvviDor.Shared.Component;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Component
{
    public delegate void DamageInjectDelegate(DamageInjector inj, ref Damage dmg);

    public class DamageInjector : MonoBehaviour
    {
        /// <summary>
        /// Random jitter range. Random.Range on ints excludes the maximum, so 3 adds a value from
        /// -3 to 2, and 0 turns jitter off.
        /// </summary>
        public short floatValue = 3;
        [System.NonSerialized]
        public Damage damage;
        [System.NonSerialized]
        public Damage lastDamage;
        public Event<Damage> preDamage = new Event<Damage>();
        public Event<Damage> postDamage = new Event<Damage>();
        public void CopyEvent(DamageInjector other)
        {
            preDamage.Copy(other.preDamage);
            postDamage.Copy(other.postDamage);
        }
        public void ClearEvent()
        {
            preDamage.Clear();
            postDamage.Clear();
        }
        public void Injector(UnityEngine.Component com)
        {
            Injector(com.gameObject, com.transform.position);
        }
        public void Injector(RaycastHit2D hit)
        {
            Injector(hit.collider.gameObject, hit.point);
        }
        public void Injector(GameObject victim)
        {
            Injector(victim, victim.transform.position);
        }
        public void Injector(GameObject victim, Vector2 point)
        {
            // Every point-based injection overwrites lastDamage, so it holds only the latest hit's
            // position and victim.
            lastDamage = damage;
            lastDamage.pos = point;
            lastDamage.to = victim;
            Injector(victim, lastDamage);
        }
        public void Injector(GameObject victim, Damage dmg)
        {
            // GetComponentInParent checks the victim itself first and then its ancestors, so a
            // watcher on a root object covers all its child colliders.
            var watcher = victim.GetComponentInParent<DamageWatcher>();
            if (watcher)
            {
                if (floatValue != 0)
                {
                    dmg.value += (short)Random.Range(-floatValue, floatValue);
                }
                preDamage?.Invoke(dmg);
                watcher.TakeDamage(dmg);
                postDamage?.Invoke(dmg);
            }
        }
    }
}
