// Stand-in for Unity's UNET LogFilter: the network log level; logX is true when currentLogLevel <= X.
namespace UnityEngine.Networking
{
    public class LogFilter
    {
        public enum FilterLevel { Developer = 0, Debug = 1, Info = 2, Warn = 3, Error = 4, Fatal = 5 }

        public const int Developer = 0;
        public const int Debug = 1;
        public const int Info = 2;
        public const int Warn = 3;
        public const int Error = 4;
        public const int Fatal = 5;

        public static int currentLogLevel = Info;

        public static bool logDev { get { return currentLogLevel <= Developer; } }
        public static bool logDebug { get { return currentLogLevel <= Debug; } }
        public static bool logInfo { get { return currentLogLevel <= Info; } }
        public static bool logWarn { get { return currentLogLevel <= Warn; } }
        public static bool logError { get { return currentLogLevel <= Error; } }
        public static bool logFatal { get { return currentLogLevel <= Fatal; } }
    }
}
