/*
 * Tests ScaleValue, SafeEvent and RingList. ScaleValue stacks keyed adders and percents on a base
 * value, with layers, forces and timed entries that drop out on read. SafeEvent skips and drops
 * handlers whose GameObject is destroyed. RingList is a fixed-size ring that overwrites its oldest
 * slot.
 */
using System.Collections.Generic;
using EvviDor.Shared.Type;
using UnityEngine;
using Xunit;

namespace EvviDor.Tests
{
    public class ValueTests
    {
        static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Host.Frame();
        }

        [Fact]
        public void ScaleValue_AddersAndPercentsStack_ExpiredModifiersDropOnRead()
        {
            Host.Reset();
            Host.Frame();
            var speed = new ScaleValue(10f);
            var seen = new List<float>();
            speed.onValueChange += seen.Add;
            speed.Adder(1, 5f);
            speed.Percent("haste", 0.2f, 1f);
            speed.Adder(3, 1f, 0.5f);
            // (10 + 5 + 1) × 1.2 = 19.2: the adders are summed onto the base before the percent
            // scales them.
            Assert.Equal(19.2f, speed.value, 4);
            // 66 frames, 1.1 s, outlast the 1 s percent and the 0.5 s adder, leaving 10 + 5.
            Frames(66);
            Assert.Equal(15f, speed.value, 4);                // both timed ones gone in one read
            // The change event reports the value after the expiry.
            Assert.Equal(15f, seen[^1], 4);
            speed.Adder(1, 2f);                               // a key in use is replaced
            speed.baseValue = 20f;
            // Key 1 now adds 2 to a base of 20, giving 22, and the float cast reads the same
            // value.
            Assert.Equal(22f, (float)speed, 4);
        }

        [Fact]
        public void ScaleValue_LayersForcesRemoveAndClear()
        {
            Host.Reset();
            Host.Frame();
            var alpha = new ScaleValue(1f);
            alpha.Adder(1, 5f);
            alpha.Adder(2, 100f, 0f, 1);                      // a higher layer discards the lower ones before it
            alpha.Adder(3, 7f);                               // and after it
            // Only the layer 1 adder counts: 1 + 100 = 101, with 5 and 7 left out.
            Assert.Equal(101f, alpha.value, 4);
            // Remove reports whether the key was present.
            Assert.True(alpha.Remove(2) && !alpha.Remove(2));

            alpha.Force(10, 0.5f);
            Host.Frame();
            alpha.Force(11, 0.8f);                            // the latest force wins over adders and older forces
            Assert.Equal(0.8f, alpha.value, 4);
            alpha.Remove(11);
            // Removing the latest force brings back the older 0.5.
            Assert.Equal(0.5f, alpha.value, 4);

            alpha.Adder(20, 3f, float.MaxValue);              // persistent: survives Clear
            alpha.Clear();
            // After Clear only the persistent adder is left: 1 + 3 = 4.
            Assert.Equal(4f, alpha.value, 4);
            alpha.ForceClear();
            // ForceClear removes even the persistent adder, leaving the base of 1 and nothing
            // dirty.
            Assert.True(alpha.value == 1f && !alpha.dirty);
        }

        [Fact]
        public void SafeEvent_DropsTheEntriesOfDestroyedHosts_CallsTheRest()
        {
            Host.Reset();
            GameObject dead = new GameObject("dead"), live = new GameObject("live");
            var calls = new List<int>();
            var safe = new SafeEvent<int>();
            safe.Add(dead, v => calls.Add(-v));               // the first entry's host is gone
            safe.Add(live, calls.Add);
            safe.Add(dead, v => calls.Add(-v));
            UnityEngine.Object.Destroy(dead);
            Host.Frame();
            safe.SafeInvoke(3);
            Assert.Equal(new[] { 3 }, calls);
            // Only the live host's entry remains after the invoke.
            Assert.Single(safe);
        }

        [Fact]
        public void RingList_OverwritesTheOldest_WalksNewestFirst_DequeueWraps()
        {
            var ring = new RingList<int>(4);
            for (int i = 1; i <= 5; i++) ring.Enqueue(i);
            // Five enqueues into four slots overwrite slot 0 with 5.
            Assert.Equal(new[] { 5, 2, 3, 4 }, ring.contents);

            var seen = new List<int>();
            int r, j = r = ring.right;                         // as PlayerBehaviour walks its footprints
            while (!ring.Iterate(ref j, -1, out var print, r)) seen.Add(print);
            // Iterate returns true when the walk ends; going back from the newest it yields 5, 4
            // and 3.
            Assert.Equal(new[] { 5, 4, 3 }, seen);
            // Dequeue takes the newest first.
            Assert.Equal((5, 4), (ring.Dequeue(), ring.Dequeue()));
            ring.Enqueue(9);
            // 9 lands in slot 3, freed by the second Dequeue.
            Assert.Equal(new[] { 5, 2, 3, 9 }, ring.contents);
        }

        [Fact]
        public void RingList_EmptyAndOutOfRange()
        {
            var ring = new RingList<int>(3);
            int j = 0;
            // An empty ring ends iteration at once, dequeues the default 0 and tests as false.
            Assert.True(ring.Iterate(ref j, 1, out _, 2) && ring.Dequeue() == 0 && !ring);
            ring.Enqueue(4);
            ring[7] = ring[-1] = 1;
            // Writes outside 0 to 2 are ignored, and reads there return 0.
            Assert.Equal(0, ring[7]);
            Assert.Equal(new[] { 4, 0, 0 }, ring.contents);
            ring.Clear();
            Assert.True(ring.Empty() && ring.contents[0] == 0);
        }
    }
}
