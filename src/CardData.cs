using System;
using System.Collections.Generic;

/// <summary>
/// 英雄卡牌数据结构
/// </summary>
public class CardData
{
    private int id;                             //英雄id
    private int level;                          //英雄等级
    private int exp;                            //当前等级经验
    private int count;                          //获得数量

    public int CardID { get { return id; } }
    public int CardLv { get { return level; } }
    public int CardEXP { get { return exp; } }
    public int CardCount { get { return count; } }
    public SoldierDataStruct CardInfo { get { return SoldierConfig.Instance.GetItem(id); } }

    /// <summary>
    /// A newly obtained card: level 1, no exp, one copy.
    /// </summary>
    public CardData(int id)
    {
        this.id = id;
        level = 1;
        exp = 0;
        count = 1;
    }

    public CardData(int id, int level, int exp, int count)
    {
        this.id = id;
        this.level = level;
        this.exp = exp;
        this.count = count;
    }

    /// <summary>
    /// 重复获得 增加经验
    /// </summary>
    public void AddExp(int addexp)
    {
        exp += addexp;
        count++;
    }

    /// <summary>
    /// Exp needed to leave the current level; like the player level (PlayerManager.ChangeExp),
    /// level N needs the curve value at N + 1.
    /// </summary>
    public int GetCurLevelMaxExp()
    {
        return UpgradeConfig.Instance.GetLevelValue(CardInfo.expid, level + 1);
    }

    /// <summary>
    /// Exp that the last level-up spent.
    /// </summary>
    public int GetBeforeLevelMaxExp()
    {
        return UpgradeConfig.Instance.GetLevelValue(CardInfo.expid, level);
    }

    public int GetFullAtk()
    {
        return UpgradeConfig.Instance.GetLevelValue(CardInfo.attack_id, level);
    }

    public int GetBeforeFullAtk()
    {
        return UpgradeConfig.Instance.GetLevelValue(CardInfo.attack_id, level - 1);
    }

    /// <summary>
    /// 获取升级需要金钱数
    /// </summary>
    public int GetUpgradeMoney()
    {
        return UpgradeConfig.Instance.GetLevelValue(CardInfo.expmoney, level);
    }

    public List<int> GetSkillList()
    {
        return SoldierConfig.Instance.GetSkillList(id);
    }

    /// <summary>
    /// 技能是否解锁 (卡牌等级达到技能解锁等级)
    /// </summary>
    public bool isSkillUnlock(int skillid)
    {
        SkillDataStruct skill = SkillConfig.Instance.GetItem(skillid);
        return skill != null && level >= skill.unlock_level;
    }

    /// <summary>
    /// Enough exp and gold; a card without an exp curve (0) never levels up.
    /// </summary>
    public bool isCanUpgrade()
    {
        int maxexp = GetCurLevelMaxExp();
        return maxexp > 0 && exp >= maxexp && PlayerManager.Instance.Gold >= GetUpgradeMoney();
    }

    /// <summary>
    /// 英雄升级
    /// </summary>
    public void UpgradeCard(Action<bool> action)
    {
        bool suc = isCanUpgrade();
        if (suc)
        {
            // Cost and exp are read at the current level before level++.
            PlayerManager.Instance.Gold -= GetUpgradeMoney();
            exp -= GetCurLevelMaxExp();
            level++;
            PlayerManager.Instance.SaveCardData();
        }
        action?.Invoke(suc);
    }
}
