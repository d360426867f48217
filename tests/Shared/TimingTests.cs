/*
 * Tests the timing helpers against frame time driven by Host, where each Host.Frame advances one
 * frame of 1/60 s after Host.Reset starts from zero. The helpers are Cooldown counting calls or
 * seconds, UpdateSystem skipping removed entries, FrameCd firing every few frames, DamageCd
 * limiting hits per target, Interval timing a length, and TimeSection and HashSection holding
 * expiring entries replaced by hash.
 */
using System.Collections.Generic;
using EvviDor.Shared.Component;
using EvviDor.Shared.Type;
using UnityEngine;
using Xunit;

namespace EvviDor.Tests
{
    public class TimingTests
    {
        /// An entry of an update system that counts its updates.
        public class Ticker : IUpdater
        {
            public int calls;
            public void OnUpdate() => calls++;
        }

        static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Host.Frame();
        }

        [Fact]
        public void Cooldown_CountsCallsOrSeconds_FiresOnReadyOnce()
        {
            Host.Reset();
            var calls = new Cooldown { length = 3 };
            int fired = 0;
            calls.onReady += () => fired++;
            // Without useDelta, length 3 counts calls, and two Updates are not enough. JustReady
            // then answers true only once, and the next Update returns true with onReady fired
            // once.
            Assert.False(calls.Update() || calls.Update());
            Assert.True(calls.JustReady());
            Assert.False(calls.JustReady());
            Assert.True(calls.Update() && fired == 1);

            var seconds = new Cooldown { length = 1f, speed = 2f, useDelta = true };
            int frames = 0;
            // The loop stops at the first Update that returns true. At speed 2 a 1 s length fills
            // in 0.5 s, which is 30 frames, allowing one frame for float rounding.
            for (; frames < 60 && !seconds.Update(); frames++) Host.Frame();
            Assert.InRange(frames, 30, 31);                   // 1 s at speed 2, one Update a frame
        }

        [Fact]
        public void Cooldown_ResetFillAndCopy()
        {
            Host.Reset();
            int fired = 0;
            var cd = new Cooldown { length = 1f, useDelta = true };
            cd.onReady += () => fired++;
            cd.Reset(true);                                   // ready, silently
            // The Cooldown is tested as a bool, true when ready; the silent reset raised no
            // onReady.
            Assert.True(cd && fired == 0);
            cd.Reset();
            Assert.False(cd.Update());
            cd.Fill();                                        // full: the next Update fires
            Assert.True(cd.Update() && fired == 1);

            cd.Reset();
            var copy = new Cooldown(cd);                      // keeps counting seconds, not calls
            Host.Frame();
            // One 1/60 s frame is far short of the copied 1 s length, so the copy is not ready.
            Assert.False(copy.Update());
        }

        [Fact]
        public void UpdateSystem_UpdatesEachEntryOnce_AfterARemovalOutsideItsLoop()
        {
            Host.Reset();
            var system = new GameObject("updaters").AddComponent<UpdateSystem<Ticker>>();
            Ticker a = new Ticker(), b = new Ticker();
            system.AddUpdater(a);
            system.AddUpdater(b);
            system.RemoveUpdater(b);                          // as a Destroyer disabled between frames
            system.Updating();
            // One Updating pass calls a once and never calls b, which was removed before the pass.
            Assert.Equal((1, 0), (a.calls, b.calls));
        }

        [Fact]
        public void FrameCd_FiresOnceEveryFrameFrames_AtItsStep()
        {
            Host.Reset();
            // Over nine frames these arguments fire on frames 1, 4 and 7: every third frame,
            // starting at 1.
            var cd = new FrameCd(3, 1);
            var fired = new List<int>();
            for (int i = 0; i < 9; i++)
            {
                Host.Frame();
                if (cd.cd) fired.Add(Time.frameCount);
            }
            Assert.Equal(new[] { 1, 4, 7 }, fired);
        }

