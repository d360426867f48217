// Stand-in for Unity's PolygonCollider2D: a polygon of points around its transform's position (scaled, no
// rotation); OverlapPoint tests the polygon itself, the Physics2D queries its bounds.
namespace UnityEngine
{
    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Vector2 Extents
        {
            get
            {
                var scale = transform.lossyScale;
                float x = 0f, y = 0f;
                foreach (var p in points)
                {
                    x = Mathf.Max(x, Mathf.Abs(p.x * scale.x));
                    y = Mathf.Max(y, Mathf.Abs(p.y * scale.y));
                }
                return new Vector2(x, y);
            }
        }

        /// Whether the world point lies inside the polygon (even-odd rule).
        public bool OverlapPoint(Vector2 point)
        {
            var scale = transform.lossyScale;
            Vector2 origin = transform.position;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = origin + new Vector2(points[i].x * scale.x, points[i].y * scale.y);
                Vector2 b = origin + new Vector2(points[j].x * scale.x, points[j].y * scale.y);
                if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }
    }
}
