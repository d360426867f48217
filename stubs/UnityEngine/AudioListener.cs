// Stand-in for Unity's AudioListener: the global volume (held; no sound).
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static float level = 1f;

        public static float volume { get => level; set => level = value; }
    }
}