        [Fact]
        public void DamageCd_PerTarget_RefusedHitsKeepTheTime_ZeroAllowsAll()
        {
            Host.Reset();
            var cd = new DamageCd(0.5f);
            // Targets 7 and 8 are timed apart, so both first hits pass.
            Assert.True(cd.CanDamage(7) && cd.CanDamage(8));
            Frames(18);                                       // 0.3 s
            Assert.False(cd.CanDamage(7));
            Frames(18);                                       // 0.6 s since the first hit
            // Passes at 0.6 s because the refused hit at 0.3 s did not restart the 0.5 s wait.
            Assert.True(cd.CanDamage(7));
            // The allowed hit at 0.6 s starts a new wait for 7, so a second hit in the same frame
            // is refused.
            Assert.False(cd.CanDamage(7));
            cd.Reset();
            Assert.True(cd.CanDamage(7));
            var none = new DamageCd(0f);
            // A zero length lets every hit through.
            Assert.True(none.CanDamage(7) && none.CanDamage(7));
        }

        [Fact]
        public void Interval_StartsElapsed_RunsForItsLength_BoomsOncePerLength()
        {
            Host.Reset();
            Host.Frame();
            var interval = new Interval(1f);
            // A new Interval counts as elapsed until Start is called.
            Assert.True(interval);
            interval.Start();
            Assert.False(interval);
            Frames(30);
            // 30 frames of a 1 s interval leave about 0.5 s.
            Assert.InRange(interval.left, 0.49f, 0.51f);
            Frames(33);
            // After 63 frames, 1.05 s, it has elapsed and Boom fires. Boom then refuses for
            // another full length, failing 30 frames later and firing again at 2.1 s.
            Assert.True(interval && interval.Boom());
            Frames(30);
            Assert.False(interval.Boom());
            Frames(33);
            Assert.True(interval.Boom());

            interval.percent = 0.75f;
            interval.percent = 2f;                            // out of 0..1: ignored
            // A percent of 0.75 leaves 0.25 s of the 1 s length, and the later 2 is ignored.
            Assert.InRange(interval.left, 0.24f, 0.26f);
            // A zero length has elapsed from the start.
            Assert.True(new Interval(0f));
        }

        [Fact]
        public void TimeSection_DelayedReplacedRemoved_AndExpiredEntriesDropped()
        {
            Host.Reset();
            var section = new TimeSection(4);
            section.AddTime(3, 1f, 0f, 0.5f);                 // lives 0.5 s
            section.Add(4, 5f, 6f);
            // At time 0 the first entry spans 0 to 1, so 0.5 hits.
            Assert.True(section.Hit(0.5f));
            Frames(60);
            Assert.True(section.Hit(5.5f));                   // an expired first entry does not hide the rest
            // After 1 s the first entry has outlived its 0.5 s and no longer counts.
            Assert.False(section.Hit(0.5f));

            float now = Time.time;
            section.AddTime(1, 1f, 0.5f);                     // now+0.5 .. now+1
            Assert.True(!section.Hit(now) && section.Hit(now + 0.75f));
            section.AddTime(2, 0.2f, 0.2f);                   // empty window: skipped
            section.AddTime(1, 0.3f);                         // same hash: replaced
            // Hash 1 now spans now to now + 0.3, so now hits and now + 0.75 misses.
            Assert.True(section.Hit(now) && !section.Hit(now + 0.75f));
            section.Remove(1);
            Assert.False(section.Hit(now));
            section.AddTime(5, 1f, 0f, 0.5f);                 // lives 0.5 s from now, a second into the game
            // Hits take absolute times, so now + 0.5 lies inside the new entry's window.
            Assert.True(section.Hit(now + 0.5f));
        }

        [Fact]
        public void HashSection_ClosedRangesReplacedByHash_ExpiredOnesDropped()
        {
            Host.Reset();
            var hash = new HashSection<int>(4);
            hash.Add(2, 0, 5, 0.5f);                          // lives 0.5 s
            hash.Add(3, 100, 200);
            // 3 lies in hash 2's range of 0 to 5.
            Assert.True(hash.Hit(3));
            Frames(60);
            Assert.True(hash.Hit(150));
            // After 60 frames the 0.5 s life of hash 2 is over, while 100 to 200, given no life,
            // remains.
            Assert.False(hash.Hit(3));

            hash.Add(1, 10, 20);
            // Both ends of a range hit.
            Assert.True(hash.Hit(10) && hash.Hit(20) && !hash.Hit(21));
            hash.Add(1, 30, 40);
            // Adding hash 1 again replaces 10 to 20 with 30 to 40.
            Assert.False(hash.Hit(15));
            hash.Remove(1);
            Assert.False(hash.Hit(35));
            hash.Add(4, 50, 60, 0.5f);                        // lives 0.5 s from now, a second into the game
            Assert.True(hash.Hit(55));
        }
    }
}
