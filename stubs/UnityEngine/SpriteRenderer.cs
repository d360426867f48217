// Stand-in for Unity's SpriteRenderer: holds its sprite, color, flip and size; its bounds are that size (scaled)
// around its transform's position.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        Sprite image;
        Color tint = Color.white;
        bool flipped;
        Vector2 drawSize = Vector2.one;

        public Sprite sprite { get => image; set => image = value; }
        public Color color { get => tint; set => tint = value; }
        public bool flipX { get => flipped; set => flipped = value; }
        public Vector2 size { get => drawSize; set => drawSize = value; }

        public Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(drawSize.x * scale.x), Mathf.Abs(drawSize.y * scale.y), 0f));
            }
        }
    }
}
