/*
 * Handles the client side of choosing talents for a networked object. A TalentPoint RPC carries a
 * point uid and the offered talent ids, which are passed to the scene's TalentBar. The player's
 * pick goes back through CommandSelectTalent as the uid and the talent id. The server answers with
 * a SelectTalent RPC whose compressed talent id is looked up in TalentConfig and added to the
 * local list. ClearTalent empties that list and destroys the tracked talent objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Krowten;
using Krowten.Core;
using EvviDor.Shared.Config;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Client
{
    public class TalentMonitor : NetBehaviour
    {
        public struct TalentData
        {
            public int id;
            public TalentType type;
            public int level;
        }

        [SerializeField]
        private Transform _foot;
        private Animator _healAnim;
        private List<TalentData> _talents = new List<TalentData>();
        private HashSet<Component> _talentObjects = new HashSet<Component>();

        private void Awake()
        {
        }

        [Rpc(RpcCode.TalentPoint)]
        private void RpcTalentPoint(NetworkMessage netMsg)
        {
            // The point's uid and the talents it offers (pu n × pu id), for the talent bar to choose from.
            var uid = (int)netMsg.reader.ReadPackedUInt32();
            // The count comes before the ids and both are packed uints, so an empty offer is just
            // a count of zero.
            var tids = new int[netMsg.reader.ReadPackedUInt32()];
            for (int i = 0; i < tids.Length; i++)
            {
                tids[i] = (int)netMsg.reader.ReadPackedUInt32();
            }
            // Looks up the TalentBar in the scene each time this message arrives.
            FindObjectOfType<TalentBar>().SetTalentId(uid, tids);
        }

        public void CommandSelectTalent(int uid, int tid)
        {
            // StartCommand and FinishCommand bracket the writes. The uid-then-tid order must match
            // what the server reads.
            var writer = StartCommand(RpcCode.SelectTalent);
            writer.WritePackedUInt32((uint)uid);
            writer.WritePackedUInt32((uint)tid);
            FinishCommand();
        }

        [Rpc(RpcCode.SelectTalent)]
        private void RpcAddTalent(NetworkMessage netMsg)
        {
            var talentId = netMsg.reader.Deserialize<int>(SerializeType.Compress);
            AddTalent(talentId);
        }

        public void RpcResetTalent(NetworkMessage netMsg)
        {
            ClearTalent();
        }

        protected override void OnPubVars(NetworkReader reader, bool init)
        {

        }

        private void AddTalent(int talentId)
        {
            var conf = ConfigObject<TalentConfig>.Find(talentId);
            // Ids that have no TalentConfig entry are ignored without logging.
            if (conf == null)
                return;

            // The config's type is narrowed to a byte before the cast to TalentType.
            var type = (TalentType)(byte)conf.type;

            _talents.Add(new TalentData() { id = talentId, type = type});
        }

        [Rpc(RpcCode.TalentEffect)]
        private void RpcTalentEffect(NetworkMessage netMsg)
        {
            var id = netMsg.reader.Deserialize<int>(SerializeType.Compress);
            var conf = ConfigObject<TalentConfig>.Find(id);
            if (!conf)
            {
                Debug.LogError("talent effect error:" + id);
                return;
            }
        }

        private void ClearTalent()
        {
            _talents.Clear();
            foreach (var obj in _talentObjects)
            {
                Destroy(obj.gameObject);
            }
        }
    }
}
