/*
 * Holds one ship's id, level, unlock flag and mounted equipment, with one equipment UID per part.
 * Equipment is resolved by UID through PlayerManager to find its part before a slot changes. Base
 * stats and upgrade costs scale config values by level through UpgradeConfig. Full stats of an
 * unlocked ship come from TermManager after it is refreshed for this ship's id.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 飞船数据结构
/// </summary>
public class FlyShipData
{
    private int id;                             //飞船id
    private int level;                          //飞船等级
    private bool unlock;
    public int ID { get { return id; } }
    public int Level { get { return level; } set { level = value; } }
    /// <summary>
    /// 是否解锁
    /// </summary>
    public bool UnLock { get { return unlock; } set { unlock = value; } }
    public FlyShipInfo FlyShipInfo { get { return FlyShipConfig.Instance.GetInfo(id); } }
    /// <summary>
    /// Maps each part to one UID. A part missing from the dictionary means that slot is empty.
    /// </summary>
    Dictionary<EquipPart, string> EquipDic = new Dictionary<EquipPart, string>();
    /// <summary>
    /// Set by NewEquipItem to the UID that was taken off or replaced, or to null when an empty slot
    /// was filled.
    /// </summary>
    public string downupEquip;
    /// <summary>
    /// New ships start at level 1 and locked, since unlock keeps its default false.
    /// </summary>
    public FlyShipData(int id)
    {
        this.id = id;
        level = 1;
    }

    public FlyShipData(int id, int level)
    {
        this.id = id;
        this.level = level;
    }

    public List<string> GetEquipArray()
    {
        List<string> array = new List<string>();
        // The order follows dictionary enumeration, not part order.
        foreach (var item in EquipDic)
        {
            array.Add(item.Value);
        }
        return array;
    }

    public List<TermInfo> GetShipTermsInfo()
    {
        List<TermInfo> tempList = new List<TermInfo>();
        List<int> intList = FlyShipInfo?.skilllist;
        if (intList != null)
        {
            // Walks the config skill list backwards, so terms come out in reverse of the
            // configured order. Ids with no term are skipped.
            for (int j = intList.Count - 1; j >= 0; j--)
            {
                TermInfo tempInfo = TermConfig.Instance.GetItem(intList[j]);
                if (tempInfo != null)
                {
                    tempList.Add(tempInfo);
                }
            }
        }
        return tempList;
    }

    /// <summary>
    /// 装载飞船手动
    /// </summary>
    /// <param name="EquipUID"></param>
    /// <returns></returns>
    public bool EquipItem(string EquipUID)
    {
        // Works as a toggle. Passing the UID already in its part removes it, a different UID
        // replaces the occupant, and an empty part receives it. Returns false only when the UID is
        // unknown.
        EquipData Equip = PlayerManager.Instance.GetEquipData(EquipUID);
        if (Equip != null)
        {
            if (EquipDic.ContainsKey(Equip.Part))
            {
                if (EquipDic[Equip.Part] == EquipUID)
                {
                    EquipDic.Remove(Equip.Part);
                }
                else
                {
                    EquipDic[Equip.Part] = EquipUID;
                }
            }
            else
            {
                EquipDic.Add(Equip.Part, EquipUID);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same toggle as EquipItem. Returns 0 for an unknown UID, 2 when the item was taken off, and 1
    /// when it was equipped or replaced the previous occupant.
    /// </summary>
    public int NewEquipItem(string EquipUID)
    {
        EquipData Equip = PlayerManager.Instance.GetEquipData(EquipUID);
        if (Equip != null)
        {
            if (EquipDic.ContainsKey(Equip.Part))
            {
                if (EquipDic[Equip.Part] == EquipUID)//脱下装备
                {
                    downupEquip = EquipUID;
                    EquipDic.Remove(Equip.Part);
                    return 2;
                }
                else//替换装备
                {
                    downupEquip = EquipDic[Equip.Part];
                    EquipDic[Equip.Part] = EquipUID;
                    return 1;
                }
            }
            else//装备新装备
            {
                downupEquip = null;
                EquipDic.Add(Equip.Part, EquipUID);
                return 1;
            }
        }
        return 0;
    }

    public bool isEquip(string EquipUID)
    {
        EquipData Equip = PlayerManager.Instance.GetEquipData(EquipUID);
        if (Equip != null)
        {
            if (EquipDic.ContainsKey(Equip.Part))
            {
                // Checks only the slot of the equipment's own part, so the item counts as equipped
                // only when it occupies that part.
                if (!string.IsNullOrEmpty(EquipDic[Equip.Part]) && EquipDic[Equip.Part] == EquipUID)
                {
                    return true;
                }
            }
        }
        return false;
    }
    public string GetPartEquip(EquipPart part)
    {
        if (EquipDic.ContainsKey(part))
        {
            return EquipDic[part];
        }
        // An empty part yields an empty string rather than null.
        return "";
    }

    /// <summary>
    /// 飞船升级
    /// </summary>
    /// <returns></returns>
    public bool Upgrade()
    {
        int money = GetUpMoney();
        int dimond = GetUpDimond();
        // Checks gold, then diamonds, then the config level cap. The first failure shows its tip,
        // and resources are spent only when all checks pass.
        if (money <= PlayerManager.Instance.Gold)
        {
            if (dimond <= PlayerManager.Instance.Dimond)
            {
                if (level < this.FlyShipInfo.maxlv)
                {
                    PlayerManager.Instance.Gold -= money;
                    PlayerManager.Instance.Dimond -= dimond;
                    level++;
                    CommonTips_C.ShowUI("text_1272");
                    return true;
                }
                else
                {
                    CommonTips_C.ShowUI("text_1273");
                }
            }
            else
            {
                CommonTips_C.ShowUI("text_1101");
            }
        }
        else
        {
            CommonTips_C.ShowUI("text_1100");
        }
        return false;
    }

    public int GetAtk(bool getbase = false)
    {
        return GetAttr(0, getbase);
    }

    public int GetHp(bool getbase = false)
    {
        return GetAttr(1, getbase);
    }

    public int GetBaseAtk()
    {
        return UpgradeConfig.Instance.GetLevelValue(this.FlyShipInfo.atk, level);
    }

    public int GetBaseHp()
    {
        return UpgradeConfig.Instance.GetLevelValue(this.FlyShipInfo.hp, level);
    }

    /// <summary>
    /// 0 攻击 1 生命
    /// </summary>
    /// <param name="attr"></param>
    /// <param name="getbase"></param>
    /// <returns></returns>
    private int GetAttr(int attr, bool getbase = false)
    {
        int backvalue = 0;
        // A locked ship, or a caller asking for base values, gets only the level-scaled base stat.
        if (!unlock || getbase)
        {
            switch (attr)
            {
                case 0:
                    backvalue += GetBaseAtk();
                    break;
                case 1:
                    backvalue += GetBaseHp();
                    break;
            }
            return backvalue;
        }
        // For an unlocked ship, TermManager is refreshed for this id first so its current attack
        // or life reflects this ship. The float result is truncated to int.
        TermManager.Instance.UpdateTermsInfo(id);
        switch (attr)
        {
            case 0:
                backvalue += (int)TermManager.Instance.GetCurAttack();
                break;
            case 1:
                backvalue += (int)TermManager.Instance.GetCurLife();
                break;
        }
        return backvalue;
    }

    /// <summary>
    /// 获取升级需要金钱数
    /// </summary>
    /// <returns></returns>
    public int GetUpMoney()
    {
        // Priced at the current level, so each upgrade charges for the level being left.
        return UpgradeConfig.Instance.GetLevelValue(this.FlyShipInfo.gold, level);
    }

    /// <summary>
    /// 获取升级需要钻石数
    /// </summary>
    /// <returns></returns>
    public int GetUpDimond()
    {
        return UpgradeConfig.Instance.GetLevelValue(this.FlyShipInfo.dimond, level);
    }
}
