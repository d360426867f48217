/*
 * Drives movers frame by frame through Host.Frame and checks where they stop and how long they
 * take: LandMover by time or by speed, a LineMover that keeps going, ParaMover's arc, and
 * MoveBehaviour's driver ownership, jumps inside a map and sliding along a wall. Each test calls
 * Host.Reset first so that Time.time and the scene start fresh. A finished mover turns itself off,
 * which Fly watches for.
 */
using EvviDor.Shared.Component;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;
using UnityEngine;
using Xunit;

namespace EvviDor.Tests
{
    public class MoverTests
    {
        /// <summary>
        /// Places the new object at the given point and gives it a BoxCollider2D before T is added.
        /// </summary>
        static T Make<T>(Vector2 at) where T : UnityEngine.Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = at;
            go.AddComponent<BoxCollider2D>();
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Passes when the two vectors lie within 1e-4 of each other; on failure the message shows
        /// both.
        /// </summary>
        static void Near(Vector2 expected, Vector2 actual)
            => Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual);

        static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Host.Frame();
        }

        /// Runs frames until the mover turns itself off; the seconds it took.
        static float Fly(RigidMover mover, System.Action<Vector2> each = null)
        {
            float start = Time.time;
            // The 600-frame cap keeps a mover that never finishes from hanging the test; the
            // elapsed time is returned either way.
            for (int i = 0; i < 600 && mover.enabled; i++)
            {
                Host.Frame();
                each?.Invoke(mover.position);
            }
            return Time.time - start;
        }

        [Fact]
        public void LandMover_ReachesTheTargetInTheTimeGiven_FinishesOnce_LineMoverKeepsGoing()
        {
            Host.Reset();
            var mover = Make<LandMover>(Vector2.zero);
            var line = Make<LineMover>(Vector2.zero);
            mover.moveBy = MoveBy.Time;
            int finished = 0;
            mover.onFinish += () => finished++;
            // From (1,1) with offset (3,0) over 1.5 s the mover should end on (4,1).
            mover.StartMovement(new Vector2(1f, 1f), new Vector2(3f, 0f), 1.5f);
            line.StartMovement(new Vector2(1f, 1f), new Vector2(0f, 5f), 2f);
            Assert.InRange(Fly(mover), 1.45f, 1.55f);
            Near(new Vector2(4f, 1f), mover.position);
            // After the 1.5 s flight y is about 1 + 2 × 1.5 = 4, which fits 2 units a second along
            // (0,5); the line mover is still going.
            Assert.InRange(line.position.y, 3.9f, 4.1f);
            mover.moveBy = MoveBy.Speed;
            // In speed mode, offset (0,2) at 4 units a second takes 0.5 s and ends on (4,3).
            mover.StartMovement(new Vector2(4f, 1f), new Vector2(0f, 2f), 4f);
            Assert.InRange(Fly(mover), 0.45f, 0.55f);
            Near(new Vector2(4f, 3f), mover.position);
            // onFinish fired once per movement, two in all.
            Assert.Equal(2, finished);
        }

        [Fact]
        public void ParaMover_ArcsToItsPeakAndLandsOnTheTarget_MirroredLeftward_AtItsSpeed()
        {
            Host.Reset();
            foreach (var sign in new[] { 1f, -1f })
            {
                var mover = Make<ParaMover>(Vector2.zero);
                int finished = 0;
                float peak = 0f;
                mover.onFinish += () => finished++;
                // With sign -1 the target is (-4,0), and the callback checks that x never crosses
                // to the other side.
                mover.StartMovement(Vector2.zero, new Vector2(4f * sign, 0f), 1f);
                // The peak is the largest y sampled per frame, so it may fall a little short of
                // the true top.
                Assert.InRange(Fly(mover, p => { peak = Mathf.Max(peak, p.y); Assert.True(p.x * sign >= 0f); }), 0.95f, 1.05f);
                Assert.InRange(peak, 1.95f, 2f);              // flatHeight, at the middle
                Near(new Vector2(4f * sign, 0f), mover.position);
                Assert.Equal(1, finished);
            }
            var fast = Make<ParaMover>(Vector2.zero);
            fast.moveBy = MoveBy.Speed;
            fast.StartMovement(Vector2.zero, new Vector2(4f, 0f), 8f);   // 4 units at 8 a second
            Assert.InRange(Fly(fast), 0.45f, 0.55f);
        }

        [Fact]
        public void MoveBehaviour_TimedDriveLandsOnTheTargetWhenTimeEnds_ForceDriveRunsItself()
        {
            Host.Reset();
            var mover = Make<MoveBehaviour>(Vector2.zero);
            var driver = new DummyDriver(1);
            // Returns true when this driver takes control.
            Assert.True(mover.StartFixedTimeMovement(new Vector2(2f, 0f), 0.5f, driver));
            float start = Time.time;
            bool done = false;
            for (int i = 0; i < 100 && !done; i++)
            {
                Host.Frame();
                // DriverTimeMoving advances the drive and returns true once the timed move is
                // over.
                done = mover.DriverTimeMoving(driver);
            }
            Assert.InRange(Time.time - start, 0.48f, 0.53f);
            Near(new Vector2(2f, 0f), mover.position);
            Assert.False(mover.IsDriving());

            // A forced drive needs no per-frame call: after 20 frames the mover is partway up, and
            // after 40 it sits on the target and has stopped driving.
            mover.ForceFixedDriverMove(new Vector2(2f, 3f), 0.5f, driver);
            Frames(20);
            Assert.True(mover.IsDriving() && mover.position.y > 1f && mover.position.y < 2.5f);
            Frames(20);
            Near(new Vector2(2f, 3f), mover.position);
            Assert.False(mover.IsDriving());

            mover.ForceFixedDriverMove(new Vector2(9f, 3f), 1f, driver);
            ((IBehaviour)mover).Break();
            Frames(10);
            Near(new Vector2(2f, 3f), mover.position);
        }

        [Fact]
        public void MoveBehaviour_DriverLevels_DecideWhoMayTakeOver()
        {
            Host.Reset();
            var mover = Make<MoveBehaviour>(Vector2.zero);
            var low = new DummyDriver(1);
            var high = new DummyDriver(2);
            Assert.True(mover.StartFixedTimeMovement(new Vector2(5f, 0f), 1f, low));
            Assert.True(mover.StartFixedTimeMovement(new Vector2(0f, 5f), 1f, high));
            // Level 2 took over from level 1, and level 1 cannot take control back.
            Assert.False(mover.StartFixedTimeMovement(new Vector2(5f, 0f), 1f, low));
            Host.Frame();
            Assert.True(mover.DriverTimeMoving(low));          // not the driver: nothing moves
            // Calls from the driver that lost control are ignored: the new destination, the stop,
            // and DrivePosition, which returns false.
            mover.AdjustDestination(new Vector2(-5f, 0f), -1f, low);
            mover.TryStopDriver(low);
            Assert.False(mover.DrivePosition(new Vector2(1f, 1f), low));
            // Nothing has moved yet, since the timed drive only advances inside DriverTimeMoving
            // for the current driver.
            Near(Vector2.zero, mover.position);
            Assert.True(mover.IsDriving());
            Assert.False(mover.DriverTimeMoving(high));
            // One step for the high driver moves along +y only, toward its target (0,5).
            Assert.True(mover.position.y > 0f && mover.position.x == 0f);

            Assert.True(mover.DrivePosition(new Vector2(1f, 1f), new DummyDriver(2)));   // an equal level takes over
            // DrivePosition sets the position directly and ends the timed drive.
            Assert.False(mover.IsDriving());
            Near(new Vector2(1f, 1f), mover.position);
        }

        [Fact]
        public void MoveBehaviour_JumpsOnlyInsideACircleMap()
        {
            Host.Reset();
            var map = new GameObject("map");
            // The map is kept inactive until mapConfigId is set, so that the component first runs
            // with the id already in place.
            map.SetActive(false);
            map.AddComponent<MapComposer>().mapConfigId = 1;  // 40 by 30, a circle (the shape's default)
            map.SetActive(true);
            var mover = Make<MoveBehaviour>(Vector2.zero);
            Assert.False(mover.Jump(new Vector2(30f, 0f)));   // past the map's half width
            // 19 lies within the half width of 20.
            Assert.True(mover.Jump(new Vector2(19f, 0f)));
            Near(new Vector2(19f, 0f), mover.position);
        }

        [Fact]
        public void MoveBehaviour_TestNextPosition_SlidesAlongAWall_RefusesHeadOn()
        {
            Host.Reset();
            var mover = Make<MoveBehaviour>(Vector2.zero);
            var wall = new GameObject("wall");
            wall.transform.position = new Vector2(2f, 0f);
            wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 10f);

            var dir = new Vector2(1f, 2f);
            // Moving (1,2) by 3 would meet the wall at x = 2; the move is refused and dir is
            // rewritten to its part along the wall, (0,2).
            Assert.False(mover.TestNextPosition(ref dir, 3f));
            Near(new Vector2(0f, 2f), dir);                   // turned along the wall
            Assert.True(mover.TestNextPosition(ref dir, 3f));

            var head = new Vector2(1f, 0f);
            // Head-on there is no part along the wall, so dir is left as it was and the move is
            // refused.
            Assert.False(mover.TestNextPosition(ref head, 3f));
            Assert.Equal(new Vector2(1f, 0f), head);
            var away = new Vector2(-1f, 0f);
            // Moving away from the wall is allowed; the by-value overload refuses head-on without
            // rewriting anything.
            Assert.True(mover.TestNextPosition(ref away, 3f) && !mover.TestNextPosition(head, 3f));
        }
    }
}
