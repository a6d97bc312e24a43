using System.Collections.Generic;

/// <summary>
/// 章节数据结构
/// </summary>
public class ChapterData
{
    private int chapterid;                      //章节id
    private int maxindex;                       //到达的最大波次
    private int fightcount;                     //战斗次数
    private ChapterState chapterstate;          //章节状态
    /// <summary>
    /// 宝箱波次 -> 1 已领取
    /// </summary>
    private Dictionary<int, int> rewardDic = new Dictionary<int, int>();

    public int MaxIndex { get { return maxindex; } }
    public int FightCount { get { return fightcount; } }
    public Dictionary<int, int> RewardDic { get { return rewardDic; } }
    public int EnterTimesData { get; set; }
    public int SucTimesData { get; set; }
    public ChapterInfo curChapterInfo { get { return ChapterConfig.Instance.GetValue(chapterid); } }
    /// <summary>
    /// 章节的全部波次配置 (EnemyMaker.setInfo)
    /// </summary>
    public List<ChapterFightInfo> curChaperFightInfo { get { return ChapterFightConfig.Instance.GetCurChapterFightInfo(chapterid); } }
    public List<ChapterRewardInfo> curChapterRewardInfo { get { return ChapterRewardConfig.Instance.GetCurChapterReward(chapterid); } }

    public ChapterData(int chapterid)
    {
        this.chapterid = chapterid;
        chapterstate = ChapterState.Lock;
    }

    /// <summary>
    /// Restores a save; rewardDic holds key, value, key, value as SaveChapterData writes it.
    /// </summary>
    public ChapterData(int chapterid, int maxindex, List<int> rewardDic, ChapterState chapterstate, int fightcount)
    {
        this.chapterid = chapterid;
        this.maxindex = maxindex;
        this.chapterstate = chapterstate;
        this.fightcount = fightcount;
        if (rewardDic != null)
        {
            for (int i = 0; i + 1 < rewardDic.Count; i += 2)
            {
                this.rewardDic[rewardDic[i]] = rewardDic[i + 1];
            }
        }
    }

    public ChapterState GetChapterState()
    {
        return chapterstate;
    }

    public void ChangeChapterState(ChapterState state)
    {
        chapterstate = state;
    }

    /// <summary>
    /// 一场战斗结束: waves is the wave the battle ended in. A fought chapter is no longer locked.
    /// </summary>
    public void ChangeChapterIndex(int waves)
    {
        fightcount++;
        if (waves > maxindex)
        {
            maxindex = waves;
        }
        if (chapterstate == ChapterState.Lock)
        {
            chapterstate = ChapterState.FightMax;
        }
    }

    public bool isPassChapter()
    {
        return chapterstate == ChapterState.Pass;
    }

    /// <summary>
    /// 领取宝箱
    /// </summary>
    public bool GetChapterReward(int index)
    {
        if (isCanGetReward(index))
        {
            rewardDic[index] = 1;
            return true;
        }
        return false;
    }

    public bool isGetChapterReward(int index)
    {
        return rewardDic.ContainsKey(index) && rewardDic[index] != 0;
    }

    /// <summary>
    /// A chest is reached once a later wave was reached (the wave MaxIndex itself may be unbeaten),
    /// or when the chapter is passed.
    /// </summary>
    public bool isCanGetReward(int index)
    {
        return !isGetChapterReward(index) && (index < maxindex || isPassChapter());
    }

    /// <summary>
    /// 未领取的宝箱
    /// </summary>
    public List<ChapterRewardInfo> GetNotHaveReward()
    {
        List<ChapterRewardInfo> arr = new List<ChapterRewardInfo>();
        List<ChapterRewardInfo> rewards = curChapterRewardInfo;
        for (int i = 0; i < rewards.Count; i++)
        {
            if (!isGetChapterReward(rewards[i].level))
            {
                arr.Add(rewards[i]);
            }
        }
        return arr;
    }

    /// <summary>
    /// 已领取的宝箱数量
    /// </summary>
    public int GetRewardNum()
    {
        int num = 0;
        foreach (var item in rewardDic)
        {
            if (item.Value != 0)
            {
                num++;
            }
        }
        return num;
    }
}
