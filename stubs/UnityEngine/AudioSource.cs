// Stand-in for Unity's AudioSource: holds its clip and settings; plays no sound.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        AudioClip sound;
        bool looping;
        float level = 1f;

        public AudioClip clip { get => sound; set => sound = value; }
        public bool loop { get => looping; set => looping = value; }
        public float volume { get => level; set => level = Mathf.Clamp01(value); }

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
        /// <summary>
        /// Unity creates a temporary GameObject with an AudioSource for the clip here and destroys
        /// it when the clip ends; this stub creates no object.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
