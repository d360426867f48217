/*
 * On cast start, spawns a heal effect, sets its Destroyer to LifeType.Destroy and makes its
 * Follower track the owner's transform.
 */
using UnityEngine;
using EvviDor.Shared.Component;

namespace EvviDor.Client {
    public class ItemHealHerb : SkillPositive, IItemBehaviour {
        public GameObject healVfx;
        protected override void OnStartCast() {
            GameObject vfx = Instantiate(healVfx);
            vfx.GetComponent<Destroyer>().type = LifeType.Destroy;
            vfx.GetComponent<Follower>().follow = owner.transform;
        }
    }
}
