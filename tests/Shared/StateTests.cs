/*
 * Tests the state gate. A timed state passes to a queued next state and then to the native one.
 * Actors hold a state for their own time. CanState weighs the native state, priority, atomic
 * windows and rivalry, and a throwing actor is dropped while the others keep running. ProbeActor
 * logs each callback so the order of enter, state, actor, execute and exit can be asserted. Time
 * moves only through Host, so every test calls Host.Reset first and Run steps the gate once per
 * frame.
 */
using System;
using System.Collections.Generic;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Type;
using UnityEngine;
using Xunit;

namespace EvviDor.Tests
{
    /// <summary>An actor as skills and attacks are: a component in a state for a time, logging its callbacks.</summary>
    public class ProbeActor : MonoBehaviour, IStateActor
    {
        public int state { get; set; }
        public int level => 0;
        public float stateTime { get; set; }
        public float exclusiveTime { get; set; }
        public IStateActor rival;
        public bool throws;
        public readonly List<string> log = new List<string>();

        /// <summary>
        /// Compatible with every actor except the one set as rival, so the compatibility test can
        /// refuse exactly that actor.
        /// </summary>
        public bool Compatible(IStateActor other) => other != rival;
        public bool Compatible(int stateId) => true;
        public UnityEngine.Component component => this;
        public void OnState(int stateId) => log.Add("state" + stateId);
        public bool OnBuff(IBuff buff) => true;
        /// <summary>
        /// A throw expression inside the Add call: when throws is set, OnExecute raises before
        /// anything is logged, so a broken actor logs no execute.
        /// </summary>
        public void OnExecute(float time) => log.Add(throws ? throw new InvalidOperationException("broken") : "execute");
        public void OnEnter() => log.Add("enter");
        public void OnExit() => log.Add("exit");
        public void OnBreak() => log.Add("break");
        public void OnActor(IStateActor actor) => log.Add("actor");

        /// <summary>
        /// Builds the actor with AddComponent on a new GameObject, since a MonoBehaviour cannot be
        /// made with new. The exclusive time defaults to 0.
        /// </summary>
        public static ProbeActor Make(int state, float time, float exclusive = 0f)
        {
            var actor = new GameObject("actor").AddComponent<ProbeActor>();
            (actor.state, actor.stateTime, actor.exclusiveTime) = (state, time, exclusive);
            return actor;
        }
    }

    public class StateTests
    {
        const int Idle = 1;

        /// <summary>
        /// Steps whole frames at 60 per second with one StateUpdate after each: 0.7 s rounds to 42
        /// frames and 0.75 s to 45.
        /// </summary>
        static void Run(SimpleState gate, float seconds)
        {
            for (int i = 0, n = (int)System.Math.Round(seconds * 60f); i < n; i++)
            {
                Host.Frame();
                gate.StateUpdate();
            }
        }

        [Fact]
        public void SimpleState_TimedStateFallsBackToNextThenNative_PersistStays()
        {
            Host.Reset();
            var state = new StateGate(Idle);
            var changes = new List<int>();
            state.onStateChange += changes.Add;

            state.GotoState(5, 0.5f);
            state.nextState = new StateInfo { id = 4, length = 0.25f };
            state.GotoState(5, 0.5f, true);                 // same state: no event, only the length
            state.AddStateTime(5, 0.3f);
            state.AddStateTime(7, 5f);                       // not the current state: ignored
            // State 5 lasts 0.5 + 0.3 = 0.8 s, so it still holds at 0.7 s and has passed to 4 by
            // 0.9 s. The 0.25 s of state 4 ends before 1.2 s, leaving Idle.
            Run(state, 0.7f);
            Assert.True(state.IsState(5));
            Run(state, 0.2f);
            Assert.True(state.IsState(4));
            Run(state, 0.3f);
            Assert.Equal(new[] { 5, 4, Idle }, changes);

            // A persisted state has no length, so two seconds of updates leave it in place.
            state.PersistState(6);
            Run(state, 2f);
            Assert.True(state.IsState(6) && state.IsPersist());
        }

