// Stand-in for Unity's SystemInfo: facts about the device (a desktop: the battery level is unknown, -1, as Unity
// reports it there).
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static float batteryLevel => -1f;
    }
}
