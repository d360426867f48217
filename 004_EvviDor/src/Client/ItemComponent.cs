/*
 * Keeps the client copy of a player's item slots in step with network updates. OnPubVars reads add
 * and update records by slot index, spawning an ItemObject under this player, registering its net
 * id and starting its authority when this component has authority; OnPriVars applies a cooldown
 * bonus. Each ItemSlot holds a quantity, the spawned item and a cooldown whose length is the
 * item's configured cooldown reduced by bonusItemCd. Events report additions, removals, quantity
 * changes and cooldown starts. Awake must run before slots are used, since it sets each slot's
 * user.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

using Krowten;
using Krowten.Core;
using EvviDor.Shared.Config;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;


namespace EvviDor.Client {

    [Serializable]
    public class ItemSlot {
        /// <summary>
        /// slotId is the key for FindSlot, separate from the array position that FindSlotOfIndex
        /// uses.
        /// </summary>
        public byte         slotId;
        [NonSerialized]
        public byte         quantity;
        [NonSerialized]
        public ItemObject   item;
        [NonSerialized]
        public ItemComponent user;
        [NonSerialized]
        public Interval     cooldown;

        public ItemSlot() {
            cooldown = new Interval();
        }

        public bool HasItem() {
            // The Unity bool check on item also fails for a destroyed item.
            return quantity > 0 && item;
        }

        public bool CanUse() {
            return HasItem() && cooldown;
        }

        public SkillBehaviour behaviour {
            get { return item.behavior; }
        }

        public void OnStartCd() {
            cooldown.Start();
        }

        public void Cooldown(float cd) {
            // cd is the fraction taken off the configured cooldown; with cooldown 10 and cd 0.2
            // the length is 8.
            cooldown.length = item.config.cooldown * (1 - cd);
        }

        /// <summary>
        /// Quantity and cooldown are cleared as well as the item, so HasItem is false afterwards
        /// even if item was already null.
        /// </summary>
        public void Vanish() {
            if(item) {
                item.ItemUseOut();
            }
            item = null;
            quantity = 0;
            cooldown.Reset();
        }

        /// <summary>
        /// Instantiates the configured item under the user's transform, records slotId as the
        /// behaviour index, and applies the current bonusItemCd to the new cooldown length.
        /// </summary>
        public ItemObject SpawnNewItem(int id, byte times, int netId) {
            ItemObject newItem = Util.Item(ItemConfig.Find(id));
            item = UnityEngine.Object.Instantiate(newItem, user.transform, false);
            item.behavior.index = slotId;
            item.ItemUsing(user.owner, UseType.Negative);
            quantity = times;
            Cooldown(user.bonusItemCd);
            return item;
        }
    }

    public class ItemComponent : NetBehaviour {
        public ItemSlot[]       slots;
        [NonSerialized]
        public Player           owner;
        [NonSerialized]
        public float            bonusItemCd = 0;

        public event Action<ItemSlot>   onItemCd;
        public event Action<ItemSlot>   onItemAdd;
        public event Action<ItemSlot>   onItemRemove;
        public event Action<ItemSlot>   onItemUpdate;

        /// <summary>
        /// Per-slot dirty bits: index 0 uses OpAdd1 and OpUpdate1, index 1 uses OpAdd2 and
        /// OpUpdate2.
        /// </summary>
        public const byte OpAdd1 = 1;
        public const byte OpAdd2 = 3;
        public const byte OpUpdate1 = 2;
        public const byte OpUpdate2 = 4;

        public const byte ItemCd = 1;

        void Awake() {
            owner = GetComponent<Player>();
            for(int i = 0; i < slots.Length; i++) {
                slots[i].user = this;
            }
        }

        public ItemSlot FindSlot(int slotId) {
            for(int i = 0, size = slots.Length; i < size; ++i) {
                var slot = slots[i];
                if(slot.slotId == slotId) {
                    return slot;
                }
            }
            return null;
        }

        public ItemSlot FindSlotOfIndex(int index) {
            if(index < 0 || index >= slots.Length) {
                return null;
            }
            return slots[index];
        }

        protected override void OnPubVars(NetworkReader reader, bool init) {
            // An initial snapshot always carries add records for both slot indices, read in the
            // order 0 then 1.
            if(init) {
                OnItemAdd(reader, 0);
                OnItemAdd(reader, 1);
                return;
            }
            // Records are read in a fixed order, adds for indices 0 and 1 and then updates for 0
            // and 1, each only when its dirty bit is set.
            if(IsDirty1(OpAdd1)) {
                OnItemAdd(reader, 0);
            }
            if(IsDirty1(OpAdd2)) {
                OnItemAdd(reader, 1);
            }
            if(IsDirty1(OpUpdate1)) {
                OnItemChange(reader, 0);
            }
            if(IsDirty1(OpUpdate2)) {
                OnItemChange(reader, 1);
            }
        }

        protected override void OnPriVars(NetworkReader reader, bool init) {
            if(init) {
                // On init this block's dirty bits come from the stream before any value is read,
                // so IsDirty3 has something to test.
                dirtyBits3 = (int)reader.ReadPackedUInt32();
            }
            // Either flag means a slot index byte and a packed Int16 follow; the Int16 is turned
            // into the bonus value by ToFloat.
            if(IsDirty3(ItemCd) || IsDirty2(ItemCd)) {
                BonusItemCd(reader.ReadByte(), reader.ReadInt16().ToFloat());
            }
        }

        /// <summary>
        /// The bonus is stored for later spawns and, if that slot holds an item, its cooldown
        /// length is recomputed now.
        /// </summary>
        private void BonusItemCd(byte slotInd, float value){
            bonusItemCd = value;
            var slot = FindSlotOfIndex(slotInd);
            if(slot != null && slot.HasItem()) {
                slot.Cooldown(bonusItemCd);
            }
        }

        void OnItemAdd(NetworkReader reader, int index) {
            var slot = FindSlotOfIndex(index);
            if(slot != null ) {
                int id = reader.ReadPackedInt32();
                // An id of 0 means no item: the record stops here, with no quantity or net id
                // read.
                if(id == 0) {
                    return;
                }

                // Any item already in the slot is vanished before the replacement is spawned.
                if(slot.HasItem()) {
                    slot.Vanish();
                }
                byte times = reader.ReadByte();
                int netId = reader.ReadPackedInt32();
                ItemObject item = slot.SpawnNewItem(id, times, netId);
                ClientSimple.RegisterObject(item.identity, netId);
                // Authority is started here only when this component already has it; OnAuthority
                // handles items that were added earlier.
                if(authority) {
                    item.identity.StartAuthority(conn);
                }

                if(onItemAdd != null) {
                    onItemAdd(slot);
                }
            }
        }

        /// <summary>
        /// When authority arrives later, each held item gets authority and onItemAdd fires again,
        /// so listeners see those slots added a second time.
        /// </summary>
        public override void OnAuthority() {
            var length = slots.Length;
            for (int i = 0; i < length; i++) {
                var slot = slots[i];
                if(!slot.HasItem()) {
                    continue;
                }
                slot.item.identity.StartAuthority(conn);
                if(onItemAdd != null) {
                    onItemAdd(slot);
                }
            }
        }

        void OnItemChange(NetworkReader reader, int index) {
            var slot = FindSlotOfIndex(index);
            if(slot != null) {
                byte quantity = reader.ReadByte();
                // quantity is a byte, so only 0 reaches this branch; onItemRemove fires even when
                // the slot was already empty.
                if(quantity <= 0) {
                    if(slot.HasItem()) {
                        slot.Vanish();
                    }
                    if(onItemRemove != null) {
                        onItemRemove(slot);
                    }
                } else {
                    slot.quantity = quantity;
                    if(onItemUpdate != null) {
                        onItemUpdate(slot);
                    }
                }
            }
        }

        public bool TryUseItem(int slotId, out ItemSlot itemSlot) {
            // Lookup is by slotId, not by array index.
            itemSlot = FindSlot(slotId);
            if(itemSlot == null || !itemSlot.HasItem()) {
                return false;
            }
            OnUseItem(itemSlot);
            return true;
        }

        public void OnUseItem(ItemSlot slot){
            // The cooldown and onItemCd start only when quantity is above 1, and quantity itself
            // is not changed here.
            if(slot.quantity > 1) {
                slot.OnStartCd();
                if(onItemCd != null) {
                    onItemCd(slot);
                }
            }
        }
    }
}
