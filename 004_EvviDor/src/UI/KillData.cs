/*
 * Plain data for one kill; Killer and Killed are ids used to look up players.
 */
namespace EvviDor.UI
{
    /// <summary>
    /// 击杀统计及数据单元; 和战绩统计
    /// </summary>
    public class KillData
    {
        public int Killer;
        public int Killed;
        public int StackKill;
        public int SeriesKill;
        public bool Shutdown;
    }
}
