public enum ItemType
{
    /// <summary>
    /// Implicit values from 0 in declaration order; new kinds should go at the end.
    /// </summary>
    normal,      //普通
    treasure,   //宝物
    dimond,     //钻石
    gold,       //金币
    health,     //体力
    scroll,     //卷轴
    exp,        //经验
    talentstone,//天赋卡
    equip,      //装备
    ship,       // 船
    soldier,    //兵
    key,        // 钥匙
}
