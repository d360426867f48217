/*
 * Handles the pre-match team messages: inviting friends, answering invitations, readying up and
 * kicking players. OnOperationResponse routes each listed opcode to one parser. Each parser either
 * raises a MsgCenter event for the UI or opens a message panel chosen by the result code. The only
 * state kept, _invite, is written when an invitation broadcast arrives and read when the server
 * confirms the agreement. That broadcast therefore has to come first for the room to be built.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Fennono;
using EvviDor.Shared;

namespace EvviDor.Client
{
    public class PrewarHandler : HandlerBase
    {
        /// <summary>
        /// Holds the last invitation broadcast received; a newer one replaces it.
        /// </summary>
        private BeFriendInviteBrd _invite;

        protected override void Awake()
        {
            base.Awake();
            CurHandlerType.HandlerName = HandlerName.Prewar;
            CurHandlerType.ObjectOnLoadType = ObjectOnLoadType.Deactive;
        }

        public override void OnOperationResponse(EMsgType opCode, byte[] data)
        {
            // Opcodes not listed here are ignored.
            switch (opCode)
            {
                case EMsgType.MsgInviteFriendList:
                    InviteFriendListHandler(data);
                    break;
                case EMsgType.MsgInviteFriend:
                    InviteFriendHandler(data);
                    break;
                case EMsgType.MsgBeFriendInviteBrd:
                    BeInviteFriendBrdHandler(data);
                    break;
                case EMsgType.MsgAgreeInvite:
                    AgreeInviteHandler(data);
                    break;
                case EMsgType.MsgAgreeInviteBrd:
                    AgreeInviteBrdHandler(data);
                    break;
                case EMsgType.MsgGameReady:
                    GameReadyHandler(data);
                    break;
                case EMsgType.MsgGameReadyBrd:
                    GameReadyBrdHandler(data);
                    break;
                case EMsgType.MsgCancelGameReady:
                    GameCancelReadyHandler(data);
                    break;
                case EMsgType.MsgCancelGameReadyBrd:
                    GameCancelReadyBrdHandler(data);
                    break;
                case EMsgType.MsgKickTeamPlayer:
                    KickTeamPlayerHandler(data);
                    break;
                case EMsgType.MsgKickTeamPlayerBrd:
                    KickTeamPlayerBrdHandler(data);
                    break;
            }
        }

        #region CO.PreSelectRole

        void PreSelectRoleHandler(byte[] data)
        {

        }

        #endregion

        #region 匹配好友CO

        //邀请好友列表
        private void InviteFriendListHandler(byte[] data)
        {
            InviteFriendListRes msg = InviteFriendListRes.Parser.ParseFrom(data);

            // On success the friend collection goes to listeners of ShowInviteFriendList. Results
            // other than UnknowError show nothing.
            switch (msg.Result)
            {
                case InviteFriendListRes.Types.EResult.Succeed:
                    Debug.Log("收到好友列表, 好友个数:" + msg.Friends.Count);
                    DispatchMessage("ShowInviteFriendList", msg.Friends);
                    break;

                case InviteFriendListRes.Types.EResult.UnknowError:
                    ShowSingleBtnMsgPanel("未知错误", "确定");
                    break;
            }
        }

        //邀请朋友
        private void InviteFriendHandler(byte[] data)
        {
            InviteFriendRes msg = InviteFriendRes.Parser.ParseFrom(data);

            // Success only logs. Each failure code opens a one-button panel with its own text, and
            // AlreadyInvite is shown to the user as a request-rate notice.
            switch (msg.Result)
            {
                case InviteFriendRes.Types.EResult.Succeed:
                    Debug.Log("邀请成功");
                    break;

                case InviteFriendRes.Types.EResult.AlreadyBeInvite:
                    ShowSingleBtnMsgPanel( "玩家已经在列队中", "确定");
                    break;

                case InviteFriendRes.Types.EResult.InGame:
                    ShowSingleBtnMsgPanel( "玩家已经在游戏中", "确定");
                    break;

                case InviteFriendRes.Types.EResult.NotOnline:
                    ShowSingleBtnMsgPanel("玩家不在线，无法邀请", "确定");
                    break;

                case InviteFriendRes.Types.EResult.AlreadyInvite:
                    ShowSingleBtnMsgPanel("操作太频繁，请稍后再试", "确定");
                    break;

                case InviteFriendRes.Types.EResult.FriendNotExitst:
                    ShowSingleBtnMsgPanel("好友不存在", "确定");
                    break;

                case InviteFriendRes.Types.EResult.UnknowError:
                    ShowSingleBtnMsgPanel("未知错误", "确定");
                    break;
            }
        }

        //被邀请返回信息
        private void BeInviteFriendBrdHandler(byte[] data)
        {
            BeFriendInviteBrd msg = BeFriendInviteBrd.Parser.ParseFrom(data);
            // The panel answers the last invitation shown; its inviter hosts the room joined on agreeing.
            _invite = msg;

            // The whole broadcast is passed on, so the panel can show the inviter's id, nick and
            // head.
            ShowUIPanel(UIPanelName.InviteMessage);

            DispatchMessage("ShowInvitorInfo", msg);
        }

        //同意邀请
        private void AgreeInviteHandler(byte[] data)
        {
            AgreeInviteRes msg = AgreeInviteRes.Parser.ParseFrom(data);

            // Only Succeed builds the room. InviteNotExist closes the invitation panel once its
            // notice is confirmed, and the other codes leave that panel open.
            switch (msg.Result)
            {
                case AgreeInviteRes.Types.EResult.Succeed:
                    Debug.Log("同意成功");

                    // Joined as guest: this player in the friend slot, the inviter in the host slot; the room's
                    // matching broadcasts are handled as the host's are.
                    var room = UIManager.instance.OpenUI<EvviDor.UI.StartMatchUiew>();
                    // The local player's entry comes from Models.player. The inviter's entry comes
                    // from _invite, which an earlier BeFriendInviteBrd must have set.
                    room.AsGuest(new FriendPlayer { PlayerId = EvviDor.Model.Models.player.id, Nick = EvviDor.Model.Models.player.nickName });
                    room.AsGuest(new FriendPlayer { PlayerId = _invite.FriendId, Nick = _invite.FriendNick, Head = _invite.FriendHead });
                    // The match attempt starts only after both players are placed in the room, and
                    // the invitation panel is closed last.
                    EvviDor.UI.LobbyController.current.TryCreateOneMatch();
                    CloseUIPanel(UIPanelName.InviteMessage);
                    break;

                case AgreeInviteRes.Types.EResult.AlreadyAgree:
                    ShowSingleBtnMsgPanel("操作太频繁", "确定");
                    Debug.Log("已经同意了");
                    break;

                case AgreeInviteRes.Types.EResult.InviteNotExist:
                    // The invitation panel stays open until the player confirms this notice, whose
                    // OK action closes it.
                    ShowSingleBtnMsgPanel("邀请不存在", "确定", () => { CloseUIPanel(UIPanelName.InviteMessage); });
                    break;

                case AgreeInviteRes.Types.EResult.UnknowError:
                    ShowSingleBtnMsgPanel("未知错误", "确定");
                    break;
            }
        }

        //同意被邀请
        private void AgreeInviteBrdHandler(byte[] data)
        {
            AgreeInviteBrd msg = AgreeInviteBrd.Parser.ParseFrom(data);

            // Only the FriendPlayer part of the broadcast reaches InviteFriendSuccess listeners.
            DispatchMessage("InviteFriendSuccess", msg.FriendPlayer);
        }

        //准备开始游戏
        private void GameReadyHandler(byte[] data)
        {
            GameReadyRes msg = GameReadyRes.Parser.ParseFrom(data);

            // UnknowError opens a notice; any other result that is not a success does nothing.
            switch (msg.Result)
            {
                case GameReadyRes.Types.EResult.Succeed:
                    Debug.Log("准备成功");
                    // Sent as a GameReadyBrd about this player, as the broadcast case below sends it.
                    DispatchMessage("TeammateGameReady", new GameReadyBrd { PlayerId = EvviDor.Model.Models.player.id });
                    break;

                case GameReadyRes.Types.EResult.UnknowError:
                    ShowSingleBtnMsgPanel("未知错误", "确定");
                    break;
            }
        }

        //别人准备
        private void GameReadyBrdHandler(byte[] data)
        {
            GameReadyBrd msg = GameReadyBrd.Parser.ParseFrom(data);

            // A teammate's ready broadcast goes out under the same event as this player's own
            // confirmed ready.
            DispatchMessage("TeammateGameReady", msg);
        }

        //取消准备开始游戏
        private void GameCancelReadyHandler(byte[] data)
        {
            CancelGameReadyRes msg = CancelGameReadyRes.Parser.ParseFrom(data);

            switch (msg.Result)
            {
                case CancelGameReadyRes.Types.EResult.Succeed:
                    Debug.Log("取消准备成功");
                    // As with ready, the local player's confirmed cancel is built as a
                    // CancelGameReadyBrd, so one listener handles both.
                    DispatchMessage("TeammateGameCancelReady", new CancelGameReadyBrd { PlayerId = EvviDor.Model.Models.player.id });
                    break;

                case CancelGameReadyRes.Types.EResult.UnknowError:
                    ShowSingleBtnMsgPanel("未知错误", "确定");
                    break;
            }
        }

        //别人取消准备
        private void GameCancelReadyBrdHandler(byte[] data)
        {
            DispatchMessage("TeammateGameCancelReady", CancelGameReadyBrd.Parser.ParseFrom(data));
        }

        //玩家退出队伍
        void ExitTeamBrdHandler(byte[] data)
        {
            ExitTeamBrd msg = ExitTeamBrd.Parser.ParseFrom(data);

            DispatchMessage("PlayerExitTeam", msg.FriendPlayers);
        }

        //踢人，放弃队伍
        private void KickTeamPlayerHandler(byte[] data)
        {
            KickTeamPlayerRes msg = KickTeamPlayerRes.Parser.ParseFrom(data);

            switch (msg.Result)
            {
                case KickTeamPlayerRes.Types.EResult.Succeed:
                    // Success carries no content, so OutPlayerSuccess listeners receive null.
                    DispatchMessage("OutPlayerSuccess");
                    break;

                // Each refusal code opens its own one-button notice.
                case KickTeamPlayerRes.Types.EResult.NoAuthority:
                    ShowSingleBtnMsgPanel("你不是房主，没有权利", "确定");
                    break;

                case KickTeamPlayerRes.Types.EResult.TeamNotExist:
                    ShowSingleBtnMsgPanel("队伍不存在", "确定");
                    break;

                case KickTeamPlayerRes.Types.EResult.TeamPlayerNotExist:
                    ShowSingleBtnMsgPanel("玩家不存在", "确定");
                    break;

                case KickTeamPlayerRes.Types.EResult.UnknowError:
                    ShowSingleBtnMsgPanel("未知错误", "确定");
                    break;
            }
        }

        //被房主踢出
        void KickTeamPlayerBrdHandler(byte[] data)
        {
            KickTeamPlayerBrd msg = KickTeamPlayerBrd.Parser.ParseFrom(data);            

            Debug.Log("被踢玩家Id" + msg.PlayerId);

            // Only a broadcast naming the local player acts: it opens the lobby UI and shows a
            // notice. For any other id the handler only logs.
            if (msg.PlayerId == EvviDor.Model.Models.player.id)
            {
                UIManager.instance.OpenUI<UI.LobbyUiew>();
                UI.Muhammad.Instance.MessageBoxLite("你被房主踢出房间");
            }
        }

        #endregion
    }
}
