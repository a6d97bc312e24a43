/// <summary>
/// Goods categories with implicit values, item 0 through gold 3.
/// </summary>
public enum GoodsType
{
    item,    //消耗道具
    treasure,
    dimond,
    gold,
}
