using System;
using EvviDor.Client;
using EvviDor.Stubs.Battle;
using EvviDor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace EvviDor.Tests
{
    /// What the battle tests share: the program started straight into battle (EVVIDOR_START_FROM_BATTLE) against the
    /// battle server stand-in on a free loopback port, through the player's scene and prefab tables, and another
    /// player on the wire.
    public abstract class BattleRun : IDisposable
    {
        protected readonly LoginHarness run = new LoginHarness();
        protected readonly BattleServer battleServer = new BattleServer(line => System.Console.WriteLine("[BattleServer] " + line));
        internal OtherClient other;

        protected BattleRun()
        {
            Environment.SetEnvironmentVariable("EVVIDOR_BATTLE_PORT", battleServer.Start(0).ToString());
            Environment.SetEnvironmentVariable("EVVIDOR_START_FROM_BATTLE", "1");
            OtherClient.Port = battleServer.port;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVVIDOR_START_FROM_BATTLE", null);
            Environment.SetEnvironmentVariable("EVVIDOR_BATTLE_ROLE", null);
            other?.Dispose();
            BattleClient.instance?.StopClient();
            battleServer.Stop();
            run.Dispose();
            Test.startFromBattle = false;
        }

        /// Starts the program and runs it until its own character has spawned with authority.
        protected void Join()
        {
            SceneManager.LoadScene(0);
            run.Until(() => Player.local != null, "the player's own character", 15);
        }

        /// Another player (uid 4242 or the one given) joins on the wire; returns its character on this client.
        protected Player Another(int uid = 4242)
        {
            other = new OtherClient(uid);
            run.Until(() => BattleClient.instance.FindPlayer(uid) != null, "the other player's character", 5);
            return BattleClient.instance.FindPlayer(uid);
        }

        /// Runs a typed line of the player (click, key, drag, screen) in this frame.
        protected static void Typed(string line) => Assert.True(UnityPlayer.Commands.Run(line));

        /// Presses a stick of the pad at its centre and drags it towards the other player (held until Typed up).
        protected static void DragTowards(string stick, Player them)
        {
            var at = LoginHarness.Find("PadUiew(Clone)/" + stick).GetComponent<BaseJoystick>().Pad.position;
            var dir = ((Vector2)(them.transform.position - Player.local.transform.position)).normalized * 100;
            Typed($"drag PadUiew(Clone)/{stick} {at.x} {at.y}");
            Typed($"drag PadUiew(Clone)/{stick} {at.x + dir.x} {at.y + dir.y}");
        }

        /// Runs an action on the battle server's loop and waits for it.
        protected void OnLoop(Action action)
        {
            var done = new System.Threading.ManualResetEventSlim();
            battleServer.Post(() => { action(); done.Set(); });
            Assert.True(done.Wait(2000));
        }
    }
}
