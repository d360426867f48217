// Stand-in for Unity's Sprite: a blank 100×100-pixel image at 100 pixels per unit, centered (Resources hands one
// out for a sprite's path).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect => new Rect(0f, 0f, 100f, 100f);
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
    }
}
