namespace EvviDor.Shared.Config
{
    /// <summary>
    /// Item category ids; values 8 to 10 are unused, so currencies start at 11.
    /// </summary>
    public enum PropType
    {
        None = 0,
        // 碎片
        Fragment = 1,
        // 人物卡
        CharactCard = 2,
        // 降价卡
        CoinCard = 3,
        // 经验卡
        ExpCard = 4,
        // 宝箱
        Box = 5,
        // 游戏道具
        BattleProp = 6,
        // 活动商品
        ActivityProp = 7,
        // 金币
        Coin = 11,
        // 钻石
        Dimond = 12,
        // 积分
        Point = 13,
        // 经验
        Exp = 14,
        // 活跃值
        Activity = 15
    }
}
