/// <summary>
/// Time spans in seconds.
/// </summary>
public static class Const
{
    public const int HOURTIME = 3600;
    public const int DAYTIME = 24 * HOURTIME;
    public const int WEEKTIME = 7 * DAYTIME;
}

/// <summary>
/// Sorting layer names.
/// </summary>
public static class LayerName
{
    public const string UI = "UI";
}

/// <summary>
/// Sound ids of the sound table.
/// </summary>
public static class SoundEnum
{
    public const int buttonclick = 1;
    public const int openui = 2;
    public const int TaskClose = 3;
}

/// <summary>
/// Ad placements as sent to the SDK.
/// </summary>
public static class AdType
{
    public const string dimond_physical_strength = "dimond_physical_strength";
    public const string purchase_physical_strength = "purchase_physical_strength";
    public const string quick_patrol = "quick_patrol";
    public const string daily_free_coins = "daily_free_coins";
    public const string advertising_treasure_box = "advertising_treasure_box";
    public const string resurrection = "resurrection";
    public const string choose_skill = "choose_skill";
    public const string double_offline_revenue = "double_offline_revenue";
    public const string advertising_diamond = "advertising_diamond";
}

/// <summary>
/// Which treasure box an advertising_treasure_box ad opens.
/// </summary>
public static class AdScendType
{
    public const string ship = "ship";
    public const string soldier = "soldier";
}

/// <summary>
/// Talent gain_type values.
/// </summary>
public static class TalentGainType
{
    public const int plus_attack = 1;
    public const int plus_defense = 2;
    public const int plus_health = 3;
    public const int defease_fatigue = 4;
}

/// <summary>
/// Main menu pages as MainUI_C.ShowUI takes them.
/// </summary>
public static class UI_ShowLayer
{
    public const int Left = 2;  // fight page
}

/// <summary>
/// Seven-day task status as saved in NewTask.status (0 new, 3 reward claimed).
/// </summary>
public enum TaskStatus
{
    Rewarded = 3,
}

/// <summary>
/// Status after which a seven-day task needs nothing more (reward claimed).
/// </summary>
public enum ETaskStatus
{
    none = 3,
}

/// <summary>
/// Task types: day tasks (type2 = day) and the activity-point chests.
/// </summary>
public enum ETask
{
    TimeTask = 3,
    MercenariesTask = 4,
}

public static class XPlugin
{
    public static class AdLabel
    {
        public const string advertising_treasure_box = AdType.advertising_treasure_box;
    }
}

namespace XGame
{
    /// <summary>
    /// Guide ids of the guide table.
    /// </summary>
    public enum EnumGuide
    {
        fightbutton = 101,
        rewardbutton = 121,
    }

    public static class XGameComHelper
    {
        public const int oneday = Const.DAYTIME;
    }
}
