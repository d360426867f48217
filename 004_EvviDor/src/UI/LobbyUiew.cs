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

        void Start()
        {
            // Runs once per instance, while OnEnter runs each time the lobby is shown.
            tutorial.TryStart(this.transform);
        }
        public override void OnEnter()
        {
            // The top bar is opened first, since OnClickCollection and OnClickCollectionBack reach
            // it through PlayerTopUiew.current.
            BaseUiew<PlayerTopUiew>.Open();
            nickName.text = Models.player.nickName;
            avatar.sprite = AssetCache.GetAvatar(Models.player.avatar);
        }
        /// <summary>
        /// The lobby is hidden and the start screen opened as host before the match request goes
        /// out.
        /// </summary>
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
        void RequestApplyFriend()
        {
            MasterClient.Send(EMsgType.MsgFriendApplyList, new FriendApplyListReq());
        }
        void RequestMailList()
        {
            MasterClient.Send(EMsgType.MsgMailList, new MailListReq());
        }

        /// <summary>
        /// Hides money on the top bar before opening the doodle collection; OnClickCollectionBack
        /// shows it again.
        /// </summary>
        public void OnClickCollection()
        {
            BaseUiew<PlayerTopUiew>.current.ShowMoney(false);
            BaseUiew<PlayerDoodleUiew>.Open();
        }
        public void OnClickCharacter()
        {
            // Opens the player's own profile; the editable view sends its own info request from
            // inside SetPlayer.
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
            if (collections.activeSelf)
            {
                collections.SetActive(false);
            }
            BaseUiew<PlayerTopUiew>.current.ShowMoney(true);
        }

    }
}
