namespace EvviDor.Client
{
    /// <summary>
    /// 怒气
    /// </summary>
    public class SyncRage : SyncStamina
    {
        /// <summary>
        /// Rage does not regenerate over time, so per-frame recovery is turned off.
        /// </summary>
        public override void Recovering()
        {
            //怒气是被动增加的
        }
    }
}
