using Fennono;

namespace EvviDor.Client
{
    /// <summary>
    /// Answers RegisterPanel's RegPlayer request: a new account logs in at once with its token
    /// ("DirectLogin"), a refusal shows in a message box. It goes with the login scene, as the panel
    /// does.
    /// </summary>
    public class RegisterHandler : HandlerBase
    {
        protected override void Awake()
        {
            base.Awake();
            CurHandlerType.HandlerName = HandlerName.Register;
            CurHandlerType.ObjectOnLoadType = ObjectOnLoadType.Destroy;
        }

        public override void OnOperationResponse(EMsgType opCode, byte[] data)
        {
            RegPlayerRes msg = RegPlayerRes.Parser.ParseFrom(data);
            switch (msg.Result)
            {
                case RegPlayerRes.Types.EResult.Succeed:
                    DispatchMessage("DirectLogin", msg.Token);
                    break;

                case RegPlayerRes.Types.EResult.VerifyCodeError:
                    ShowSingleBtnMsgPanel("验证码错误", "确定");
                    break;

                case RegPlayerRes.Types.EResult.VerifyCodeTimeout:
                    ShowSingleBtnMsgPanel("验证码失效", "确定");
                    break;

                case RegPlayerRes.Types.EResult.PlayerExist:
                    ShowSingleBtnMsgPanel("该手机号已注册", "确定");
                    break;

                default:
                    ShowSingleBtnMsgPanel("未知错误", "确定");
                    break;
            }
        }
    }
}
