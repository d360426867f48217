/*
 * Popup shown when another player sends an invitation. The "ShowInvitorInfo" message fills it from
 * a BeFriendInviteBrd and stores the inviter's id, which the agree button later sends back in an
 * AgreeInviteReq.
 */
using Google.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using Fennono;
using EvviDor.Client;

namespace EvviDor.UI
{
    public class InviteMessagePanel : BaseUiew
    {
        public Button AgreeBtn;
        public Button RefuseBtn;
        public Button IgnoreBtn;
        public Image HeadIcon;
        public Text NameText;
        public Text GameModeText;
        public Image DanImage;
        public Text FromText;
        public Text DesText;

        /// <summary>
        /// Set only by ShowInvitorInfo; it keeps its default of 0 if agree is pressed before any
        /// invitation has arrived.
        /// </summary>
        int _invitorId;

        protected override void Awake()
        {
            base.Awake();
            uiewType.IsClearOther = false;
            uiewType.UiPanelName = UIPanelName.InviteMessage;
            uiewType.UiPanelType = UIPanelType.PopUp;
            uiewType.UiPanelShowMode = UIPanelShowMode.ReverseChange;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Translucence;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Deactive;

            ReceiveMessage("ShowInvitorInfo", ShowInvitorInfo);
        }

        private void Start()
        {
            AgreeBtn.onClick.AddListener(OnAgreeBtnClicked);
            RefuseBtn.onClick.AddListener(OnRefuseBtnClicked);
            IgnoreBtn.onClick.AddListener(OnIgnoreBtnClicked);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DeleteMessage("ShowInvitorInfo", ShowInvitorInfo);
        }

        private void OnAgreeBtnClicked()
        {
            //请求加入一场游戏
            AgreeInviteReq req = new AgreeInviteReq() { FriendId = _invitorId };
            // Agreeing only sends the request; the panel is not closed here.
            controller.SendRequest(EMsgType.MsgAgreeInvite, req.ToByteArray());
        }

        // The protocol has no refusal: refusing or ignoring only closes the invitation.
        private void OnRefuseBtnClicked()
        {
            CloseUIPanel(UIPanelName.InviteMessage);
        }

        private void OnIgnoreBtnClicked()
        {
            CloseUIPanel(UIPanelName.InviteMessage);
        }

        private void ShowInvitorInfo(object obj)
        {
            // The as cast yields null both for a null payload and for a payload of another type,
            // and either case closes the panel.
            BeFriendInviteBrd data = obj as BeFriendInviteBrd;
            if (data == null)
            {
                CloseUIPanel(UIPanelName.InviteMessage);
                return;
            }
            // 头像
            _invitorId = data.FriendId;
            // The inviter's head value is only logged; HeadIcon is not updated.
            Debug.Log("邀请者头像" + data.FriendHead);
            NameText.text = data.FriendNick;
            // As with the mode below, an unlisted source keeps the previous text.
            switch (data.From)
            {
                case EFromType.Fnone:
                    FromText.text = "来自：未知";
                    break;
                case EFromType.Friend:
                    FromText.text = "来自：好友";
                    break;
                case EFromType.Nearby:
                    FromText.text = "来自：附近的人";
                    break;
            }
            // An unlisted mode keeps the previous label.
            switch (data.GameMode)
            {
                case EGameMode.Gnone:
                    GameModeText.text = "未知模式";
                    break;
                case EGameMode.Noraml:
                    GameModeText.text = "匹配模式";
                    break;
                case EGameMode.Rank:
                    GameModeText.text = "排位模式";
                    break;
            }
        }
    }
}
