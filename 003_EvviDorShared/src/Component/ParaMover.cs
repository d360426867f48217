/*
 * Moves objects along a computed path through RigidMover, which writes the position to a
 * Rigidbody2D when one exists and always to the transform. LineMover travels in a straight line at
 * constant speed in FixedUpdate. ParaMover follows an arc from a start point across a vector.
 * OnStartMovement computes the arc coefficients and a progress rate, and each FixedMoving call
 * advances a 0–1 progress value and maps it onto the arc, rotated to the vector's angle.
 * StartMovement sets up a move and then enables the component.
 */
using MessagePack;
using UnityEngine;
using EvviDor.Shared.Tool;
using EvviDor.Shared.Type;

namespace EvviDor.Shared.Component
{
    public enum MoveBy
    {
        Time,
        Speed
    }
    public class LineMover : RigidMover
    {
        /// <summary>
        /// Unit direction; LineMover has no end condition, so it moves for as long as the component
        /// is enabled.
        /// </summary>
        Vector2 _direction;

        public override MoverType type
        {
            get
            {
                return MoverType.Line;
            }
        }
        public override void OnStartMovement(Vector2 pos, Vector2 dir, float speed)
        {
            position = pos;
            moveSpeed = speed;
            transform.position = pos;
            _direction = dir.normalized;
        }
        virtual protected void FixedUpdate()
        {
            // moveSpeed is in units per second here, because the step is scaled by the fixed time
            // step.
            position += _direction * moveSpeed * Time.fixedDeltaTime;
        }
    }
    public class ParaMover : LandMover
    {
        public bool scale = false;
        /// <summary>
        /// Peak height for a level throw; it is scaled by 1-|sin|, so a straight-up or
        /// straight-down vector gets no arc.
        /// </summary>
        public float flatHeight = 2f;//flat:平坦
        public float maxScale = 1.5f;
        /// <summary>
        /// Initial progress value, so 0.25 starts a quarter of the way along the arc. A timer of -1
        /// means not started yet.
        /// </summary>
        public float startScale = 0;
        protected float timer = -1;
        protected float flipX;
        protected float curveA, curveB;
        protected float sin;
        protected float cos;
        protected float mag;
        public override MoverType type
        {
            get
            {
                return MoverType.Parabola;
            }
        }

        /// <summary>
        /// Progress gates: the move counts as started at 0 or more and finished at 1.
        /// </summary>
        protected override bool Start()
        {
            return timer >= 0;
        }
        protected override bool Finish()
        {
            return timer >= 1;
        }

        public override void OnStartMovement(Vector2 from, Vector2 vector, float value)
        {
            if (debug)
            {
                Debug.Log("[prmov]from:" + from.ToString() + " to:" + (from + vector).ToString() + " time:" + value.ToString("F3"));
            }
            position = from;
            // targetPosition is used as the arc's origin, so it holds the start point rather than
            // the end.
            targetPosition = from;
            transform.position = from;
            timer = startScale;
            // moveSpeed becomes progress per second. Example: Time with value 2 gives 0.5, so the
            // move takes 2 s. Speed with value 4 over a vector of length 8 also gives 0.5, which
            // is 4 units per second along the chord. The vector must be non-zero.
            switch (moveBy)
            {
                case MoveBy.Speed:
                    moveSpeed = value / vector.magnitude;
                    break;
                case MoveBy.Time:
                    moveSpeed = 1 / value;
                    break;
            }

            mag = vector.magnitude;
            // The angle is taken with |x|, so the arc is built as if the move went right, and
            // flipX from Util.DirSign is applied to the horizontal offset.
            flipX = Util.DirSign(vector.x);
            float angle = Mathf.Atan2(vector.y, Mathf.Abs(vector.x));
            sin = Mathf.Sin(angle);
            cos = Mathf.Cos(angle);
            float h = mag / 2;
            float fc = 1 - Mathf.Abs(sin);
            float height = flatHeight * fc;
            // y = a·x² + b·x crosses zero at 0 and at mag and peaks at height at x = h. Example:
            // mag 4 on a level throw with flatHeight 2 gives a = -0.5 and b = 2, so x = 2 yields
            // 2.
            curveA = -(height / (h * h));
            curveB = -2 * curveA * h;
        }

        protected override void FixedMoving()
        {
            // Progress is clamped to 0–1, so the final step lands exactly on the end point.
            timer = Mathf.Clamp01(timer + Time.fixedDeltaTime * moveSpeed);
            float x = Mathf.Lerp(0, mag, timer);
            float hh = curveA * x * x + curveB * x;
            // Rotates the arc point (x, hh) by the angle, mirrors the horizontal part by flipX and
            // offsets it from the start point.
            position = new Vector2(targetPosition.x + flipX * (x * cos - hh * (sin)), targetPosition.y + (hh * cos + x * sin));
            if (scale)
            {
                // Scale rises from 1 at the ends to maxScale at the midpoint. Example: progress
                // 0.25 with maxScale 1.5 gives 1.25.
                transform.localScale = Vector2.Lerp(Vector2.one, Vector2.one * maxScale, timer < 0.5f ? timer * 2 : 2f - timer * 2);
            }
            if (debug)
            {
                Debug.Log("[prmov]pos:" + position.ToString("f3") + " timer:" + timer.ToString("f3"));
            }
        }
    }
    public enum MoverType
    {
        Line,
        Land,
        Parabola,
    }
    public abstract class RigidMover : MonoBehaviour
    {
        public MoveBy moveBy;
        [SerializeField]
        protected bool debug;
        protected Rigidbody2D body;

        public abstract MoverType type { get; }

        /// <summary>
        /// Units per second for LineMover and progress per second for ParaMover.
        /// </summary>
        public virtual float moveSpeed { get; set; }
        /// <summary>
        /// Reads prefer the Rigidbody2D; writes go to both it and the transform so they stay in
        /// step.
        /// </summary>
        public Vector2 position
        {
            get
            {
                if (body) return body.position;
                else return transform.position;
            }
            set
            {
                if (body) body.position = value;
                transform.position = value;
            }
        }
        protected virtual void Awake()
        {
            body = GetComponent<Rigidbody2D>();
        }
        public void Enabled(bool state)
        {
            if (enabled != state) enabled = state;
        }
        public abstract void OnStartMovement(Vector2 from, Vector2 vector, float value);

        /// <summary>
        /// The move is configured before the component is enabled, so the first update already uses
        /// the new path.
        /// </summary>
        public void StartMovement(Vector2 from, Vector2 vector, float value)
        {
            OnStartMovement(from, vector, value);
            Enabled(true);
        }
    }
}
