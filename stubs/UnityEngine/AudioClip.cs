// Stand-in for Unity's AudioClip: a blank sound (Resources hands one out for a clip's path).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }
}
