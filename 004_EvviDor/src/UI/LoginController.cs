using UnityEngine;
using EvviDor.Client;
using EvviDor.Model;
using Fennono;

namespace EvviDor.UI
{
    /// <summary>
    /// Login scene controller. It opens the login screen; after a successful login it fetches the
    /// player's info; a player without a nickname is sent to NickNameUiew, everyone else goes on to
    /// the server choice and from there to the lobby.
    /// </summary>
    public class LoginController : MonoBehaviour
    {
        public static LoginController current;

        void Awake()
        {
            current = this;
            MasterClient.Register(EMsgType.MsgPlayerInfo, new MsHandler(this, OnPlayerInfoResponse));
        }

        void Start()
        {
            BaseUiew<LoginUiew>.Open();
        }

        public void RequestPlayerInfo()
        {
            MasterClient.Send(EMsgType.MsgPlayerInfo, new PlayerInfoReq());
        }

        void OnPlayerInfoResponse(byte[] data)
        {
            var res = PlayerInfoRes.Parser.ParseFrom(data);
            if (res.Result == PlayerInfoRes.Types.EResult.Succeed)
            {
                Models.player.ParseFrom(res);
                if (string.IsNullOrEmpty(Models.player.nickName))
                {
                    BaseUiew<NickNameUiew>.Open();
                }
                else
                {
                    BaseUiew<LoginUiew>.current.SwitchBetweenLoginAndServer(false);
                }
            }
        }
    }
}
