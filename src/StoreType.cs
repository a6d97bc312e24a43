/// <summary>
/// Store categories with implicit values, daily 0 through gold 3.
/// </summary>
public enum StoreType
{
    daily,    //每日限购
    treasure,
    dimond,
    gold,
}
