using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using EvviDor.Model;
using EvviDor.UI;
using Fennono;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace EvviDor.Tests
{
    /// The team room and matchmaking jobs as a user runs them: logged in as a guest with a nickname, in the player's
    /// Lobby scene, against the master server stand-in. The other player of a team (Bob) is the test's own link to the
    /// server (LoginHarness.Ask), since one process holds one client.
    public class MatchTests : IDisposable
    {
        const string Lobby = "LobbyUiew(Clone)/";
        const string Room = "StartMatchUiew(Clone)/";
        const string Matching = "MatchMakingUiew(Clone)/";

        readonly LoginHarness run = new LoginHarness();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVVIDOR_BATTLE_PORT", null);
            run.Dispose();
        }

        /// Bob, another guest on the test's own link, a friend of the client's player (they follow each other).
        int Bob()
        {
            var bob = run.Guest("Bob").PlayerId;
            run.Ask(EMsgType.MsgPlayerFollow, new PlayerFollowReq { TargetPlayerId = Models.player.id }, PlayerFollowRes.Parser);
            run.server.Account(Models.player.id).follows.Add(bob);
            return bob;
        }

        /// The role toggles that the room made from the role configs (the template aside).
        static Toggle[] Roles() => UnityEngine.Object.FindObjectsOfType<Toggle>().Where(t => t.name == "roleToggle(Clone)")
            .OrderBy(t => t.GetComponentInChildren<Text>().text == "斗士" ? 0 : 1).ToArray();

        static GameObject[] Skins() => UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == "skinSlot(Clone)").ToArray();

        /// Turns a role's toggle on as a click would, and waits for the server's answer to show the role and its skins.
        void PickRole(int index)
        {
            var toggle = Roles()[index];
            Host.onFrame += Pick;
            void Pick() { Host.onFrame -= Pick; toggle.isOn = true; }
            run.Until(() => Models.player.roleConfig != null && Models.player.roleConfig.id == index + 1 && Skins().Length > 0, "the role");
        }

        /// Clicks an object that has no unique path (a clone among clones), in a frame as a click would.
        void ClickOn(GameObject target)
        {
            bool done = false;
            Host.onFrame += Press;
            void Press() { Host.onFrame -= Press; target.GetComponent<Button>().onClick.Invoke(); done = true; }
            run.Until(() => done, "the click on " + target.name);
        }

        void StartRoom(string nickName)
        {
            run.EnterLobby(nickName);
            run.Click(Lobby + "StartMatchMaking");
        }

        [Fact]
        public void StartAMatchAsHost()
        {
            StartRoom("Alice");
            Assert.Equal("Alice", LoginHarness.Text(Room + "hostSlot/user_info/name_rank/nick_name"));
            Assert.True(LoginHarness.Shown(Room + "hostSlot/host_mark"));
            Assert.True(LoginHarness.Shown(Room + "roomConfig/matchButton"));
            // No role yet: no matching.
            Assert.False(LoginHarness.Interactable(Room + "roomConfig/matchButton"));
            Assert.False(LoginHarness.Shown(Room + "roomConfig/readyButon"));
            Assert.Equal(new[] { "斗士", "枪手" }, Roles().Select(t => t.GetComponentInChildren<Text>().text));
        }

        [Fact]
        public void PickARoleAndASkin()
        {
            StartRoom("Alice");
            PickRole(1);
            // The gunner has one free skin (the other is not free), selected as the default.
            Assert.Equal(new[] { "枪手" }, Skins().Select(s => s.transform.Find("border/name").GetComponent<Text>().text));
            Assert.True(LoginHarness.Shown(Room + "hostSlot/role_back/role_icon"));
            Assert.Equal(2, run.server.TeamOf(Models.player.id).roles[Models.player.id]);
            PickRole(0);
            var skins = Skins();
            Assert.Equal(new[] { "斗士", "斗士·夜" }, skins.Select(s => s.transform.Find("border/name").GetComponent<Text>().text).OrderBy(n => n.Length));
            var night = skins.Single(s => s.transform.Find("border/name").GetComponent<Text>().text == "斗士·夜");
            Assert.False(night.transform.Find("selected").gameObject.activeSelf);
            ClickOn(night);
            Assert.True(night.transform.Find("selected").gameObject.activeSelf);
            Assert.True(LoginHarness.Interactable(Room + "roomConfig/matchButton"));
            // The match request carries the role and the skin picked.
            run.server.matchWait = TimeSpan.FromMinutes(1);
            run.Click(Room + "roomConfig/matchButton");
            run.Until(() => LoginHarness.Shown(Matching + "cancelButton"), "the matching screen");
            Assert.Equal(1, run.server.TeamOf(Models.player.id).roles[Models.player.id]);
            Assert.Equal(2, run.server.TeamOf(Models.player.id).skins[Models.player.id]);
        }

        [Fact]
        public void RoleTogglesAreOneGroupSoTheFirstRolePickedAgainBringsItsSkinsBack()
        {
            StartRoom("Alice");
            // The gunner, the fighter, then the gunner again: each click turns the other role off and shows its skins.
            foreach (var (nth, skin) in new[] { (2, "枪手"), (1, "斗士·夜"), (2, "枪手") })
            {
                Assert.True(UnityPlayer.Commands.Run("click " + Room + "roles/roleToggle(Clone)#" + nth));
                run.Until(() => Skins().Any(s => s.transform.Find("border/name").GetComponent<Text>().text == skin), "the skins of role " + nth);
            }
            Assert.Equal(new[] { false, true }, Roles().Select(t => t.isOn));
        }

        /// Alice in the lobby, and Bob's invitation shown to her.
        void BobInvites()
        {
            run.EnterLobby("Alice");
            Bob();
            Assert.Equal(InviteFriendRes.Types.EResult.Succeed, run.Ask(EMsgType.MsgInviteFriend,
                new InviteFriendReq { FriendId = Models.player.id, From = EFromType.Friend, GameMode = EGameMode.Noraml }, InviteFriendRes.Parser).Result);
            run.Until(() => LoginHarness.Text("InviteMessagePanel(Clone)/NameText") == "Bob", "the invitation");
        }

        [Fact]
        public void AnswerAnInvitationThenReadyAndCancelReady()
        {
            // Bob invites Alice: the invitation shows; she agrees and joins Bob's room as his guest.
            BobInvites();
            Assert.Equal("来自：好友", LoginHarness.Text("InviteMessagePanel(Clone)/FromText"));
            run.Click("InviteMessagePanel(Clone)/AgreeBtn");
            run.Until(() => LoginHarness.Text(Room + "hostSlot/user_info/name_rank/nick_name") == "Bob", "the room as guest");
            Assert.Equal("Alice", LoginHarness.Text(Room + "friendSlot1/user_info/name_rank/nick_name"));
            var joined = run.Pushed(EMsgType.MsgAgreeInviteBrd, AgreeInviteBrd.Parser);
            Assert.Equal(Models.player.id, joined.FriendPlayer.PlayerId);
            Assert.False(LoginHarness.Shown(Room + "roomConfig/matchButton"));

            // Ready: Bob gets the mark; the ready button turns into cancel.
            PickRole(0);
            run.Click(Room + "roomConfig/readyButon");
            run.Until(() => LoginHarness.Shown(Room + "roomConfig/cancelReadyButton"), "ready");
            Assert.True(LoginHarness.Shown(Room + "friendSlot1/role_back/ready"));
            Assert.False(Roles()[1].IsInteractable());
            var ready = run.Pushed(EMsgType.MsgGameReadyBrd, GameReadyBrd.Parser);
            Assert.Equal((Models.player.id, 1), (ready.PlayerId, ready.RoleId));

            run.Click(Room + "roomConfig/cancelReadyButton");
            run.Until(() => LoginHarness.Shown(Room + "roomConfig/readyButon"), "ready cancelled");
            Assert.False(LoginHarness.Shown(Room + "friendSlot1/role_back/ready"));
            Assert.True(Roles()[1].IsInteractable());
            Assert.Equal(Models.player.id, run.Pushed(EMsgType.MsgCancelGameReadyBrd, CancelGameReadyBrd.Parser).PlayerId);
        }

        [Fact]
        public void ARefusedInvitationGoesAway()
        {
            BobInvites();
            run.Click("InviteMessagePanel(Clone)/RefuseBtn");
            run.Until(() => !LoginHarness.Shown("InviteMessagePanel(Clone)/NameText"), "the invitation to go");
        }

        [Fact]
        public void AnInvitationLeftUnansweredLapsesAndTheHostInvitesAgain()
        {
            const string invite = "InviteFriendPanel(Clone)/Grid/InviteFriendBar(Clone)/InviteBtn";
            StartRoom("Alice");
            Bob();
            run.server.inviteLifetime = TimeSpan.FromMinutes(1);
            run.Click(Room + "friendSlot1/btn_invite");
            run.Until(() => LoginHarness.Shown(invite), "the invite list");
            run.Click(invite);
            run.Pushed(EMsgType.MsgBeFriendInviteBrd, BeFriendInviteBrd.Parser);
            // The list opened again (which ends the button's own wait) and the invitation sent again.
            void InviteAgain()
            {
                run.Click("InviteFriendPanel(Clone)/CloseBtn");
                run.Click(Room + "friendSlot1/btn_invite");
                run.Until(() => LoginHarness.Interactable(invite), "the invite list again");
                run.Click(invite);
            }
            // Bob refuses, which sends nothing: the invitation stands, and the host's next one is too frequent.
            InviteAgain();
            run.Until(() => LoginHarness.Text("MessagePanel(Clone)/MsgText") == "操作太频繁，请稍后再试", "too frequent");
            run.Click("MessagePanel(Clone)/OkBtn");
            // Lapsed, it goes again, and Bob agrees and joins the room.
            run.server.inviteLifetime = TimeSpan.Zero;
            InviteAgain();
            run.Pushed(EMsgType.MsgBeFriendInviteBrd, BeFriendInviteBrd.Parser);
            run.server.inviteLifetime = TimeSpan.FromMinutes(1);
            Assert.Equal(AgreeInviteRes.Types.EResult.Succeed,
                run.Ask(EMsgType.MsgAgreeInvite, new AgreeInviteReq { FriendId = Models.player.id }, AgreeInviteRes.Parser).Result);
            run.Until(() => LoginHarness.Text(Room + "friendSlot1/user_info/name_rank/nick_name") == "Bob", "Bob in the room");
        }

        [Fact]
        public void TheHostsCancelClosesTheGuestsMatchingScreen()
        {
            BobInvites();
            run.Click("InviteMessagePanel(Clone)/AgreeBtn");
            run.Until(() => LoginHarness.Shown(Room + "roomConfig/readyButon"), "the room as guest");
            PickRole(0);
            run.Click(Room + "roomConfig/readyButon");
            run.Until(() => LoginHarness.Shown(Room + "roomConfig/cancelReadyButton"), "ready");
            run.server.matchWait = TimeSpan.FromMinutes(1);
            run.Ask(EMsgType.MsgMatchOpponent, new MatchOpponentReq { RoleId = 2 }, MatchOpponentRes.Parser);
            run.Until(() => LoginHarness.Shown(Matching + "matchTimer"), "the matching screen");
            run.Ask(EMsgType.MsgCancelOpponent, new CancelOpponentReq(), CancelOpponentRes.Parser);
            run.Until(() => !LoginHarness.Shown(Matching + "matchTimer"), "the matching screen closed");
        }

        [Fact]
        public void InviteAFriendWhoAgreesAndGetsReady()
        {
            StartRoom("Alice");
            var bob = Bob();
            run.Click(Room + "friendSlot1/btn_invite");
            run.Until(() => LoginHarness.Text("InviteFriendPanel(Clone)/Grid/InviteFriendBar(Clone)/NameText") == "Bob", "the invite list");
            Assert.Equal("好友在线 1/1", LoginHarness.Text("InviteFriendPanel(Clone)/StatText"));
            run.Click("InviteFriendPanel(Clone)/Grid/InviteFriendBar(Clone)/InviteBtn");
            var invitation = run.Pushed(EMsgType.MsgBeFriendInviteBrd, BeFriendInviteBrd.Parser);
            Assert.Equal((Models.player.id, "Alice", EFromType.Friend), (invitation.FriendId, invitation.FriendNick, invitation.From));
            run.Click("InviteFriendPanel(Clone)/CloseBtn");

            Assert.Equal(AgreeInviteRes.Types.EResult.Succeed,
                run.Ask(EMsgType.MsgAgreeInvite, new AgreeInviteReq { FriendId = Models.player.id }, AgreeInviteRes.Parser).Result);
            run.Until(() => LoginHarness.Text(Room + "friendSlot1/user_info/name_rank/nick_name") == "Bob", "Bob in the room");
            // Alice has a role; Bob is not ready yet, so no matching.
            PickRole(0);
            Assert.False(LoginHarness.Interactable(Room + "roomConfig/matchButton"));
            run.Ask(EMsgType.MsgGameReady, new GameReadyReq { RoleId = 2 }, GameReadyRes.Parser);
            run.Until(() => LoginHarness.Shown(Room + "friendSlot1/role_back/ready"), "Bob's ready mark");
            Assert.True(LoginHarness.Interactable(Room + "roomConfig/matchButton"));
            run.Ask(EMsgType.MsgCancelGameReady, new CancelGameReadyReq(), CancelGameReadyRes.Parser);
            run.Until(() => !LoginHarness.Shown(Room + "friendSlot1/role_back/ready"), "Bob's ready cancelled");
            Assert.False(LoginHarness.Interactable(Room + "roomConfig/matchButton"));
            Assert.Equal(new[] { Models.player.id, bob }, run.server.TeamOf(bob).members);
        }

        [Fact]
        public void KickATeammate()
        {
            StartRoom("Alice");
            var bob = Bob();
            const string invite = "InviteFriendPanel(Clone)/Grid/InviteFriendBar(Clone)/InviteBtn";
            void InviteBob()
            {
                run.Click(Room + "friendSlot1/btn_invite");
                // The list opened again ends the button's wait from the last invitation.
                run.Until(() => LoginHarness.Shown(invite) && LoginHarness.Interactable(invite), "the invite list");
                run.Click(invite);
                run.Pushed(EMsgType.MsgBeFriendInviteBrd, BeFriendInviteBrd.Parser);
                run.Click("InviteFriendPanel(Clone)/CloseBtn");
                run.Ask(EMsgType.MsgAgreeInvite, new AgreeInviteReq { FriendId = Models.player.id }, AgreeInviteRes.Parser);
                run.Until(() => LoginHarness.Text(Room + "friendSlot1/user_info/name_rank/nick_name") == "Bob", "Bob in the room");
            }
            // Alone with a role, the host may invite and match; with Bob in, not ready, she may kick and not match.
            PickRole(0);
            Assert.False(LoginHarness.Shown(Room + "friendSlot1/btn_kick"));
            InviteBob();
            Assert.False(LoginHarness.Shown(Room + "friendSlot1/btn_invite"));
            Assert.False(LoginHarness.Interactable(Room + "roomConfig/matchButton"));
            run.Ask(EMsgType.MsgGameReady, new GameReadyReq { RoleId = 2 }, GameReadyRes.Parser);
            run.Until(() => LoginHarness.Shown(Room + "friendSlot1/role_back/ready"), "Bob's ready mark");

            run.Click(Room + "friendSlot1/btn_kick");
            run.Until(() => !LoginHarness.Shown(Room + "friendSlot1/user_info/name_rank"), "Bob kicked");
            Assert.Equal(bob, run.Pushed(EMsgType.MsgKickTeamPlayerBrd, KickTeamPlayerBrd.Parser).PlayerId);
            Assert.Null(run.server.TeamOf(bob));
            Assert.Equal(new[] { Models.player.id }, run.server.TeamOf(Models.player.id).members);
            // Only the host kicks.
            Assert.Equal(KickTeamPlayerRes.Types.EResult.TeamNotExist,
                run.Ask(EMsgType.MsgKickTeamPlayer, new KickTeamPlayerReq { PlayerId = Models.player.id }, KickTeamPlayerRes.Parser).Result);
            // Alone again she may invite; Bob, back in, is not ready.
            Assert.False(LoginHarness.Shown(Room + "friendSlot1/btn_kick"));
            InviteBob();
            Assert.False(LoginHarness.Shown(Room + "friendSlot1/role_back/ready"));
            Assert.False(LoginHarness.Interactable(Room + "roomConfig/matchButton"));
        }

        [Fact]
        public void AGuestIsReadyOnlyWithARoleAndKickedOpensARoomOfHerOwn()
        {
            run.Listen();
            BobInvites();
            run.Click("InviteMessagePanel(Clone)/AgreeBtn");
            run.Until(() => LoginHarness.Shown(Room + "roomConfig/readyButon"), "the room as guest");
            // Ready before a role is chosen does nothing.
            run.Click(Room + "roomConfig/readyButon");
            Assert.Equal(0, run.Printed("Exception"));
            PickRole(0);
            run.Click(Room + "roomConfig/readyButon");
            run.Until(() => LoginHarness.Shown(Room + "roomConfig/cancelReadyButton"), "ready");

            // Kicked while ready, she goes back and opens a room of her own: its roles may be chosen, its friend slot is free.
            run.Ask(EMsgType.MsgKickTeamPlayer, new KickTeamPlayerReq { PlayerId = Models.player.id }, KickTeamPlayerRes.Parser);
            run.Until(() => LoginHarness.Says("你被房主踢出房间"), "the kick's notice");
            run.Click(Room + "OnClickBackward");
            run.Click(Lobby + "StartMatchMaking");
            Assert.True(Roles()[0].IsInteractable());
            Assert.False(LoginHarness.Shown(Room + "friendSlot1/user_info/name_rank"));
            Assert.True(LoginHarness.Shown(Room + "friendSlot1/btn_invite"));
        }

        [Fact]
        public void StartMatchingWaitAndCancel()
        {
            StartRoom("Alice");
            PickRole(0);
            run.server.matchWait = TimeSpan.FromMinutes(1);
            run.Click(Room + "roomConfig/matchButton");
            run.Until(() => LoginHarness.Shown(Matching + "cancelButton"), "the matching screen");
            Assert.False(LoginHarness.Shown(Room + "roomConfig/matchButton"));
            // The search clock counts up; the team's avatar cell shows.
            run.Until(() => LoginHarness.Text(Matching + "matchTimer") == EvviDor.Client.Util.TimeToText(1f), "a second of searching", 5);
            run.Until(() => UnityEngine.Object.FindObjectsOfType<GameObject>().Any(g => g.name == "0" && g.transform.Find("Mask/Head")), "the avatar");

            run.Click(Matching + "cancelButton");
            run.Until(() => !LoginHarness.Shown(Matching + "cancelButton"), "the matching screen closed");
            Assert.True(LoginHarness.Shown(Room + "roomConfig/matchButton"));
            Assert.Null(run.server.TeamOf(Models.player.id).matching);
            Assert.Equal(0, run.server.TeamOf(Models.player.id).roomId);
        }

        [Fact]
        public void TheRoomBroadcastTakesTheTeamIntoBattle()
        {
            // The battle server: a listener that only accepts.
            var battle = new TcpListener(IPAddress.Loopback, 0);
            battle.Start();
            try
            {
                var port = ((IPEndPoint)battle.LocalEndpoint).Port;
                Environment.SetEnvironmentVariable("EVVIDOR_BATTLE_PORT", port.ToString());
                StartRoom("Alice");
                PickRole(1);
                run.server.matchWait = TimeSpan.Zero;
                run.Click(Room + "roomConfig/matchButton");
                run.Until(() => Models.room.roomId != 0, "the room broadcast");
                Assert.Equal(("127.0.0.1", port), (Models.room.bsAddress, Models.room.bsPort));
                var me = Models.room.FindPlayer(Models.player.id);
                Assert.Equal(("Alice", 2, 3), (me.PlayerNickName, me.RoleId, me.SkinId));
                // The 5 s countdown, then the battle loading screen and the Battle scene, which connects.
                Assert.False(LoginHarness.Shown(Matching + "cancelButton"));
                run.Until(() => SceneManager.GetActiveScene().name == "Battle", "the Battle scene", 15);
                Assert.True(LoginHarness.Shown("LoadBattleUiew(Clone)/progress"));
                run.Until(battle.Pending, "the battle server connection");
                battle.AcceptTcpClient().Close();
            }
            finally
            {
                battle.Stop();
            }
        }
    }
}
