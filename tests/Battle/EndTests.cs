using System;
using System.Linq;
using EvviDor.Client;
using EvviDor.Shared.Config;
using EvviDor.Stubs.Battle;
using EvviDor.UI;
using Fennono;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvviDor.Tests
{
    /// Deaths, kills, the end of a battle and its results, and a battle connection lost or never made, as a user runs
    /// them: the program against the battle server stand-in (BattleTests' pattern) with another player on the wire,
    /// whose hits come as the attack code makes them (Battle.Damage on the server's loop).
    public class EndTests : BattleRun
    {
        /// Login, lobby, the team room and matchmaking (the room's seat for the player handed to the battle server by
        /// the master server); returns the player's id.
        int Match()
        {
            Environment.SetEnvironmentVariable("EVVIDOR_START_FROM_BATTLE", null);
            run.EnterLobby("Alice");
            run.Click("LobbyUiew(Clone)/StartMatchMaking");
            PickTheGunner();
            run.server.matchWait = TimeSpan.Zero;
            run.Click("StartMatchUiew(Clone)/roomConfig/matchButton");
            return EvviDor.Model.Models.player.id;
        }

        /// Matchmaking into battle, then the other player joins; returns the player's id.
        int MatchWithAnother(int otherUid)
        {
            int uid = Match();
            run.Until(() => Player.local != null, "the player's own character", 20);
            Another(otherUid);
            return uid;
        }

        /// Picks the gunner's role toggle in the team room.
        void PickTheGunner()
        {
            var gunner = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Toggle>()
                .Single(t => t.name == "roleToggle(Clone)" && t.GetComponentInChildren<UnityEngine.UI.Text>().text == "枪手");
            Host.onFrame += Pick;
            void Pick() { Host.onFrame -= Pick; gunner.isOn = true; }
            run.Until(() => EvviDor.Model.Models.player.roleConfig?.id == 2 && LoginHarness.Interactable("StartMatchUiew(Clone)/roomConfig/matchButton"), "the role");
        }

        /// The other player's hit on the uid's character, as much as its hit points.
        void OtherKills(int uid)
        {
            battleServer.Post(() =>
            {
                var battle = battleServer.battle;
                var target = battle.players.Single(p => p.uid == uid);
                battle.Damage(target, target.hitpoint, battle.players.Single(p => p.uid != uid));
            });
        }

        [Fact]
        public void KilledThePlayerPicksAnotherRoleOnTheDeathScreenAndIsRebornAsIt()
        {
            Join();
            Another();
            int uid = Player.local.uid;
            OtherKills(uid);
            run.Until(() => BaseUiew<DeathUiew>.isShown, "the death screen", 5);
            Assert.True(Player.local.dead);
            Typed("click DeathUiew(Clone)/timeBoard/changeRole");
            // The slot of the role not in use, among the enabled roles in config order.
            var roles = PlayerConfig.configs.Where(c => c.enabled).ToList();
            var next = roles.First(c => c.id != Player.local.playerConfig.id);
            Typed($"click DeathUiew(Clone)/roleBoard/roleSlot(Clone)#{roles.IndexOf(next) + 1}");
            Typed("click DeathUiew(Clone)/roleBoard/confirm");
            run.Until(() => Player.local != null && Player.local.playerConfig.id == next.id && !Player.local.dead, "the rebirth as the new role", 10);
            run.Until(() => !BaseUiew<DeathUiew>.isShown, "the death screen to close", 2);
            Assert.Equal(uid, Player.local.uid);
            Assert.Equal(Player.local.maxHitpoint, Player.local.hitpoint);
        }

        [Fact]
        public void AKillShowsInTheKillFeedTheCountsAndTheRanking()
        {
            Join();
            Another();
            run.Until(() => BattleController.instance.state == EvviDor.Shared.Type.GameState.Battle, "the battle to start", 10);
            OtherKills(Player.local.uid);
            var report = BaseUiew<BattleReportUiew>.current;
            run.Until(() => report.killerName.isActiveAndEnabled && report.killerName.text == "Player4242", "the kill banner", 5);
            Assert.Equal(Player.local.nickName, report.killedName.text);
            var info = BaseUiew<BattleInfoUiew>.current;
            run.Until(() => info.death.text == "1", "the own death count", 5);
            Assert.Equal("0", info.kill.text);
            // The leader's slot holds the killer with one kill; the own slot shows the second place.
            var first = info.rankArea.GetChild(0);
            run.Until(() => first.Find("Name").GetComponent<UnityEngine.UI.Text>().text == "Player4242", "the leader's rank slot", 5);
            Assert.Equal("1", first.Find("Score").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("2", info.rankSlotPrefab.Find("Rank").GetComponent<UnityEngine.UI.Text>().text);
            // The leader walks off the screen: the leader's arrow points at it.
            Assert.False(LoginHarness.Shown("BattleInfoUiew(Clone)/no1Arrow(Clone)"));
            for (int i = 0; i < 30; i++) other.Move(100, 0, i * 0.2f);
            run.Until(() => LoginHarness.Shown("BattleInfoUiew(Clone)/no1Arrow(Clone)"), "the leader's arrow", 5);
        }

        /// Into battle by matchmaking (the other player a friend, each following the other, if asked); the other
        /// player's kill ends it (the room's game config: one kill), the battle reports the room's standing to the
        /// master server, and the player continues to the results.
        BattleTotalRecall EndToTheResults(int otherUid = 4242, bool friend = false)
        {
            int uid = MatchWithAnother(otherUid);
            if (friend)
            {
                run.server.Account(uid).follows.Add(otherUid);
                run.server.Account(otherUid).follows.Add(uid);
            }
            OnLoop(() =>
            {
                var config = ScriptableObject.CreateInstance<GameConfig>();
                JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(battleServer.battle.config), config);
                config.killTarget = 1;
                battleServer.battle.config = config;
            });
            OtherKills(uid);
            run.Until(() => BaseUiew<BattleEndUiew>.isShown && BaseUiew<BattleEndUiew>.current.rankText.text == "NO.2", "the end screen with the rank", 5);
            run.Until(() => LoginHarness.Shown("BattleEndUiew(Clone)/continueButton"), "the continue button", 10);
            run.Click("BattleEndUiew(Clone)/continueButton");
            run.Until(() => BaseUiew<BattleTotalRecall>.isShown && BaseUiew<BattleTotalRecall>.current.selfRank.text == "2/2", "the results", 10);
            return BaseUiew<BattleTotalRecall>.current;
        }

        [Fact]
        public void TheBattleEndsAtTheKillTargetAndThePlayerSeesTheRoomsResultsBackInTheLobby()
        {
            var recall = EndToTheResults();
            Assert.Equal(("Player4242", "1"), (recall.leaderCell.nickName.text, recall.leaderCell.score.text));
            Assert.Equal("10", recall.coinText.text);
            run.Click("BattleTotalRecall(Clone)/OnClickReturn");
            run.Until(() => BaseUiew<LobbyUiew>.isShown && !BaseUiew<BattleTotalRecall>.isShown, "the lobby", 5);
        }

        [Fact]
        public void AgainFromTheResultsMatchesTheTeamIntoANewBattle()
        {
            EndToTheResults();
            other.Dispose();
            other = null;
            run.Click("BattleTotalRecall(Clone)/OnClickAgain");
            run.Until(() => BaseUiew<StartMatchUiew>.isShown, "the team room", 5);
            PickTheGunner();
            run.Click("StartMatchUiew(Clone)/roomConfig/matchButton");
            run.Until(() => Player.local != null && BattleController.instance.state == EvviDor.Shared.Type.GameState.Prepare, "the new battle", 20);
        }

        [Fact]
        public void TwoRoomsInOneBattleBothGetTheResultsAndAreCleared()
        {
            // Bob's team matches first and gets a room of its own; the player's room follows into the same battle.
            int bob = run.Guest("Bob").PlayerId;
            run.server.matchWait = TimeSpan.Zero;
            run.Ask(EMsgType.MsgMatchOpponent, new MatchOpponentReq { RoleId = 1 }, MatchOpponentRes.Parser);
            int room = run.Pushed(EMsgType.MsgRoomBrd, RoomBrd.Parser).RoomId;
            var recall = EndToTheResults(bob, friend: true);
            Assert.Equal(("Bob", "10"), (recall.leaderCell.nickName.text, recall.coinText.text));
            // Bob, a friend, has the first friend cell, with his place counted from 1.
            Assert.Equal(("Bob", "1"), (LoginHarness.Text("BattleTotalRecall(Clone)/friendCell1/Name"), LoginHarness.Text("BattleTotalRecall(Clone)/friendCell1/Rank")));
            var balance = run.Ask(EMsgType.MsgGameBalanceReq, new GameBalanceReq { RoomId = room }, GameBalanceRes.Parser);
            Assert.Equal((GameBalanceRes.Types.EResult.Succeed, 20), (balance.Result, balance.GoldAdd));
            // Bob's team, its room cleared, matches into a new one.
            run.Ask(EMsgType.MsgMatchOpponent, new MatchOpponentReq { RoleId = 1 }, MatchOpponentRes.Parser);
            Assert.NotEqual(room, run.Pushed(EMsgType.MsgRoomBrd, RoomBrd.Parser).RoomId);
        }

        [Fact]
        public void TheResultsOpenABattleMatesProfileToFollow()
        {
            EndToTheResults(run.Guest("Bob").PlayerId);
            run.Click("BattleTotalRecall(Clone)/leaderCell/avatar");
            run.Until(() => LoginHarness.Text("YourPersonalInfoUiew(Clone)/nickName") == "Bob", "Bob's profile");
            run.Click("YourPersonalInfoUiew(Clone)/followButton");
            run.Until(() => LoginHarness.Text("YourPersonalInfoUiew(Clone)/followCount") == "2", "the follow (Evvi follows every new player)");
        }

        [Fact]
        public void ConfirmingTheBattleConnectionsTimeoutWaitsForItAnotherThirtySeconds()
        {
            battleServer.Stop();
            Match();
            run.Until(() => BaseUiew<LoadBattleUiew>.isShown, "the loading screen", 10);
            // The game's time runs 15 times faster: 30 s in 2.
            Time.timeScale = 15;
            run.Until(() => LoginHarness.Says("连接超时"), "the timeout", 10);
            run.Click("Muhammad/_messageBox/okay");
            float confirmed = Time.time;
            run.Until(() => LoginHarness.Says("连接超时"), "the timeout again", 10);
            Assert.True(Time.time - confirmed >= 29, "the timeout again after " + (Time.time - confirmed) + " s");
        }

        [Fact]
        public void StoppingTheBattleServerMidBattleBringsTheNoticeAndTheRebootToLogin()
        {
            SceneManager.LoadScene(0);
            run.Until(() => Player.local != null, "the player's own character", 15);
            battleServer.Stop();
            run.Until(() => LoginHarness.Says("连接丢失, 即将退出"), "the lost connection notice", 5);
            run.Until(() => SceneManager.GetActiveScene().name == "Login" && BaseUiew<LoginUiew>.isShown, "the reboot to Login", 10);
        }
    }
}
