/*
 * Registers a handler under the Settlement name with the Deactive load type; its
 * OnOperationResponse does nothing, so messages routed to it have no effect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fennono;

namespace EvviDor.Client
{
    public class SettlementHandler : HandlerBase
    {
        protected override void Awake()
        {
            base.Awake();
            CurHandlerType.HandlerName = HandlerName.Settlement;
            CurHandlerType.ObjectOnLoadType = ObjectOnLoadType.Deactive;
        }

        public override void OnOperationResponse(EMsgType opCode, byte[] data)
        {

        }

        private void GameBalanceBrdHandler(byte[] data)
        {

        }
    }
}
