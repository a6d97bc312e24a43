/*
 * Plain data records for saved progress: chapter progress and state, per-chapter wave lists, card
 * stats, item counts, and ad-related counters with a tick timestamp. They hold fields only and no
 * logic. Other code fills and reads them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChapterSaveData
{
    public int chapterid;
    public int maxindex;
    public int fightcount;
    public List<int> rewardDic;
    public ChapterState chapterstate;
}

public class ChpaterWavesData
{
    public int chapterid;
    public List<int> waves;
}

public class CardSaveData
{
    public int cardid;
    public int cardlv;
    public int cardnum;
    public int cardexp;
    public int cardstate;
}

public class ItemSaveData
{
    public int id;
    public int num;
}

public class AdSaveData
{
    public long time_ticks;
    public int dimond_buy_health;
    public int ad_buy_health;
    public int doubleget_patrol;
    public int fast_patrol;
    public int ad_buy_gold;
    public int ad_buy_diamond;
    public int ad_buy_treasure;
    public int ad_buy_ship;
    public int reborn_count;
}
