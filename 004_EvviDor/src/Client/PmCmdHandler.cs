/*
 * Handles replies to PM commands. Every payload is parsed as a PmCmdRes whatever its opcode;
 * success is logged, and an unknown error is logged with the server's ErrorMsg.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Fennono;
using EvviDor.Shared;

namespace EvviDor.Client
{
    public class PmCmdHandler : HandlerBase
    {
        protected override void Awake()
        {
            base.Awake();
            CurHandlerType.HandlerName = HandlerName.PmCmd;
            CurHandlerType.ObjectOnLoadType = ObjectOnLoadType.Active;
        }

        public override void OnOperationResponse(EMsgType opCode, byte[] data)
        {
            PmCmdRes msg = PmCmdRes.Parser.ParseFrom(data);
            // Results other than these two are dropped without a log.
            switch (msg.Result)
            {
                case PmCmdRes.Types.EResult.Succeed:
                    Debug.Log("PM命令成功");
                    break;

                case PmCmdRes.Types.EResult.UnknowError:
                    Debug.LogError("PM命令失败, " + msg.ErrorMsg);
                    break;
            }
        }
    }
}
