namespace EvviDor.UI
{
    /// <summary>
    /// Battle achievements stored as a byte; values follow declaration order.
    /// </summary>
    public enum BattleAchievement : byte
    {
        /// <summary>
        /// 连续击杀3人
        /// </summary>
        Kill3,

        /// <summary>
        /// 连续击杀4人
        /// </summary>
        Kill4,

        /// <summary>
        /// 连续击杀5人
        /// </summary>
        Kill5,

        /// <summary>
        /// 连续击杀6人
        /// </summary>
        Kill6,

        /// <summary>
        /// 连续击杀7人
        /// </summary>
        Kill7,

        /// <summary>
        /// 连续击杀8人
        /// </summary>
        Kill8,

        /// <summary>
        /// 传说(连续击杀8人以上)
        /// </summary>
        Legendary,

        /// <summary>
        /// 当场战斗伤害全队最高
        /// </summary>
        Damage,

        /// <summary>
        /// 当场战斗助攻最高
        /// </summary>
        Assist,

        /// <summary>
        /// 行动迅速(被击杀前生存时间最长)
        /// </summary>
        Escape,

        /// <summary>
        /// 当场战斗承受伤害最高
        /// </summary>
        Tank,

        /// <summary>
        /// 当场战斗击杀最高
        /// </summary>
        Killer,
    }
}
