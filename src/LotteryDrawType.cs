/// <summary>
/// 抽奖类型
/// </summary>
public enum LotteryDrawType
{
    /// <summary>
    /// 士兵
    /// </summary>
    ROLE = 0,
    /// <summary>
    /// 船
    /// </summary>
    SHIP = 1,
    /// <summary>
    /// 宝箱：即士兵宝箱
    /// </summary>
    TREASURE = ROLE,
}
