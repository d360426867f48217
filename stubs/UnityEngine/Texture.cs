// Stand-in for Unity's Texture: a blank image.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
