// Stand-in for Unity's CircleCollider2D: a circle of the given radius (scaled by the transform), tested by
// its bounds.
namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 Extents
        {
            get
            {
                var scale = transform.lossyScale;
                float r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
                return new Vector2(r, r);
            }
        }
    }
}
