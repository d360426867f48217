/*
 * Networked item whose id is its configured item id; a child SkillBehaviour does the actual work.
 * When the use type matches, ItemUsing hands the skill to a player and starts it through that
 * player's state gate. UseOut marks the item spent, and the item then destroys its own GameObject
 * once the skill is no longer active.
 */
namespace EvviDor.Client
{
    using UnityEngine;
    using EvviDor.Shared.Config;
    using EvviDor.Shared.Type;

    public class ItemObject : Krowten.NetBehaviour
    {
        [ConfigId(typeof(ItemConfig))]
        public int itemId;

        [System.NonSerialized]
        public bool useOut;

        [System.NonSerialized]
        public ItemConfig config;

        [System.NonSerialized]
        public SkillBehaviour behavior;

        public override int id
        {
            get { return itemId; }
        }

        public Player player
        {
            get { return behavior.owner; }
        }
        
        private void Awake()
        {
            config = ConfigObject<ItemConfig>.Find(itemId);
            behavior = GetComponentInChildren<SkillBehaviour>();
        }

        public void UseOut()
        {
            // Repeat calls do nothing, so the indicator is removed only once.
            if (useOut) return;
            useOut = true;
            behavior.DestroyIndicator();
        }

        private void LateUpdate()
        {
            if (!useOut) return;
            if (behavior.activated) return;
            Destroy(gameObject);
        }

        public void ItemUsing(Player user, UseType type)
        {
            // The owner is assigned before the gate check, so it changes even when the skill
            // cannot start.
            if (behavior.useType == type) {
                behavior.owner = user;
                var gate = user.behaviour.stater;
                if (gate.CanState(behavior))
                {
                    gate.StartActor(behavior, false);
                }
            }
        }

        public void ItemUseOut()
        {
            // Stops a passive (Negative) skill the item keeps running before marking the item spent.
            Shutdown(UseType.Negative);
            UseOut();
        }

        public void Shutdown(UseType type)
        {
            if (behavior.useType == type) {
                behavior.Shutdown();
            }
        }
    }
}
