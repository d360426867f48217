/*
 * Moves a 2D object by writing its Transform position directly. The query methods cast the
 * object's Collider2D through a ContactFilter2D to test, slide or clamp a move before it is made,
 * and Push, Jump and Blink apply those results. The driver section runs timed or speed-based moves
 * toward a target. Each move is owned by an IMoveDriver, and its driveLevel decides who may take
 * over. Callers step moves each frame with DriverTimeMoving or DriverSpeedMoving, while force
 * moves are stepped by Update itself. Subclasses hook in through MovePosition, OnDriverMoving and
 * the start callbacks.
 */
using UnityEngine;
using EvviDor.Shared.Interface;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Component
{
    /// <summary>
    /// Owner identity for a driven move; a driver whose level is equal to or higher than the
    /// current owner's may replace it.
    /// </summary>
    public interface IMoveDriver
    {
        int driveLevel { get; }
    }

    public class MoveBehaviour : MonoBehaviour, IBehaviour
    {
        [SerializeField]
        protected bool debug;
        [SerializeField]
        protected ContactFilter2D filter;
        /// <summary>
        /// Threshold for the dot product between a hit normal and the unit move direction; hits
        /// below it count as blocking.
        /// </summary>
        [SerializeField]
        protected float slopeNormal = 0.7f;
        protected Transform body;
        protected Collider2D coldr;
        /// <summary>
        /// Shared result buffer: a cast records at most 10 hits, and every query overwrites the
        /// previous results.
        /// </summary>
        protected RaycastHit2D[] castHits = new RaycastHit2D[10];
        /// <summary>
        /// The getter drops z, and the setter converts the Vector2 back to a Vector3 with z set to
        /// 0.
        /// </summary>
        public Vector2 position
        {
            get { return body.position; }
            set { body.position = value; }
        }
        public BehaviourType btype
        {
            get { return BehaviourType.Control; }
        }

        #region La Bi Ya Ka

        protected virtual void Awake()
        {
            body = GetComponent<Transform>();
            coldr = GetComponent<Collider2D>();
        }
        /// <summary>
        /// Moves the body temporarily by dist along dir, runs a zero-distance cast there, then puts
        /// the body back.
        /// </summary>
        private int Move2DCast(Vector2 dir, float dist)
        {
            Vector3 back = body.position;
            body.position = Move2D(dir, back, dist);
            int hit = coldr.Cast(dir, filter, castHits, 0f);
            body.position = back;
            return hit;
        }
        /// <summary>
        /// Returns true when the path is clear. With exactly one hit, DirCorrect decides and may
        /// bend dir into a slide along the surface. With several hits, the move passes only if
        /// every hit normal has a dot of at least slopeNormal with the direction.
        /// </summary>
        public bool TestNextPosition(ref Vector2 dir, float dist)
        {
            if (debug) Debug.DrawRay(body.position, dir, Color.red);
            var cnt = coldr.Cast(dir, filter, castHits, dist);
            if (cnt == 0) return true;
            else if (cnt == 1)
            {
                var hit = castHits[0];
                return DirCorrect(hit, ref dir);
            }
            else
            {
                for (int i = 0; i < cnt; i++)
                {
                    var hit = castHits[i];
                    // A zero dir normalizes to zero, which gives a dot of 0, so with a positive
                    // slopeNormal any hit fails.
                    float dot = Vector2.Dot(hit.normal, dir.normalized);
                    if (debug) Debug.Log("[move c]test next:dot" + dot.ToString("f4"));
                    if (dot < slopeNormal) return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Same multi-hit rule, applied even to a single hit; dir is never corrected here.
        /// </summary>
        public bool TestNextPosition(Vector2 dir, float dist)
        {
            var cnt = coldr.Cast(dir, filter, castHits, dist);
            for (int i = 0; i < cnt; i++)
            {
                var hit = castHits[i];
                float dot = Vector2.Dot(hit.normal, dir.normalized);
                if (debug) Debug.Log("[move noc]test next:dot" + dot.ToString("f4"));
                if (dot < slopeNormal) return false;
            }
            return true;
        }
        /// <summary>
        /// On a hit, the result is the contact point moved back along dir by half the collider
        /// bounds' diagonal. Example: 1×1 bounds give about 0.707 units before the contact point.
        /// The back-off scales with dir's length, so it equals half the diagonal only for a unit
        /// dir.
        /// </summary>
        public Vector2 TestPushPosition(Vector2 dir, float dist)
        {
            int n = coldr.Cast(dir, filter, castHits, dist);
            if (n > 0)
            {
                var hit = castHits[0];
                return hit.point - dir * coldr.bounds.size.magnitude / 2;
            }
            else
            {
                return (Vector2)body.position + dir * dist;
            }
        }
        /// <summary>
        /// Valid when MapComposer accepts the point and no ground-layer collider overlaps a box the
        /// size of the collider's bounds there.
        /// </summary>
        public bool TestBlinkPosition(Vector2 point)
        {
            return !MapComposer.OutOfMap(point) && !GroundBodyCast(point);
        }
        /// <summary>
        /// If the straight target is off the map or inside ground, falls back to the ray-based jump
        /// target.
        /// </summary>
        public Vector2 TestBlinkPosition(Vector2 dir, float dist)
        {
            var target = (Vector2)body.position + dir * dist;
            if (MapComposer.OutOfMap(target) || GroundBodyCast(target))
            {
                return TestJumpPosition(dir, dist);
            }
            else return target;
        }
        /// <summary>
        /// Zero-length cast at the current position; it returns true only when the cast reports no
        /// blocking hit.
        /// </summary>
        public bool GroundBodyCast()
        {
            return TestNextPosition(Vector2.zero, 0);
        }
        public bool GroundBodyCast(Vector2 pos)
        {
            // The Collider2D result converts to true when some ground collider overlaps the box at
            // pos.
            return Physics2D.OverlapBox(pos, coldr.bounds.size, 0, 1 << Layer.ground);
        }
        /// <summary>
        /// Uses a ray rather than the collider shape, with a fresh one-slot array, so only one hit
        /// is recorded. The back-off is the same as in TestPushPosition.
        /// </summary>
        public Vector2 TestJumpPosition(Vector2 dir, float dist)
        {
            var hits = new RaycastHit2D[1];
            int n = coldr.Raycast(dir, filter, hits, dist);
            if (n > 0)
            {
                var hit = hits[0];
                return hit.point - dir * coldr.bounds.size.magnitude / 2;
            }
            else return (Vector2)body.position + dir * dist;
        }
        /// <summary>
        /// Refuses off-map targets and targets that overlap ground, leaving the body where it is.
        /// </summary>
        public bool Jump(Vector2 pos)
        {
            if (MapComposer.OutOfMap(pos)) return false;
            else if (GroundBodyCast(pos)) return false;
            else
            {
                MovePosition(pos);
                return true;
            }
        }
        /// <summary>
        /// Push, Jump and Blink return body.position after MovePosition, so the result reflects
        /// what an override actually did.
        /// </summary>
        public Vector2 Push(Vector2 dir, float dist)
        {
            MovePosition(TestPushPosition(dir, dist));
            return body.position;
        }
        public Vector2 Jump(Vector2 dir, float dist)
        {
            MovePosition(TestJumpPosition(dir, dist));
            return body.position;
        }
        public Vector2 Blink(Vector2 dir, float dist)
        {
            MovePosition(TestBlinkPosition(dir, dist));
            return body.position;
        }
        protected virtual void MovePosition(Vector2 pos)
        {
            body.position = pos;
        }
        public Vector3 Move(Vector2 dir, Vector3 pos, float speed)
        {
            return Move(Util.Vector2To3(dir), pos, speed);
        }
        /// <summary>
        /// Pure calculation: speed acts as a distance, and nothing is moved.
        /// </summary>
        public Vector3 Move(Vector3 dir, Vector3 pos, float speed)
        {
            pos += speed * dir;
            return pos;
        }
        public Vector2 Move2D(Vector2 dir, Vector2 pos, float speed)
        {
            pos += speed * dir;
            return pos;
        }
        /// <summary>
        /// dir must be non-zero because it is divided by its length. A dot of 0 or more means the
        /// move is not into the surface, so dir is kept and the method returns true. A dot at or
        /// below -slopeNormal means a near head-on hit, which blocks. Otherwise the normal
        /// component is removed so the move slides along the surface.
        /// </summary>
        public bool DirCorrect(RaycastHit2D hit, ref Vector2 dir)
        {
            if (debug) Debug.DrawRay(body.position, hit.normal, Color.blue);
            float mag = dir.magnitude;
            var ndir = dir / mag;
            float dot = Vector2.Dot(hit.normal, ndir);
            if (dot >= 0)
            {
                return true;
            }
            else if (dot <= -slopeNormal)
            {
                return false;
            }
            else
            {
                // The slide gets shorter by sqrt(1 - dot²). Example: dir (2,0) with normal
                // (-0.6,0.8) gives a dot of -0.6 and a new dir of (1.28,0.96), which has length
                // 1.6. The method still returns false, but dir can be used.
                dir = (ndir - dot * hit.normal) * mag;
                if (debug) Debug.DrawRay(body.position, dir, Color.green);
                return false;
            }
        }
        /// <summary>
        /// from and to must differ, because the direction is delta divided by its length.
        /// </summary>
        public bool TestSnapPosition(Vector2 from, Vector2 to, out Vector2 target)
        {
            var delta = to - from;
            float dist = delta.magnitude;
            var dir = delta / dist;
            return TestSnapPosition(from, dir, dist, out target);
        }
        /// <summary>
        /// Temporarily places the body at from so the cast starts there, then restores it. It
        /// returns true when nothing is hit, leaving target at zero. On a hit it returns false,
        /// with target set to the contact point backed off by half the bounds diagonal.
        /// </summary>
        public bool TestSnapPosition(Vector2 from, Vector2 dir, float dist, out Vector2 target)
        {
            target = Vector2.zero;
            Vector3 back = body.position;
            body.position = from;
            bool hit = coldr.Cast(dir, filter, castHits, dist) > 0;
            if (hit)
            {
                var hitPoint = castHits[0].point;
                target = hitPoint - dir * coldr.bounds.size.magnitude / 2;
            }
            body.position = back;
            return !hit;
        }
        #endregion

        #region Driver

        /// <summary>
        /// _driverSpeed is a distance per DriverSpeedMoving call, not per second. A time move is
        /// active while _driverMoveTimer is below _driverMoveTimeLength.
        /// </summary>
        float _driverSpeed;
        Vector2 _driverTargetPos;
        float _driverMoveTimer;
        float _driverMoveTimeLength;

        /// <summary>
        /// Speed moves leave the timer equal to the length, so only time moves and force moves
        /// count as driving here.
        /// </summary>
        public bool IsDriving()
        {
            return _driverMoveTimer < _driverMoveTimeLength || _forceDriving;
        }
        /// <summary>
        /// A null on either side acts as a wildcard; otherwise the same instance must be passed.
        /// Example: with owner A set, passing null returns true.
        /// </summary>
        public bool IsDriver(IMoveDriver driver)
        {
            return !(_driver != null && driver != null) || _driver == driver;
        }
        /// <summary>
        /// Example: an owner at level 2 can be taken over by a level-2 driver but not by a level-1
        /// driver; a null on either side always allows it.
        /// </summary>
        public bool Dravable(IMoveDriver driver)
        {
            if (_driver == null || driver == null) return true;
            else return driver.driveLevel >= _driver.driveLevel;
        }
        public void TryStopDriver(IMoveDriver driver)
        {
            if (IsDriver(driver) || Dravable(driver)) StopDriving();
        }
        /// <summary>
        /// Setting the timer equal to the length ends any time move, and pinning the target to the
        /// current position ends a speed move. Force state is cleared as well.
        /// </summary>
        public void StopDriving()
        {
            _driver = null;
            _forceDriver = null;
            _forceDriving = false;
            _driverTargetPos = body.position;
            _driverMoveTimer = _driverMoveTimeLength;
            if (debug) Debug.Log("driver stopped");
        }
        /// <summary>
        /// Only the current owner can change an active move. A negative time keeps the remaining
        /// schedule, while a time of 0 or more starts a new duration from now.
        /// </summary>
        public void AdjustDestination(Vector2 pos, float time = -1, IMoveDriver driver = null)
        {
            if (!IsDriving()) return;
            if (!IsDriver(driver)) return;

            _driverTargetPos = pos;
            if (time >= 0)
            {
                _driverMoveTimer = 0;
                _driverMoveTimeLength = time;
            }
        }
        /// <summary>
        /// Returns true when the move is finished or the call has no effect (no active move, or
        /// wrong owner). Each step uses the speed that would reach the target exactly when the time
        /// runs out. Example: 3 units left, length 1 s, timer 0.5 after the increment and deltaTime
        /// 0.02 give speed 6 and a step of 0.12.
        /// </summary>
        public bool DriverTimeMoving(IMoveDriver driver = null)
        {
            if (!IsDriving()) return true;
            if (!IsDriver(driver)) return true;

            var pos = body.position;
            var dir = _driverTargetPos - (Vector2)pos;
            float sqrMag = dir.sqrMagnitude;
            // Within 1e-5 units the move counts as arrived.
            if (sqrMag < 1e-10f)
            {
                StopDriving();
                return true;
            }
            _driverMoveTimer += Time.deltaTime;
            //check if time up
            float timeLeft = _driverMoveTimeLength - _driverMoveTimer;
            // Once time is up, the 0.001 floor makes the speed huge, and MoveTowards lands exactly
            // on the target without overshooting.
            float timeDelta = Mathf.Max(0.001f, timeLeft);
            float speed = Mathf.Sqrt(sqrMag) / timeDelta;//get speed to end this move
            OnDriverMoving(Vector2.MoveTowards(pos, _driverTargetPos, speed * Time.deltaTime));//take that speed to move this time
            if (debug) Debug.Log("[move]pos:" + pos.ToString("f3") + " target:" + _driverTargetPos.ToString("f3") + " left:" + timeLeft.ToString("F3"));
            bool finish = timeLeft <= 0;
            if (finish) StopDriving();
            return finish;
        }
        /// <summary>
        /// There is no IsDriving check, so this keeps stepping toward the target whenever the owner
        /// check passes. Example: 0.5 units at speed 0.2 moves 0.2, 0.2, then snaps the last 0.1,
        /// and the following call returns true through the arrival check.
        /// </summary>
        public bool DriverSpeedMoving(IMoveDriver driver = null)
        {
            if (!IsDriver(driver)) return true;

            var pos = body.position;
            var dir = _driverTargetPos - (Vector2)pos; //allways use direct way
            float sqrMag = dir.sqrMagnitude;
            if (sqrMag < 1e-10f)
            {
                StopDriving();
                return true;
            }

            Vector2 next;
            var delta = _driverTargetPos - (Vector2)pos;
            float dist = delta.magnitude;
            if (dist <= _driverSpeed || dist <= 0.001f)
            {
                next = _driverTargetPos;
            }
            else
            {
                next = (Vector2)pos + (delta / dist) * _driverSpeed;
            }
            OnDriverMoving(next);
            if (debug) Debug.Log("[fsmove]pos:" + pos.ToString("f3") + " target:" + _driverTargetPos.ToString("f3"));
            bool finish = dist <= 0.001f;
            if (finish) StopDriving();
            return finish;
        }
        /// <summary>
        /// Hook that applies each driven step; overrides decide how the position is actually set.
        /// </summary>
        protected virtual void OnDriverMoving(Vector2 pos)
        {
            body.position = pos;
        }
        /// <summary>
        /// Refuses when the current owner outranks driver. Otherwise the previous move, including a
        /// force move, is cancelled first. A time of 0 or less means the move is never active, so
        /// stepping returns true without moving.
        /// </summary>
        public bool StartFixedTimeMovement(Vector2 dest, float time, IMoveDriver driver = null)
        {
            if (!Dravable(driver)) return false;
            SetCurrentDriver(driver);
            _driverTargetPos = dest;
            _driverMoveTimer = 0;
            _driverMoveTimeLength = time;
            OnStartDriveMovement();
            return true;
        }
        /// <summary>
        /// Only the speed and target are set; the timer stays at the length that StopDriving left.
        /// </summary>
        public bool StartFixedSpeedMovement(Vector2 dest, float speed, IMoveDriver driver = null)
        {
            if (!Dravable(driver)) return false;
            SetCurrentDriver(driver);
            _driverSpeed = speed;
            _driverTargetPos = dest;
            OnStartDriveMovement();
            return true;
        }
        /// <summary>
        /// Starts a timed move, then sweeps the collider from `from` toward `to`. If the sweep is
        /// blocked, the target is moved back to the snapped point and written into the caller's
        /// `to`.
        /// </summary>
        public bool StartAutoTimeMovement(Vector2 from, ref Vector2 to, float time, IMoveDriver driver = null)
        {
            if (!StartFixedTimeMovement(to, time, driver)) return false;
            if (debug) Debug.Log("[move:]from:" + from.ToString("f3") + " to:" + to.ToString("f3") + " time:" + time);
            if (!TestSnapPosition(from, to, out Vector2 snap))
            {
                _driverTargetPos = to = snap;
                if (debug) Debug.Log("[move:]adjust pos:" + snap.ToString("f3"));
            }
            return true;
        }
        public bool StartAutoTimeMovement(ref Vector2 to, float time, IMoveDriver driver = null)
        {
            return StartAutoTimeMovement(body.position, ref to, time, driver);
        }
        IMoveDriver _driver;
        /// <summary>
        /// StopDriving runs before ownership changes, so a new owner never inherits the old target,
        /// timer or force move.
        /// </summary>
        private void SetCurrentDriver(IMoveDriver driver)
        {
            StopDriving();
            _driver = driver;
        }
        IMoveDriver _forceDriver;
        /// <summary>
        /// While set, Update steps the move itself with the force owner; it is cleared once the
        /// move finishes or is stopped.
        /// </summary>
        bool _forceDriving;
        public void ForceAutoDriverMove(Vector2 from, ref Vector2 to, float time, IMoveDriver driver = null)
        {
            if (StartAutoTimeMovement(from, ref to, time, driver))
            {
                StartForceMovement(from, to, time, driver);
            }
        }
        /// <summary>
        /// Like ForceAutoDriverMove but without collision snapping; the current position is
        /// reported as the start point.
        /// </summary>
        public void ForceFixedDriverMove(Vector2 to, float time, IMoveDriver driver = null)
        {
            if (StartFixedTimeMovement(to, time, driver))
            {
                StartForceMovement(body.position, to, time, driver);
            }
        }
        private void StartForceMovement(Vector2 from, Vector2 to, float time, IMoveDriver driver = null)
        {
            _forceDriving = true;
            _forceDriver = driver;
            OnStartForceMovement(from, to, time, driver);
            if (debug) Debug.Log("force move started");
        }
        protected virtual void OnStartDriveMovement() { }
        protected virtual void OnStartForceMovement(Vector2 from, Vector2 to, float time, IMoveDriver driver) { }
        /// <summary>
        /// Overrides must call the base method, or force moves stop advancing.
        /// </summary>
        protected virtual void Update()
        {
            if (!_forceDriving) return;
            DriverTimeMoving(_forceDriver);
        }
        #endregion

        void IBehaviour.Enable() { }
        /// <summary>
        /// Disable and Break both cancel any driven move; Enable does nothing.
        /// </summary>
        void IBehaviour.Disable()
        {
            StopDriving();
        }
        void IBehaviour.Break()
        {
            StopDriving();
        }

        #region Utility
        /// <summary>
        /// The owner, or any call passing a null driver, sets the position without touching the
        /// current move. A different driver with enough level takes ownership first, which cancels
        /// the move. Otherwise nothing happens.
        /// </summary>
        public bool DrivePosition(Vector2 pos, IMoveDriver driver = null)
        {
            if (IsDriver(driver))
            {
                body.position = pos;
                return true;
            }
            else if (Dravable(driver))
            {
                SetCurrentDriver(driver);
                body.position = pos;
                return true;
            }
            return false;
        }
        #endregion

    }

    /// <summary>
    /// Ownership is compared by reference, so each instance is a separate driver even when levels
    /// are equal.
    /// </summary>
    public class DummyDriver : IMoveDriver
    {
        public int driveLevel { get; set; }

        public DummyDriver(int level)
        {
            driveLevel = level;
        }
    }
}
