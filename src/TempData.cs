/*
 * Login and player-state data shapes. The login reply yields a user id and token. The player-info
 * reply bundles the profile with chests, cards, chapters, settings, guide records and ad counts.
 * The receive reply carries an updated profile together with chapter, reward, ad and store
 * changes. TempData itself declares no members.
 */
using System.Collections.Generic;
using UnityEngine;

public class TempData
{

}

public class LoginTempData
{
    public LoginReceiveData data;
    public string msg;
    public int code;
    public int timesamp;
}

public class LoginReceiveData
{
    public string user_id;
    public string token;
}

public class PlayerInfoTempData
{
    public UserLoginTempData data;
    public string msg;
    public int code;
    public int timesamp;
}

public class UserLoginTempData
{
    public PlayerTempData user;
    /// <summary>
    /// The chest, card and chapter lists reuse the record types of the standalone ChestTempData,
    /// CardTempData and ChapterTempData replies.
    /// </summary>
    public List<UserChestTempData> chest;
    public List<UserCardTempData> card;
    public List<UserChapterData> chapter;
    public GameSettingData conf;
    /// <summary>
    /// guide holds GuildTempData records, each keyed by a guide_id.
    /// </summary>
    public List<GuildTempData> guide;
    /// <summary>
    /// adv is a list of AdBuyNum records, each a type with its count.
    /// </summary>
    public List<AdBuyNum> adv;
}

public class PlayerTempData
{
    public string uid;
    public string nickname;
    public int level;
    public int vip;
    //语言 1.中文 2.英文
    public int lang;
    public int exp;
    public int hp;
    public int coins;
    public int diamonds;
    public int chest;
    public int chapter;
    public int chapter_id;
    public int energy;
    public int activation;
    public int waves;
    public int energy_time;
    public int hanging_time;
    public int chest_time;
    public int create_time;
    public int add_coins;
    public int guide;
    public int login_time;
    /// <summary>
    /// change nests coins, diamonds and energy amounts in an ExchangeTempData.
    /// </summary>
    public ExchangeTempData change;
}

public class ExchangeTempData
{
    public int coins;
    public int diamonds;
    public int energy;
}

public class ChapterTempData
{
    public List<UserChapterData> data;
}

public class UserChapterData
{
    public int id;
    public string uid;
    public int chapter;
    public int chapter_id;
    public int waves;
    public int status;
}

public class ChestTempData
{
    public List<UserChestTempData> data;
}

public class UserChestTempData
{
    public int id;
    public string uid;
    public int item_id;
}

public class CardTempData
{
    public List<UserCardTempData> data;
}

public class UserCardTempData
{
    public int id;
    public string uid;
    public int card_id;
    public int level;
    public int exp;
    public int status;
    public int count;
}

public class GuildTempData
{
    public int id;
    public string uid;
    public int guide_id;
}


public class GameSettingData
{
    public int id;
    public string version;
    //消耗体力间隔
    public int physical_interval;
    //体力值
    public int physical_maxval;
    //挂机间隔
    public int hanging_interval;
    //挂机最大时间
    public int hanging_maxval;
    //行军-75
    public int adv1_count;
    //军资-50
    public int adv2_count;
    //钻石+50%
    public int adv3_count;
}

public class AdBuyNum
{
    public int id;
    public string uid;
    public int type;
    public int count;
}



public class ReceiveTempData
{
    public ReceiveUserTempData data;
    public string msg;
    public int code;
}
public class ReceiveUserTempData
{
    /// <summary>
    /// userData reuses PlayerTempData, the same profile shape the login payload sends as user.
    /// </summary>
    public PlayerTempData userData;
    public ReceiveUserSpecailTempData special;
    public List<string> update;
}
public class ReceiveUserSpecailTempData
{
    public ReceiveUserChapterTempData chapter;
    /// <summary>
    /// All three reward lists share ReceiveUserRewardTempData, which is an id, a quality and a
    /// number.
    /// </summary>
    public List<ReceiveUserRewardTempData> cardList;
    public List<ReceiveUserRewardTempData> itemList;
    public List<ReceiveUserRewardTempData> equipList;
    /// <summary>
    /// adv reuses the AdBuyNum shape from the login payload, here as a single record rather than a
    /// list.
    /// </summary>
    public AdBuyNum adv;
    /// <summary>
    /// storeData is one StoreTempData record. Its item_id is a string, while its other id fields
    /// are integers.
    /// </summary>
    public StoreTempData storeData;
}

public class ReceiveUserChapterTempData
{
    public int id;
    public string uid;
    public int chapter;
    public int game_times;
    public int win_times;
}
public class ReceiveUserRewardTempData
{
    public int id;
    public int quality;
    public int number;
}

public class StoreTempData
{
    public int id;
    public string name;
    public int type;
    public string item_id;
    public int item_type;
    public int item_num;
    public int money_type;
    public int money;
    public int pay_count;
}