        [Fact]
        public void StateGate_ActorHoldsItsStateForItsTime_ThenTheGateFallsBack()
        {
            Host.Reset();
            var gate = new StateGate(Idle);
            var first = ProbeActor.Make(3, 0.5f);
            var second = ProbeActor.Make(3, 1f);

            gate.StartActor(first);
            Assert.True(gate.IsState(3));
            gate.StartActor(second);                          // same state: the longest actor sets the length
            // Only the actor already running receives OnActor when another joins its state; the
            // newcomer never logs it.
            Assert.Equal(new[] { "enter", "state3", "actor" }, first.log);
            Assert.DoesNotContain("actor", second.log);
            Run(gate, 0.75f);
            // By 0.75 s the first actor's 0.5 s has run out, so it exits and is released. The gate
            // keeps state 3 while the 1 s actor still runs.
            Assert.True(first.log[^1] == "exit" && gate.FindActor(first) == null && gate.IsState(3));
            gate.StartActor(second);                          // a running actor restarts, it is not added twice
            Assert.Equal(2, second.log.FindAll(s => s == "enter").Count);
            // The extra 1.1 s outlasts the restarted second actor, so the gate returns to native,
            // and the actor has exited only once despite entering twice.
            Run(gate, 1.1f);
            Assert.True(gate.IsNative() && second.log.FindAll(s => s == "exit").Count == 1);

            gate.StartActor(ProbeActor.Make(2, 0.2f));        // finished runners are reused
            // Two runners exist for first and second; the new actor takes a finished one, so the
            // count stays 2.
            Assert.Equal(2, gate.runners.Count);
        }

        [Fact]
        public void StateGate_CanState_NativePriorityAtomicAndCompatibility()
        {
            Host.Reset();
            var gate = new StateGate(Idle);
            gate.StateUpdate();
            Assert.True(gate.CanState(0));
            var attack = ProbeActor.Make(3, 1f, 0.3f);
            gate.StartActor(attack);
            // While attack holds state 3, state 2 is refused and 3 and 4 pass. There is no atomic
            // window yet, because the 0.3 s exclusive time is the last part of the 1 s.
            Assert.True(!gate.CanState(2) && gate.CanState(3) && gate.CanState(4) && !gate.InAtomic());

            var rival = ProbeActor.Make(4, 1f);
            attack.rival = rival;
            // Refused because the running attack reports rival as incompatible. A fresh actor in
            // the same state 4 is accepted.
            Assert.False(gate.CanState(rival));
            Assert.True(gate.CanState(ProbeActor.Make(4, 1f)));

            Run(gate, 0.8f);                                  // the last exclusiveTime of the actor is atomic
            Assert.True(gate.InAtomic());
            // At 0.8 s of a 1 s actor with 0.3 s exclusive time, the gate is inside the 0.7 to 1 s
            // window, so checking and trying state 5 both fail.
            Assert.False(gate.CanState(5) || gate.TryState(5, 1f));
        }

        [Fact]
        public void StateGate_ThrowingActorIsRecycled_OthersRun_KickExits()
        {
            Host.Reset();
            var gate = new StateGate(Idle);
            ProbeActor broken = ProbeActor.Make(3, 1f), healthy = ProbeActor.Make(3, 1f), kicked = ProbeActor.Make(3, 1f);
            broken.throws = true;
            foreach (var actor in new[] { broken, healthy, kicked }) gate.StartActor(actor);
            gate.KickActor(kicked);
            // Kicking exits the actor and releases it at once, before any update.
            Assert.True(kicked.log[^1] == "exit" && gate.FindActor(kicked) == null);

            Run(gate, 0.1f);
            // 0.1 s is 6 frames. The broken actor throws on the first and is released, while the
            // healthy one executes on all 6.
            Assert.True(gate.FindActor(broken) == null && gate.FindActor(healthy) != null);
            Assert.Equal(6, healthy.log.FindAll(s => s == "execute").Count);
        }
    }
}
