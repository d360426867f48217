// Stand-in for Unity's Texture2D: a blank 2D image.
namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
    }
}
