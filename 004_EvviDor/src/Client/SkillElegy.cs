/*
 * Thunder skill driven by two RPCs. The first spawns a bolt marker and a range display at each
 * position sent. The second turns every stored bolt into a blast and a strike effect and removes
 * all markers. The cast callbacks themselves are empty, so all visuals come from these RPCs, and
 * the mute time equals the precast time.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using Krowten.Core;

using EvviDor.Shared.Tool;

using GameObject = UnityEngine.GameObject;
using Component = EvviDor.Shared.Component;

namespace EvviDor.Client
{
    public class SkillElegy : SkillPositive 
    {
        const int ThunderBolt = 0;
        const int ThunderMark = 1;

        [SerializeField]
        private GameObject thunderBolt;
        [SerializeField]
        private GameObject thunderBlast;
        [SerializeField]
        private Component.Destroyer thunderStrike;
        [SerializeField]
        private TexasRanger thunderRanger;

        /// <summary>
        /// These are initial capacities only; the lists grow if more bolts arrive.
        /// </summary>
        List<GameObject> _thunderbolts = new List<GameObject>( 10 );
        List<TexasRanger> _rangers = new List<TexasRanger>( 10 );

        public override float muteTime { get { return precastTime; } }

        protected override void OnStartCast()
        {
        }

        protected override void OnPreCasting( float time )
        {
        }

        protected override void OnStartCasting()
        {
        }

        [Rpc( ThunderBolt )]
        void RpcThunderBolt( NetworkMessage netMsg )
        {
            // The payload is a count byte followed by that many short vectors. Several ThunderBolt
            // messages before a ThunderMark accumulate in the lists.
            byte amount = netMsg.reader.ReadByte();
            for( int i = 0; i < amount; i ++ )
            {
                Vector2 position = netMsg.reader.ReadShortVector2();
                _thunderbolts.Add( GameObject.Instantiate( thunderBolt, position, Quaternion.identity ) );
                var ranger = GameObject.Instantiate( thunderRanger, position, Quaternion.identity );
                // The range display is sized by skillRadius, so it scales with the owner's form.
                ranger.StartRanger( position, skillRadius, -1 );
                _rangers.Add( ranger );
            }
        }

        [Rpc( ThunderMark )]
        void RpcThunderFall( NetworkMessage netMsg )
        {
            // Effects spawn at each bolt's current position before the bolt is destroyed. Both
            // lists are then emptied, so the next ThunderBolt starts fresh.
            foreach( var bolt in _thunderbolts )
            {
                var position = bolt.transform.position;
                GameObject.Instantiate( thunderBlast, position, Quaternion.identity );
                GameObject.Instantiate( thunderStrike, position, Quaternion.identity );
                GameObject.Destroy( bolt );
            }
            _thunderbolts.Clear();
            for( int i = 0; i < _rangers.Count; i ++ )
            {
                GameObject.Destroy( _rangers[i].gameObject );
            }
            _rangers.Clear();
        }
    }
}
