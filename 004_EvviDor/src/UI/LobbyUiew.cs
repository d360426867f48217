/*
 * Main lobby screen. On entry it opens the top bar, shows the local player's name and avatar from
 * Models.player, and sends friend-list and mail-list requests that the handlers registered in
 * Awake answer. Mails with unclaimed attachments become prizes for the prize panel, and a
 * successful award reply marks the mail and tells that panel to show. The click handlers open
 * other views, and match making hides the lobby before it creates a match as host.
 */
using System.Collections.Generic;
using Fennono;

using EvviDor.UI;
using EvviDor.Client;
using EvviDor.Model;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.UI
{
    public class LobbyUiew : BaseUiew<LobbyUiew>
    {
        public Text nickName;
        public Image avatar;
        public GameObject collections;
        public LobbyTutorial tutorial;

        protected override void Awake()
        {
            base.Awake();
            // The replies fill the friend and mail models; a mail's unclaimed attachments go to the prize panel.
            MasterClient.Register(EMsgType.MsgMyFriend, new MsHandler(this, OnFriendList));
            MasterClient.Register(EMsgType.MsgMailList, new MsHandler(this, OnMailList));
            MasterClient.Register(EMsgType.MsgMailAward, new MsHandler(this, OnMailAward));
        }

        void Start()
        {
            tutorial.TryStart(this.transform);
        }
        public override void OnEnter()
        {
            BaseUiew<PlayerTopUiew>.Open();
            nickName.text = Models.player.nickName;
            avatar.sprite = AssetCache.GetAvatar(Models.player.avatar);
            RequestFriendList();
            RequestMailList();
        }
        public void StartMatchMaking()
        {
            BaseUiew<LobbyUiew>.Hide();
            BaseUiew<StartMatchUiew>.Open().AsHost();
            LobbyController.current.TryCreateOneMatch();
        }

        void RequestFriendList()
        {
            MasterClient.Send(EMsgType.MsgMyFriend, new MyFriendReq());
        }
        void OnFriendList(byte[] data)
        {
            var res = MyFriendRes.Parser.ParseFrom(data);
            // The list is rebuilt from scratch on every reply; if a PlayerId repeats, the last
            // entry is kept.
            FriendModel.Instance.GameFriList.Clear();
            foreach (var friend in res.Friends)
            {
                FriendModel.Instance.GameFriList[friend.PlayerId] = friend;
            }
        }
        void OnMailList(byte[] data)
        {
            var res = MailListRes.Parser.ParseFrom(data);
            var model = MailListModel.Instance;
            model.SetMailDic(res.System, Mail.Types.Channel.System);
            model.SetMailDic(res.Friend, Mail.Types.Channel.Friend);
            model.SetMailDic(res.Msg, Mail.Types.Channel.Msg);
            model.SetMailDic(res.Gift, Mail.Types.Channel.Gift);
            var prizes = new List<Prize>();
            foreach (var mails in new[] { res.System, res.Friend, res.Msg, res.Gift })
            {
                foreach (var mail in mails)
                {
                    // A prize is built only for a mail that is not yet awarded and has at least
                    // one attachment. Example: three mails, one awarded, one with no attachments
                    // and one with two attachments, give one prize with two items.
                    if (mail.Awarded || mail.Attachments.Count == 0) continue;
                    // PrizeId carries the mail id, which ties the prize back to its mail.
                    var prize = new Prize { PrizeFrom = PrizeFrom.Mail, PrizeId = mail.MailId };
                    foreach (var attachment in mail.Attachments)
                    {
                        prize.PrizeItemList.Add(new PrizeItem { Name = attachment.AttachmentData, Count = attachment.Count });
                    }
                    prizes.Add(prize);
                }
            }
            // The prize panel is opened first and the prize list is then dispatched to it; with no
            // prizes, nothing is opened.
            if (prizes.Count > 0)
            {
                OpenUIPanel(UIPanelName.GetPrize);
                MsgCenter.DispatchMessage(GetPrizePanelMsgType.SetQuicklyGet, prizes);
            }
        }
        void OnMailAward(byte[] data)
        {
            var res = MailAwardRes.Parser.ParseFrom(data);
            // Results other than Succeed are ignored, so the mail stays unclaimed in the model.
            if (res.Result == MailAwardRes.Types.EResult.Succeed)
            {
                MailListModel.Instance.SetMailAwarded(res.MailId);
                MsgCenter.DispatchMessage(GetPrizePanelMsgType.ShowGetPrize, null);
            }
        }
        void RequestApplyFriend()
        {
            MasterClient.Send(EMsgType.MsgFriendApplyList, new FriendApplyListReq());
        }
        void RequestMailList()
        {
            MasterClient.Send(EMsgType.MsgMailList, new MailListReq());
        }

        public void OnClickCollection()
        {
            // Hides the money display; OnClickCollectionBack shows it again.
            BaseUiew<PlayerTopUiew>.current.ShowMoney(false);
            BaseUiew<PlayerDoodleUiew>.Open();
        }
        public void OnClickCharacter()
        {
            BaseUiew<MyPersonalInfoUiew>.Open().SetPlayer(Models.player.id);
        }
        public void OnClickBackpack()
        {
            
        }
        public void OnClickDoodle()
        {
            BaseUiew<PlayerDoodleUiew>.Open();
        }
        public void OnClickQuest()
        {
            BaseUiew<QuestUiew>.Open();
        }
        public void OnClickCollectionBack()
        {
            // Collections are hidden only if they are shown, but the money display is restored
            // either way.
            if (collections.activeSelf)
            {
                collections.SetActive(false);
            }
            BaseUiew<PlayerTopUiew>.current.ShowMoney(true);
        }

    }
}
