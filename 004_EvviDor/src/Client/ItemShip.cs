/*
 * Networked pickup carrier that shows an item's icon and, for trigger-type items, holds an
 * instance of the item as a child. The item id arrives in the synced variables. RPC 1 lets a given
 * player trigger the held item as a Positive use, and RPC 2 lobs the carrier along a parabola to a
 * target point. On network destroy it removes the held item and disables the mover.
 */
namespace EvviDor.Client
{
    using Krowten;
    using Krowten.Core;
    using UnityEngine;
    using UnityEngine.Networking;
    using EvviDor.Shared.Component;
    using EvviDor.Shared.Config;
    using EvviDor.Shared.Interface;
    using EvviDor.Shared.Type;

    public class ItemShip : NetBehaviour, IPoolable
    {
        [System.NonSerialized]
        public int itemId;
        
        [System.NonSerialized]
        public ItemObject item;

        [SerializeField]
        private SpriteRenderer _renderer;

        private RigidMover _mover;

        private void Awake()
        {
            _mover = GetComponent<RigidMover>();
        }

        protected override void OnPubVars(NetworkReader reader, bool init)
        {
            itemId = (int) reader.ReadPackedUInt32();
            var config = ConfigObject<ItemConfig>.Find(itemId);
            
            if (config)
            {
                _renderer.sprite = Util.Icon(config);
                
                if (config.UseType == ItemUseType.Trigger)
                {
                    // Only trigger-type items get an instance, and RpcTriggerItem needs one to act.
                    item = Instantiate(Util.Item(config), transform, false);
                }
            }
        }

        [Rpc(1)]
        public void RpcTriggerItem(NetworkMessage netMsg)
        {
            // Triggers sent to a carrier of a non-trigger item are ignored before the message is
            // read.
            if(!item) return;

            var triggerer = netMsg.reader.ReadObject<Player>();

            if(!triggerer) return;
            
            item.ItemUsing(triggerer, UseType.Positive);
        }

        [Rpc(2)]
        public void RpcParabolaMove(NetworkMessage netMsg)
        {
            var to = netMsg.reader.ReadVector2();
            
            if (!_mover)
            {
                _mover = gameObject.AddComponent<ParaMover>();
            }
            
            // A ParaMover is added only when Awake found no RigidMover. If the existing mover is a
            // RigidMover that is not a ParaMover, this cast throws.
            var para = (ParaMover) _mover;
            para.flatHeight = 8;

            para.StartMovement(transform.position, to - (Vector2) transform.position, 0.6f);
        }

        public void PoolReset(bool init, int index)
        {
        }

        public override void OnNetDestroy()
        {
            if (item)
            {
                Destroy(item.gameObject);
            }

            if (_mover)
            {
                _mover.Enabled(false);
            }
        }
    }
}
