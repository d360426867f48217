/*
 * Social screen that lists either the players the local player follows (view 1) or its followers
 * (view 2), with one SocialFriendSlot per entry. Awake registers both reply handlers and then
 * requests the follow list. Each tab click records its view in _currView, clears the rows and
 * sends the request for that view. A reply builds rows only when it succeeded and still matches
 * _currView. Each view's Loading and Loaded calls share one key, and _friendSlots keeps every row
 * so the next switch can destroy it.
 */
namespace EvviDor.UI
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using EvviDor.Client;
    using EvviDor.Model;

    public class SocialUiew : BaseUiew<SocialUiew>
    {
        public RectTransform slotLayout;
        public SocialFriendSlot friendSlot;
        public Toggle followToggle;
        public Toggle followerToggle;

        /// <summary>
        /// Every row currently under slotLayout; ClearCurrentSlots destroys the rows and empties
        /// the list.
        /// </summary>
        private List<SocialFriendSlot> _friendSlots;
        /// <summary>
        /// 1 for the follow view and 2 for the follower view; it stays 0 until Awake sends the
        /// first request.
        /// </summary>
        private int _currView;
        
        protected override void Awake()
        {
            base.Awake();

            // The initial capacity matches the MaxCnt of 100 sent in each request.
            _friendSlots = new List<SocialFriendSlot>(100);

            // Both handlers are registered before RequestFollows, so the first reply already has a
            // receiver.
            MasterClient.Register(Fennono.EMsgType.MsgPlayerFollowList, new MsHandler(this, OnFollowList));
            MasterClient.Register(Fennono.EMsgType.MsgPlayerFollowerList, new MsHandler(this, OnFollowerList));

            RequestFollows();
        }

        public override void OnEnter()
        {
            // The top player bar is hidden while this view is shown, and OnExit opens it again.
            BaseUiew<PlayerTopUiew>.Hide();
        }

        public override void OnExit()
        {
            BaseUiew<PlayerTopUiew>.Open(false);
        }

        // Events
        void OnFollowList(byte[] data)
        {
            Muhammad.Loaded("follow");

            var res = Fennono.PlayerFollowListRes.Parser.ParseFrom(data);
            // A reply that comes after the user switched to the follower view is not shown.
            if (res.Result == Fennono.PlayerFollowListRes.Types.EResult.Succeed && _currView == 1)
            {
                followToggle.isOn = true;
                // The list replaces what an earlier reply for this view added; on a failed result
                // no slots are added, so the cleared view stays empty.
                ClearCurrentSlots();
                foreach (var p in res.FollowPlayers)
                {
                    var slot = Instantiate(friendSlot, slotLayout, false);
                    slot.nickName.text = p.NickName;
                    slot.SetOnline(p.Online);
                    slot.score.text = p.Score.ToString();
                    slot.SetSource(p.From);
                    slot.SetGender(p.Gender);
                    slot.SetAvatar(p.Head);
                    slot.AsFollow(p.FollowEachOther);
                    slot.followData = p;
                    _friendSlots.Add(slot);
                }
            }
        }

        void OnFollowerList(byte[] data)
        {
            Muhammad.Loaded("follower");

            var res = Fennono.PlayerFollowerListRes.Parser.ParseFrom(data);
            if (res.Result == Fennono.PlayerFollowerListRes.Types.EResult.Succeed && _currView == 2)
            {
                followerToggle.isOn = true;
                ClearCurrentSlots();
                foreach (var p in res.FollowPlayers)
                {
                    // Rows are built the same way as for the follow list, except that AsFollower
                    // picks the one-way follower sprite.
                    var slot = Instantiate(friendSlot, slotLayout, false);
                    slot.nickName.text = p.NickName;
                    slot.SetOnline(p.Online);
                    slot.score.text = p.Score.ToString();
                    slot.SetSource(p.From);
                    slot.SetGender(p.Gender);
                    slot.SetAvatar(p.Head);
                    slot.AsFollower(p.FollowEachOther);
                    slot.followData = p;
                    _friendSlots.Add(slot);
                }
            }
        }

        void RequestFollows()
        {
            _currView = 1;
            // Old slots are removed before the request; a late reply for the previous view adds
            // none, and each reply for this view replaces them.
            ClearCurrentSlots();
            Muhammad.Loading("follow");
            MasterClient.Send(Fennono.EMsgType.MsgPlayerFollowList, new Fennono.PlayerFollowListReq() { MaxCnt = 100 });
        }

        void RequestFollowers()
        {
            _currView = 2;
            ClearCurrentSlots();
            Muhammad.Loading("follower");
            MasterClient.Send(Fennono.EMsgType.MsgPlayerFollowerList, new Fennono.PlayerFollowerListReq() { MaxCnt = 100 });
        }

        void ClearCurrentSlots()
        {
            // Unity defers Destroy to the end of the frame, so the rows disappear later. The list
            // is emptied at once, so the next reply starts from zero.
            foreach(var slot in _friendSlots)
            {
                Destroy(slot.gameObject);
            }
            _friendSlots.Clear();
        }

        public void OnClickFollows()
        {
            // Clicking the tab already shown sends nothing, so the current rows are not cleared
            // and reloaded.
            if (_currView == 1)
            {
                return;
            }
            RequestFollows();
        }

        public void OnClickFollowers()
        {
            if (_currView == 2)
            {
                return;
            }
            RequestFollowers();
        }
    }
}
