// Stand-in for Unity's Collider2D: a shape at its transform's position whose bounds the Physics2D stand-in
// tests (no rotation; nothing moves by physics). Cast and Raycast sweep along a direction against the
// bounds of the other colliders present.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        /// A trigger reports overlaps and stops nothing: casts pass through it unless their filter uses triggers.
        public bool isTrigger;

        /// Half the size of the shape's bounds, in world units.
        internal abstract Vector2 Extents { get; }

        public Bounds bounds
        {
            get { return new Bounds(transform.position, new Vector3(Extents.x * 2f, Extents.y * 2f, 0f)); }
        }

        /// Sweeps this shape along direction; the hits, nearest first, go into results.
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results,
            float distance = float.PositiveInfinity)
        {
            return Physics2D.Sweep(this, transform.position, Extents, direction, distance, contactFilter, results);
        }

        /// A ray from this shape's position along direction, this shape left out.
        public int Raycast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results,
            float distance = float.PositiveInfinity)
        {
            return Physics2D.Sweep(this, transform.position, Vector2.zero, direction, distance, contactFilter, results);
        }
    }
}
