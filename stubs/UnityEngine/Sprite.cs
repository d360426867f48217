// Stand-in for Unity's Sprite: a blank image (Resources hands one out for a sprite's path).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
