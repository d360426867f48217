namespace EvviDor.UI
{
    /// <summary>
    /// 奖品栏 奖品来源类型
    /// </summary>
    public enum PrizeFrom
    {
        /// <summary>
        /// Values follow declaration order, starting at 0.
        /// </summary>
        Mail,
        Knapsack,
        Activity
    }
}
