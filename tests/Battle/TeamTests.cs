using System;
using System.Diagnostics;
using EvviDor.Client;
using EvviDor.Model;
using Fennono;
using Xunit;

namespace EvviDor.Tests
{
    /// Teams in battle as a user runs them: Bob (the test's own link) hosts a team room, the player agrees to his
    /// invitation and gets ready, and Bob's matching takes the room into battle as one team.
    public class TeamTests : BattleRun
    {
        const string Room = "StartMatchUiew(Clone)/";

        [Fact]
        public void ATeammatesAttackPassesThroughItsAllyTheOwnCharacterInABushIsAtHalfAlphaAndTheMinimapFollowsTheAllysHitPoints()
        {
            Environment.SetEnvironmentVariable("EVVIDOR_START_FROM_BATTLE", null);
            run.EnterLobby("Alice");
            int bob = run.Guest("Bob").PlayerId;
            run.Ask(EMsgType.MsgInviteFriend, new InviteFriendReq { FriendId = Models.player.id }, InviteFriendRes.Parser);
            run.Until(() => LoginHarness.Shown("InviteMessagePanel(Clone)/AgreeBtn"), "the invitation");
            run.Click("InviteMessagePanel(Clone)/AgreeBtn");
            run.Until(() => LoginHarness.Shown(Room + "roomConfig/readyButon"), "the room as guest");
            Typed("click " + Room + "roles/roleToggle(Clone)#2");
            run.Until(() => Models.player.roleConfig?.id == 2, "the gunner");
            run.Click(Room + "roomConfig/readyButon");
            run.Until(() => LoginHarness.Shown(Room + "roomConfig/cancelReadyButton"), "ready");
            run.server.matchWait = TimeSpan.Zero;
            run.Ask(EMsgType.MsgMatchOpponent, new MatchOpponentReq { RoleId = 1 }, MatchOpponentRes.Parser);
            // Bob joins first, as soon as the battle server has the room's seats; the player after him.
            run.Until(() => { bool seated = false; OnLoop(() => seated = battleServer.battle.masters.Count > 0); return seated; }, "the room's seats", 20);
            run.Until(() => BattleClient.instance != null, "the battle client", 20);
            var them = Another(bob);
            run.Until(() => Player.local != null, "the player's own character", 20);

            // Bob stands 4 away, within the gunner's range: the shots aimed at him pass through the teammate.
            run.Listen();
            DragTowards("AttackJoystick", them);
            run.Until(() => run.Printed($"attack netId={Player.local.identity.netId} ") > 0, "the attack", 5);
            Typed("drag PadUiew(Clone)/AttackJoystick up");
            Assert.Equal(0, run.Printed($"hits {them.identity.netId}"));

            // Up from (2, 3.46) into the bush round (2, 6): the own character shows at half alpha there, and stays so.
            var at = LoginHarness.Find("PadUiew(Clone)/MoveJoystick").GetComponent<UI.MoveJoystick>().Pad.position;
            Typed($"drag PadUiew(Clone)/MoveJoystick {at.x - 30} {at.y + 90}");
            run.Until(() => Player.local.bodyAlpha.value == 0.5f, "the own character at half alpha", 10);
            Typed("drag PadUiew(Clone)/MoveJoystick up");
            var clock = Stopwatch.StartNew();
            run.Until(() => clock.Elapsed.TotalSeconds > 0.5, "half a second in the bush");
            Assert.Equal(0.5f, Player.local.bodyAlpha.value);

            // Bob's GM suicide: the minimap's teammate bar empties.
            var gm = new UnityEngine.Networking.NetworkWriter();
            gm.StartMessage(EvviDor.Shared.Type.Msg.Finger);
            gm.Write("GfSuicide");
            gm.FinishMessage();
            other.Send(gm);
            run.Until(() => MiniMapUiew.current.teammateHp.fillAmount == 0, "the teammate's empty bar", 5);
        }
    }
}
