using System;
using System.Diagnostics;
using System.Linq;
using EvviDor.Client;
using EvviDor.Stubs.Battle;
using EvviDor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvviDor.Tests
{
    /// The battle jobs as a user runs them: the program started straight into battle (EVVIDOR_START_FROM_BATTLE)
    /// against the battle server stand-in on a free loopback port, through the player's scene and prefab tables.
    public class BattleTests : BattleRun
    {
        /// The server's position of the player's character.
        Vector2 ServerPosition()
        {
            Vector2 at = default;
            OnLoop(() => at = battleServer.battle.players.Single().position);
            return at;
        }

        [Fact]
        public void StartFromBattleJoinsAndSpawnsTheOwnCharacterWhereTheServerPutsIt()
        {
            Join();
            Assert.Equal("DeathMatch", SceneManager.GetActiveScene().name);
            Assert.True(Player.local.identity.authority);
            Assert.Equal(ServerPosition(), (Vector2)Player.local.transform.position);
            // DeathMatchController opened the pad, the battle info and the report; the start countdown runs.
            Assert.True(BaseUiew<PadUiew>.isShown);
            Assert.True(BaseUiew<BattleInfoUiew>.isShown);
            Assert.True(BaseUiew<BattleReportUiew>.isShown);
            Assert.True(BaseUiew<BattleStartCdUiew>.isShown);
        }

        [Fact]
        public void AnotherPlayersCharacterSpawnsAndMovesByTheServersPositions()
        {
            Join();
            OtherClient.Port = battleServer.port;
            var them = Another();
            Assert.False(them.identity.authority);
            var start = (Vector2)them.transform.position;
            for (int i = 0; i < 5; i++) other.Move(0, 100, i * 0.2f);
            run.Until(() => them.transform.position.y > start.y + 2, "the other character to move up", 5);
        }

        [Fact]
        public void TheHudShowsTheBattleTimeAndTheRoundTripTime()
        {
            Join();
            // The battle clock counts down from the server's time; the console line shows the round-trip time.
            var clock = BaseUiew<BattleInfoUiew>.current.battleTime.GetComponentInChildren<UnityEngine.UI.Text>();
            run.Until(() => !string.IsNullOrEmpty(clock.text), "the battle time", 5);
            var rtt = EvviDor.Client.Console.instance.fpsContext;
            run.Until(() => rtt.text.EndsWith("rtt"), "the round-trip time", 5);
            Assert.True(clock.isActiveAndEnabled && rtt.isActiveAndEnabled);
            Typed("screen");
        }

        [Fact]
        public void AnotherPlayerInTheRolesSecondSkinSpawnsInItsBodyWithItsNameLabel()
        {
            // The other player's seat: the fighter in 斗士·夜 (skin 2, not the role's first).
            OnLoop(() => battleServer.battle.SetSeat(4242, new Seat { roleId = 1, skinId = 2, name = "Yoru" }));
            Join();
            var them = Another();
            run.Until(() => LoginHarness.Says("Yoru"), "their name label", 5);
            Assert.NotNull(them.transform.Find("body/Skin_002(Clone)"));
        }

        [Fact]
        public void TheScoreLabelShowsTheOwnHitPointsWhenAnotherPlayersChange()
        {
            Join();
            var them = Another();
            OnLoop(() => battleServer.battle.Damage(battleServer.battle.players.Single(p => p.uid == 4242), 30, null));
            // Less than their maximum: the bean beside their spawn point may be sucked before or after the damage.
            run.Until(() => them.hitpoint < them.maxHitpoint, "their hit points lost", 5);
            Assert.Equal(Player.local.hitpoint.ToString(), LoginHarness.Text("BattleInfoUiew(Clone)/score"));
        }

        [Fact]
        public void TheBattleTutorialShowsItsTipsOnTheFirstBattle()
        {
            Join();
            run.Until(() => LoginHarness.Shown("PadUiew(Clone)/BattleTutorial(Clone)/moveTip"), "the move tip", 5);
        }

        [Fact]
        public void TheBattleTutorialIsNotShownOnceDone()
        {
            PlayerPrefs.SetString("BattleTutorial", TutorialController.CompleteValue);
            Join();
            var clock = Stopwatch.StartNew();
            run.Until(() => clock.Elapsed.TotalSeconds > 1.5, "the tutorial's delay", 5);
            Assert.Null(LoginHarness.Find("PadUiew(Clone)/BattleTutorial(Clone)"));
        }

        [Fact]
        public void MatchmakingTakesThePlayerIntoBattleWithTheRoomsRole()
        {
            // Not straight into battle: login, lobby, a room with the gunner picked, matchmaking.
            Environment.SetEnvironmentVariable("EVVIDOR_START_FROM_BATTLE", null);
            run.EnterLobby("Alice");
            run.Click("LobbyUiew(Clone)/StartMatchMaking");
            var gunner = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Toggle>()
                .Single(t => t.name == "roleToggle(Clone)" && t.GetComponentInChildren<UnityEngine.UI.Text>().text == "枪手");
            Host.onFrame += Pick;
            void Pick() { Host.onFrame -= Pick; gunner.isOn = true; }
            run.Until(() => EvviDor.Model.Models.player.roleConfig?.id == 2, "the role");
            // The master server hands the room's seats to the battle server: the role and the name go with the player.
            int uid = EvviDor.Model.Models.player.id;
            run.server.matchWait = TimeSpan.Zero;
            run.Click("StartMatchUiew(Clone)/roomConfig/matchButton");
            run.Until(() => Player.local != null, "the player's own character", 20);
            Assert.Equal("DeathMatch", SceneManager.GetActiveScene().name);
            Assert.Equal((uid, 2, "Alice"), (Player.local.uid, Player.local.playerConfig.configId, Player.local.nickName));
        }

        [Fact]
        public void HoldingAMovementKeyMovesTheCharacterAndTheServerAgrees()
        {
            Join();
            var start = (Vector2)Player.local.transform.position;
            Typed("key D down");
            run.Until(() => Player.local.transform.position.x > start.x + 1, "the character to move right", 10);
            Typed("key D up");
            run.Until(() => Math.Abs(ServerPosition().x - Player.local.transform.position.x) < 0.3f, "the server's position to agree", 5);
            Assert.True(ServerPosition().x > start.x + 1);
            Assert.Equal(start.y, ServerPosition().y, 2);
        }

        [Fact]
        public void DraggingTheMoveJoystickMovesTheCharacter()
        {
            Join();
            var start = (Vector2)Player.local.transform.position;
            var stick = LoginHarness.Find("PadUiew(Clone)/MoveJoystick");
            var at = stick.GetComponent<MoveJoystick>().Pad.position;
            Typed($"drag PadUiew(Clone)/MoveJoystick {at.x} {at.y + 100}");
            run.Until(() => Player.local.transform.position.y > start.y + 1, "the character to move up", 10);
            Typed("drag PadUiew(Clone)/MoveJoystick up");
            run.Until(() => ServerPosition().y > start.y + 1, "the server to move it too", 5);
        }
    }
}
