/*
 * Tests the pooling tools: ObjectPool spawning, recycling, clearing and its Cycle overflow mode,
 * ComponentPool placing reused objects, and ThreadDispatcher running calls queued from worker
 * threads on the main thread during Host.Frame. PoolProbe records the arguments of its last
 * PoolReset, so a test can tell a new instance from a reused one. A destroyed object only reads as
 * null after the next Host.Frame, so tests step a frame before checking.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading.Tasks;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;
using UnityEngine;
using Xunit;

namespace EvviDor.Tests
{
    /// <summary>A pooled object as bullets and graffiti are: it notes its last PoolReset.</summary>
    public class PoolProbe : MonoBehaviour, IPoolable
    {
        public bool init;
        public int index = -1;

        /// <summary>
        /// The tests show init true for a new instance and false for a reused one, with index kept
        /// across reuse.
        /// </summary>
        public void PoolReset(bool init, int index)
        {
            this.init = init;
            this.index = index;
        }
    }

    /// <summary>A script whose Awake reads ThreadDispatcher.Instance, as a scene's scripts may before the dispatcher's Awake.</summary>
    public class DispatcherReader : MonoBehaviour
    {
        void Awake() => ThreadDispatcher.Instance.AddCall(() => { });
    }

    public class PoolTests
    {
        static PoolProbe Prefab()
        {
            var go = new GameObject("prefab");
            Host.MarkPrefab(go);
            return go.AddComponent<PoolProbe>();
        }

        [Fact]
        public void ObjectPool_ReusesRecycledObjects_NewOnesOnlyWhenAllAreOut()
        {
            Host.Reset();
            var pool = new ObjectPool<PoolProbe>(Prefab(), 4);
            PoolProbe a = pool.Spawn(), b = pool.Spawn();
            Assert.NotSame(a, b);
            // New instances get init true and indexes 0 and 1 in spawn order.
            Assert.Equal((true, 0, true, 1), (a.init, a.index, b.init, b.index));
            Assert.True(a.gameObject.activeInHierarchy);
            pool.Recycle(a);
            Assert.False(a.gameObject.activeSelf);
            Assert.Same(a, pool.Spawn());
            // The reused object gets init false, keeps index 0 and is active again.
            Assert.Equal((false, 0, true), (a.init, a.index, a.gameObject.activeSelf));

            pool.RecycleAll();
            // RecycleAll turns every object off but keeps both in Count.
            Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf || pool.Count != 2);
            pool.Clear();
            Host.Frame();
            // Clear destroys the pooled objects and empties the pool.
            Assert.True(a == null && b == null && pool.Count == 0);
        }

        [Fact]
        public void ObjectPool_ForeignObjectsAreDestroyed_DeadOnesSkipped_CycleReusesSlots()
        {
            Host.Reset();
            var prefab = Prefab();
            var pool = new ObjectPool<PoolProbe>(prefab, 2);
            var foreign = UnityEngine.Object.Instantiate(prefab);
            // An object the pool did not make is destroyed, not kept.
            pool.Recycle(foreign);
            Host.Frame();
            Assert.True(foreign == null);

            var a = pool.Spawn();
            pool.Recycle(a);
            UnityEngine.Object.Destroy(a.gameObject);
            Host.Frame();
            // A recycled object destroyed from outside is skipped, and Spawn makes a fresh one.
            Assert.True(pool.Spawn() is var b && b != null && b != a);

            var cycle = new ObjectPool<PoolProbe>(prefab, 2) { overType = PoolOverType.Cycle };
            PoolProbe first = cycle.Spawn(), second = cycle.Spawn();
            // In Cycle mode with both out, Spawn hands back the oldest again, first then second,
            // and Count stays at 2.
            Assert.Equal((first, second, 2), (cycle.Spawn(), cycle.Spawn(), cycle.Count));
        }

        [Fact]
        public void ComponentPool_PlacesReusedObjectsWhereAsked_SkipsDestroyedOnes()
        {
            Host.Reset();
            var pool = new ComponentPool<Transform>(Prefab().transform, 4);
            var a = pool.Spawn(new Vector3(1f, 2f, 0f));
            Assert.Equal(new Vector3(1f, 2f, 0f), a.position);
            // Turned off by hand, the object is reused without a Recycle call.
            a.gameObject.SetActive(false);
            Assert.Same(a, pool.Spawn(new Vector3(5f, 6f, 0f)));
            Assert.Equal((new Vector3(5f, 6f, 0f), true), (a.position, a.gameObject.activeSelf));

            a.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(a.gameObject);
            Host.Frame();
            // The destroyed object is not handed out; a new one is made and Count reads 2.
            Assert.True(pool.Spawn(Vector3.zero) is var b && b != null && b != a && pool.Count == 2);
        }

        [Fact]
        public void ThreadDispatcher_RunsCallsFromOtherThreadsOnTheMainThread_NoneLost_SurvivesAnEarlyLookup()
        {
            int main = Environment.CurrentManagedThreadId;
            for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 1000;)   // a race shows only when adds overlap
            {
                // Each round starts with a fresh scene and a new dispatcher.
                Host.Reset();
                new GameObject("dispatcher").AddComponent<ThreadDispatcher>();
                var ranOn = new ConcurrentBag<int>();
                Parallel.For(0, 100000, i => ThreadDispatcher.Add(() => ranOn.Add(Environment.CurrentManagedThreadId)));
                // Queued calls run only during a frame, so nothing has run yet.
                Assert.Empty(ranOn);
                Host.Frame();
                Assert.Equal(100000, ranOn.Count);
                Assert.All(ranOn, id => Assert.Equal(main, id));
            }

            int later = 0;
            ThreadDispatcher.Add(() => ThreadDispatcher.Add(() => later++));   // queued while draining: same pass
            Host.Frame();
            // One frame is enough, so a call queued while draining runs in the same pass.
            Assert.Equal(1, later);

            Host.Reset();
            var go = new GameObject("dispatcher");
            // The object stays inactive while both components are added, so on activation their
            // Awake methods run in the order they were added.
            go.SetActive(false);
            go.AddComponent<DispatcherReader>();                  // awakes first and finds the dispatcher below
            var found = go.AddComponent<ThreadDispatcher>();
            go.SetActive(true);
            Host.Frame();
            Assert.True(found != null && ThreadDispatcher.Instance == found);   // not taken for its own duplicate
        }
    }
}
