/*
 * Popup that lists friends to invite into a match. Entering the panel resets the source to friends
 * and sends a list request. The list arrives later through the "ShowInviteFriendList" message, and
 * the game mode through "SetGameMode"; both handlers are registered in Awake and removed in
 * OnDestroy. The source toggles only change _fromType, which is copied into each row together with
 * _gameMode when a list is rendered, so a changed mode or source reaches the rows only on the next
 * list message. Rows are kept per PlayerId and reused across messages.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fennono;
using EvviDor.Shared.Tool;
using EvviDor.Client;
namespace EvviDor.UI
{
    public class InviteFriendPanel : BaseUiew
    {
        public Toggle FriTge;
        public Toggle NearTge;
        public Toggle CorpsTge;
        public Text StatText;
        public Button InviteWeChatBtn;
        public Button CloseBtn;

        public InviteFriendBar InviteFriendBarPfb;
        public RectTransform Grid;

        /// <summary>
        /// Maps PlayerId to its row; a row created once is reused for that player on later list
        /// messages.
        /// </summary>
        private Dictionary<int, InviteFriendBar> _inviteFriendBarDic;

        EGameMode _gameMode;
        EFromType _fromType;

        protected override void Awake()
        {
            base.Awake();
            uiewType.IsClearOther = false;
            uiewType.UiPanelName = UIPanelName.InviteFriend;
            uiewType.UiPanelType = UIPanelType.PopUp;
            uiewType.UiPanelShowMode = UIPanelShowMode.ReverseChange;
            uiewType.UiPanelLucencyType = UIPanelLucencyType.Impenetrable;
            uiewType.ObjectOnLoadType = ObjectOnLoadType.Deactive;
            _inviteFriendBarDic = new Dictionary<int, InviteFriendBar>();
            ReceiveMessage("SetGameMode", SetGameMode);
            ReceiveMessage("ShowInviteFriendList", ShowInviteFriendList);
        }

        public override void OnEnter()
        {
            // Set directly as well as through the toggle, because assigning isOn to a toggle that
            // is already on raises no onValueChanged event.
            _fromType = EFromType.Friend;
            FriTge.isOn = true;
            base.OnEnter();
            Debug.Log("邀请好友列表请求");
            InviteFriendListReq req = new InviteFriendListReq();
            controller.SendRequest(EMsgType.MsgInviteFriendList, req.ToByteArray());
        }

        public override void OnExit()
        {
            base.OnExit();
            // Resets the toggles so the next opening starts on the friend tab, matching OnEnter.
            FriTge.isOn = true;
            NearTge.isOn = false;
            CorpsTge.isOn = false;
        }

        private void Start()
        {
            FriTge.isOn = true;
            NearTge.isOn = false;
            CorpsTge.isOn = false;

            FriTge.onValueChanged.AddListener(OnFriTgeValueChanged);
            NearTge.onValueChanged.AddListener(OnNearTgeValueChanged);
            CorpsTge.onValueChanged.AddListener(OnCorpsTgeValueChanged);
            InviteWeChatBtn.onClick.AddListener(OnInviteWeChatBtnClicked);
            CloseBtn.onClick.AddListener(OnCloseBtnClicked);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DeleteMessage("SetGameMode", SetGameMode);
            DeleteMessage("ShowInviteFriendList", ShowInviteFriendList);
        }

        #region Callback
        private void OnFriTgeValueChanged(bool isOn)
        {
            if (isOn)
            {
                _fromType = EFromType.Friend;
            }
        }

        private void OnNearTgeValueChanged(bool isOn)
        {
            if (isOn)
            {
                _fromType = EFromType.Nearby;
            }
        }

        private void OnCorpsTgeValueChanged(bool isOn)
        {
            if (isOn)
            {

            }
        }

        private void OnInviteWeChatBtnClicked()
        {
            Debug.Log("邀请微信好友");
        }

        private void OnCloseBtnClicked()
        {
            CloseUIPanel(UIPanelName.InviteFriend);
        }

        #endregion

        #region Msg
        private void SetGameMode(object obj)
        {
            // Unboxes the message payload; anything other than a boxed EGameMode throws
            // InvalidCastException.
            _gameMode = (EGameMode)obj;
        }

        private void ShowInviteFriendList(object obj)
        {
            FriendInfo info;
            // A null payload casts to null, renders nothing and leaves the stat label untouched.
            RepeatedField<FriendInfo> friendList = (RepeatedField<FriendInfo>)obj;
            int onCount = 0;
            if (friendList != null)
            {
                for (int i = 0; i < friendList.Count; i++)
                {
                    info = friendList[i];
                    InviteFriendBar bar;
                    _inviteFriendBarDic.TryGetValue(info.PlayerId, out bar);
                    // Unity's == treats a destroyed bar as null, so a stale entry is overwritten
                    // with a fresh instance through the ContainsKey branch rather than added a
                    // second time.
                    if (bar == null)
                    {
                        bar = UnityEngine.Object.Instantiate(InviteFriendBarPfb);
                        bar.transform.SetParent(Grid);
                        if (_inviteFriendBarDic.ContainsKey(info.PlayerId))
                        {
                            _inviteFriendBarDic[info.PlayerId] = bar;
                        }
                        else
                        {
                            _inviteFriendBarDic.Add(info.PlayerId, bar);
                        }
                    }
                    // 邀请用的参数
                    if (info.Online)
                    {
                        onCount++;
                    }
                    bar.GameMode = _gameMode;
                    bar.FromType = _fromType;
                    bar.OnInit(info);
                    // Moving each row to last place in turn makes the grid order follow the order
                    // of the received list.
                    bar.transform.SetAsLastSibling(); //移动绘制顺序
                }
                // Only Friend and Nearby are handled; any other source leaves StatText as it was.
                // For example, 3 online entries out of 5 show the count as 3/5.
                switch (_fromType)
                {
                    case EFromType.Friend:
                        StatText.text = "好友在线 " + onCount + "/" + friendList.Count;
                        StatText.gameObject.SetActive(true);
                        break;
                    case EFromType.Nearby:
                        StatText.gameObject.SetActive(false);
                        break;
                }
            }
        }
        #endregion
    }
}
