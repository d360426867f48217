// Stand-in for Unity's Screen: the size of the screen in pixels, 1920×1080 unless the player program sets it.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
