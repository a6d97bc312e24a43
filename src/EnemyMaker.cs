/*
 * Holds a chapter's enemy waves and builds the grid of one wave at a time. setInfo stores the
 * fight rows and derives MaxRound and the highest row index. setRound then resets the summon
 * count, records the current wave and rebuilds MapData and LevelData from that wave's rows.
 * CanSummor compares the summon count with the waves that lie past MaxRound.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chapter's enemy waves and the 6x6 enemy grid of a wave, indexed [row, column] with row 0 next
/// to the wall. Each fight row places its monster at every pos cell (x = row, y = column) of the wave
/// given by its index. The last wave is the boss wave when the chapter has one; rows with a higher
/// index are the waves the boss summons.
/// </summary>
public class EnemyMaker
{
    private static EnemyMaker _instance;
    public static EnemyMaker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EnemyMaker();
            }
            return _instance;
        }
    }

    public const int SIZE = 6;
    //敌人类型
    public int[,] MapData = new int[SIZE, SIZE];
    //敌人等级
    public int[,] LevelData = new int[SIZE, SIZE];
    //总波数
    public int MaxRound;
    //boss已召唤的波数
    public int summorRound;
    protected List<ChapterFightInfo> fightInfo = new List<ChapterFightInfo>();
    protected int nowRound;
    protected int lastIndex;

    public bool inBossFight
    {
        get { return fightInfo.Exists(f => f.index == nowRound && f.isBoss); }
    }

    public void setInfo(List<ChapterFightInfo> info)
    {
        // A null list becomes a chapter with no waves, which leaves MaxRound at 0.
        fightInfo = info ?? new List<ChapterFightInfo>();
        int bossRound = 0;
        lastIndex = 0;
        foreach (var f in fightInfo)
        {
            lastIndex = Mathf.Max(lastIndex, f.index);
            if (f.isBoss)
                bossRound = Mathf.Max(bossRound, f.index);
        }
        // Example: rows indexed 1 to 6 with the boss at 4 give lastIndex 6 and MaxRound 4, leaving
        // waves 5 and 6 for summons; without a boss row MaxRound is 6.
        MaxRound = bossRound > 0 ? bossRound : lastIndex;
    }

    public void setRound(int round)
    {
        summorRound = 0;
        setNowFightRound(round);
        setDataByRound(round);
    }

    public void setDataByRound(int round)
    {
        // Fresh arrays, so any cell that no row of this wave names reads 0 and nothing of the
        // previous wave remains.
        MapData = new int[SIZE, SIZE];
        LevelData = new int[SIZE, SIZE];
        foreach (var f in fightInfo)
        {
            if (f.index != round || f.pos == null)
                continue;
            foreach (Vector2 p in f.pos)
            {
                // Positions round to the nearest cell and off-grid ones are dropped; when two rows
                // name the same cell, the later row wins.
                int x = Mathf.RoundToInt(p.x), y = Mathf.RoundToInt(p.y);
                if (!isLegalIndex(x, y))
                    continue;
                MapData[x, y] = f.monsterid;
                LevelData[x, y] = f.level;
            }
        }
    }

    public int getNowFightRound()
    {
        return nowRound;
    }

    public void setNowFightRound(int round)
    {
        nowRound = round;
    }

    public bool haveNextRound()
    {
        return nowRound < MaxRound;
    }

    public bool CanSummor()
    {
        // With MaxRound 4 and lastIndex 6, a summon is allowed while summorRound is 0 or 1 and
        // refused at 2.
        return MaxRound + summorRound < lastIndex;
    }

    public bool isBoos(int enemyType)
    {
        var data = EnemyConfig.Instance.GetItem(enemyType);
        // A monster counts as a boss if its table type is 3 or if it appears in any boss row of
        // the chapter.
        return (data != null && data.type == 3) || fightInfo.Exists(f => f.monsterid == enemyType && f.isBoss);
    }

    public bool isLegalIndex(int x, int y)
    {
        return x >= 0 && x < SIZE && y >= 0 && y < SIZE;
    }

    //本章出现的敌人
    protected List<EnemyDataStruct> GetChapterEnemies(bool withBoss)
    {
        List<EnemyDataStruct> list = new List<EnemyDataStruct>();
        foreach (var f in fightInfo)
        {
            var data = EnemyConfig.Instance.GetItem(f.monsterid);
            // Enemies without a size are skipped, and a monster used in several rows is listed
            // once.
            if (data != null && data.size != null && data.size.Count > 0 && !list.Contains(data) && (withBoss || !isBoos(f.monsterid)))
                list.Add(data);
        }
        return list;
    }

    //本章敌人的最大宽度
    public int GetMaxSizeX(bool withBoss)
    {
        // Starts at 1, so a chapter without sized enemies still reports a width of 1.
        int max = 1;
        foreach (var data in GetChapterEnemies(withBoss))
            max = Mathf.Max(max, data.size[0]);
        return max;
    }

    //随机一个宽度不超过width的本章普通敌人
    public EnemyDataStruct GetRandomEnemyBySize(int width)
    {
        List<EnemyDataStruct> list = GetChapterEnemies(false).FindAll(d => d.size[0] <= width);
        return list.Count > 0 ? list[Random.Range(0, list.Count)] : null;
    }

    public void clearData()
    {
        fightInfo = new List<ChapterFightInfo>();
        MapData = new int[SIZE, SIZE];
        LevelData = new int[SIZE, SIZE];
        MaxRound = lastIndex = nowRound = summorRound = 0;
    }

    //测试关卡直接进入最后一波
    public void setTestData()
    {
        setRound(MaxRound);
    }
}
