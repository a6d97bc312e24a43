/*
 * Holds one owned piece of equipment by UID, config id, level and quality, and derives from them
 * upgrade costs, level caps, refunds, quality display bands and attack and health bonuses. Static
 * stats come from EquipConfig on every access through equipInfo. Gold, diamonds, scrolls and other
 * owned equipment live in PlayerManager, so the upgrade methods read and write that shared player
 * state directly. Term bonuses depend on which terms quality has unlocked and on the current
 * ship's base stats, which ties this type to FlyShipData.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装备数据结构
/// </summary>

public class EquipData
{
    /// <summary>
    /// Identifies this instance among the player's equipment. Ship slots, PlayerManager lookups and
    /// merge checks compare by it rather than by config id.
    /// </summary>
    public string UID;
    private int equipid;          //装备id
    private int level;            // 装备等级
    private int quality;          // 装备品质

    public int EquipID { get { return equipid; } }
    /// <summary>
    /// Looked up from EquipConfig on each read, so members that use equipInfo or Part several times
    /// repeat the lookup.
    /// </summary>
    public EquipInfo equipInfo { get { return EquipConfig.Instance.GetInfo(equipid); } }
    public int Level { get { return level; } }
    public EquipPart Part { get { return equipInfo.part; } }
    /// <summary>
    /// Creates newly obtained equipment with a fresh UID from PlayerManager, level 1 and the given
    /// quality (default 1).
    /// </summary>
    public EquipData(int equipid, int ql = 1)
    {
        this.equipid = equipid;
        UID = PlayerManager.Instance.GetID();
        level = 1;
        quality = ql;
    }

    public int Quality { get { return quality; } }

    /// <summary>
    /// Restores equipment with a known UID, level and quality, without requesting a new UID.
    /// </summary>
    public EquipData(string uid, int equipid, int level, int quality)
    {
        this.equipid = equipid;
        this.UID = uid;
        this.level = level;
        this.quality = quality;
    }

    /// <summary>
    /// 装备升级
    /// </summary>
    /// <returns></returns>
    public bool Upgrade()
    {
        // Costs are priced at the current level. After level++ the next call prices the following
        // level.
        int money = GetUpMoney();
        int dimond = GetUpDimond();
        int scrollnum = GetUpScroll();
        int ownedScrollnum = PlayerManager.Instance.GetEquipUpItemNum(Part);

        // Checks run in order: currency, then scrolls, then level cap. The first failure shows its
        // tip and nothing is spent.
        if (money <= PlayerManager.Instance.Gold && dimond <= PlayerManager.Instance.Dimond)
        {
            if (scrollnum <= ownedScrollnum)
            {
                if (level < GetMaxLevel())
                {
                    // The three deductions happen only after every check has passed, so a failed
                    // upgrade leaves player resources untouched.
                    PlayerManager.Instance.Gold -= money;
                    PlayerManager.Instance.Dimond -= dimond;
                    PlayerManager.Instance.ChangeItemNum(PlayerManager.Instance.GetScrollIdByPart(Part), -scrollnum);
                    level++;
                    return true;
                }
                else
                {
                    CommonTips_C.ShowUI("text_1273");
                }
            }
            else
            {
                CommonTips_C.ShowUI("text_1252");
            }
        }
        else
        {
            CommonTips_C.ShowUI("text_1100");
        }
        return false;
    }


    /// <summary>
    /// 装备降级
    /// </summary>
    /// <returns></returns>
    public bool DownGrade()
    {
        // Resets the level only. No currency or scrolls are returned here; GetUpGradeMaterial
        // computes what the spent upgrades cost.
        level = 1;
        return true;
    }

    /// <summary>
    /// 获取装备升级的回退物品
    /// </summary>
    /// <returns>物品数组</returns>
    public List<AwardItem> GetUpGradeMaterial()
    {
        // Rebuilds the total paid to raise the item from level 1. Each upgrade at level i charged
        // GetLevelValue(base, i), so the sum runs over i = 1..level-1. At level 3 it adds the
        // values for levels 1 and 2. At level 1 each total is 0, but the entry is still added.
        List<AwardItem> arrList = new List<AwardItem>();
        int money = equipInfo.gold;
        // A zero base cost means this item never charges that resource, so no entry is produced
        // for it.
        if (money != 0)
        {
            int summoney = 0;
            for (int i = 1; i < level; i++)
            {
                summoney += UpgradeConfig.Instance.GetLevelValue(money, i);
            }
            AwardItem item = new AwardItem();
            // The gold total goes under item id 1005 and the diamond total below under 1004. Every
            // entry uses quality 3 and type 1.
            item.itemId = 1005;
            item.itemNum = summoney;
            item.itemQuility = 3;
            item.type = 1;
            arrList.Add(item);
        }
        int dimond = equipInfo.dimond;
        if (dimond != 0)
        {
            int sumdimond = 0;
            for (int i = 1; i < level; i++)
            {
                sumdimond += UpgradeConfig.Instance.GetLevelValue(dimond, i);
            }
            AwardItem item = new AwardItem();
            item.itemId = 1004;
            item.itemNum = sumdimond;
            item.itemQuility = 3;
            item.type = 1;
            arrList.Add(item);
        }
        int scrollnum = equipInfo.scroll;
        if (scrollnum != 0)
        {
            int sumscrollnum = 0;
            for (int i = 1; i < level; i++)
            {
                sumscrollnum += UpgradeConfig.Instance.GetLevelValue(scrollnum, i);
            }
            AwardItem item = new AwardItem();
            // Scrolls are per part, so the refunded item id comes from this equipment's part.
            item.itemId = PlayerManager.Instance.GetScrollIdByPart(Part);
            item.itemNum = sumscrollnum;
            item.itemQuility = 3;
            item.type = 1;
            arrList.Add(item);
        }
        return arrList;
    }

    /// <summary>
    /// 是否可以升级
    /// </summary>
    /// <returns></returns>
    public bool IsCanUpLevel()
    {
        // Checks gold, scrolls and the level cap for the current level.
        int money = GetUpMoney();
        int scrollnum = GetUpScroll();
        int ownedScrollnum = PlayerManager.Instance.GetEquipUpItemNum(Part);

        if (money <= PlayerManager.Instance.Gold && scrollnum <= ownedScrollnum && level < GetMaxLevel())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 一键升级
    /// </summary>
    /// <returns></returns>
    public int OneKeyUpgrade()
    {
        // Returns 1 at max level, 2 when the current level's gold or scrolls are short, and 0
        // after the loop otherwise.
        int upMoney = GetUpMoney();
        int upScroll = GetUpScroll();
        int ownedScrollnum = PlayerManager.Instance.GetEquipUpItemNum(Part);

        if (level >= GetMaxLevel())
            return 1;
        if (upMoney > PlayerManager.Instance.Gold || upScroll > ownedScrollnum)
            return 2;
        // The loop index, not level, sets each step's price. Each affordable step spends and
        // raises level by one; an unaffordable step is passed over without ending the loop.
        for (int i = level; i < GetMaxLevel(); i++)
        {
            int money = UpgradeConfig.Instance.GetLevelValue(equipInfo.gold, i);
            int scrollnum = UpgradeConfig.Instance.GetLevelValue(equipInfo.scroll, i);
            int dimond = UpgradeConfig.Instance.GetLevelValue(equipInfo.dimond, i);
            // Re-read on each step because the previous step's ChangeItemNum lowered the scroll
            // count.
            ownedScrollnum = PlayerManager.Instance.GetEquipUpItemNum(Part);
            if (money <= PlayerManager.Instance.Gold && dimond <= PlayerManager.Instance.Dimond && scrollnum <= ownedScrollnum)
            {
                PlayerManager.Instance.Gold -= money;
                PlayerManager.Instance.Dimond -= dimond;
                PlayerManager.Instance.ChangeItemNum(PlayerManager.Instance.GetScrollIdByPart(Part), -scrollnum);
                level++;
            }
        }
        return 0;
    }

    /// <summary>
    /// Emits one resource-use report for each kind of resource with a positive spend.
    /// </summary>
    private void DoReport(int spendmoney, int spenddimod, int scrollnum)
    {
        if (spendmoney > 0)
            DoReport("coin", "coin_equip");
        if (spenddimod > 0)
            DoReport("dia", "dia_equip");
        if (scrollnum > 0)
            DoReport("volume", "volume_equip");
    }

    /// <summary>
    /// 获取装备底框颜色
    /// </summary>
    /// <returns></returns>
    public int GetColorIndex()
    {
        // Maps quality to a frame colour band. Qualities 1, 2 and 3 map to themselves, 4–6 to 4,
        // 7–10 to 5 and 11–15 to 6. Any other value, including 0 and above 15, falls back to 1.
        int index = 1;
        if (quality == 1)
        {
            index = 1;
        }
        else if (quality == 2)
        {
            index = 2;
        }
        else if (quality == 3)
        {
            index = 3;
        }
        else if (quality >= 4 && quality <= 6)
        {
            index = 4;
        }
        else if (quality >= 7 && quality <= 10)
        {
            index = 5;
        }
        else if (quality >= 11 && quality <= 15)
        {
            index = 6;
        }
        return index;
    }


    /// <summary>
    /// Sends a "res" event carrying the resource type and its use through the SDK manager.
    /// </summary>
    private void DoReport(string type, string use)
    {
        XGame.KVItems eventProperties = new XGame.KVItems();
        eventProperties.Add("res_type", type);
        eventProperties.Add("res_use", use);
        SDKManager.Instance.ReportMultipleEvent("res", eventProperties);
    }

    public int GetAtk(int selectQuality = 0)
    {

        // A selectQuality of 0 means this item's own quality is used; any other value prices the
        // stats at that quality.
        int curQuality = selectQuality == 0 ? quality : selectQuality;

        // Result is the level-scaled base attack, plus term bonuses computed from the current
        // ship's base attack when ship data exists, plus a flat 10 per quality point when the item
        // has any attack. For example, quality 4 adds 40.
        int baseData = UpgradeConfig.Instance.GetLevelValue(equipInfo.atk, level);
        FlyShipData flyShipData = PlayerManager.Instance.GetFlyShipData(PlayerManager.Instance.ShipID);
        if (flyShipData != null)
        {
            baseData += GetTermEquipAttr(2, flyShipData.GetBaseAtk());
        }
        if (equipInfo.atk != 0)
        {
            baseData += 10 * curQuality;
        }
        return baseData;
    }

    public int GetHp(int selectQuality = 0)
    {
        int curQuality = selectQuality == 0 ? quality : selectQuality;

        // Same shape as GetAtk for health, with 100 per quality point, so quality 4 adds 400.
        int baseData = UpgradeConfig.Instance.GetLevelValue(equipInfo.hp, level);
        FlyShipData flyShipData = PlayerManager.Instance.GetFlyShipData(PlayerManager.Instance.ShipID);
        if (flyShipData != null)
        {
            baseData += GetTermEquipAttr(1, flyShipData.GetBaseHp());
        }
        if (equipInfo.hp != 0)
        {
            baseData += 100 * curQuality;
        }
        return baseData;
    }



    //配置品质
    public EquipQuality GetQualityColor()
    {
        // Uses the same quality bands as GetColorIndex. Values outside 1–15 return None.
        EquipQuality qc = EquipQuality.None;
        switch (quality)
        {
            case 1:
                qc = EquipQuality.White;
                break;
            case 2:
                qc = EquipQuality.Green;
                break;
            case 3:
                qc = EquipQuality.Blue;
                break;
            case 4:
            case 5:
            case 6:
                qc = EquipQuality.Purple;
                break;
            case 7:
            case 8:
            case 9:
            case 10:
                qc = EquipQuality.Orange;
                break;
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
                qc = EquipQuality.Red;
                break;
        }
        return qc;
    }

    public string GetQualityAdd()
    {
        // Shows the step within a quality band. The first quality of each band (1, 2, 3, 4, 7, 11)
        // and values outside 1–15 give an empty string. For example, 9 is two steps past 7 and
        // gives an orange "+2".
        string qqc = "";
        switch (quality)
        {
            case 5:
                qqc = "<color=#9932CD>+1</color>";
                break;
            case 6:
                qqc = "<color=#9932CD>+2</color>";
                break;
            case 8:
                qqc = "<color=#FF7F00>+1</color>";
                break;
            case 9:
                qqc = "<color=#FF7F00>+2</color>";
                break;
            case 10:
                qqc = "<color=#FF7F00>+3</color>";
                break;
            case 12:
                qqc = "<color=#FF0000>+1</color>";
                break;
            case 13:
                qqc = "<color=#FF0000>+2</color>";
                break;
            case 14:
                qqc = "<color=#FF0000>+3</color>";
                break;
            case 15:
                qqc = "<color=#FF0000>+4</color>";
                break;
        }
        return qqc;
    }

    public string GetQualityText()
    {
        // Text ids are offset by quality, so quality 3 reads "text_1255".
        return TextConfig.Instance.GetText("text_" + (1252 + quality).ToString());
    }

    public string GetQualityTipText()
    {
        // Uses the same bands as GetColorIndex, returned as a tip sprite name. Quality above 15
        // falls back to the first band.
        if (quality <= 1)
        {
            return "pinzitop1";
        }
        if (quality <= 2)
        {
            return "pinzitop2";
        }
        if (quality <= 3)
        {
            return "pinzitop3";
        }
        if (quality <= 6)
        {
            return "pinzitop4";
        }
        if (quality <= 10)
        {
            return "pinzitop5";
        }
        if (quality <= 15)
        {
            return "pinzitop6";
        }
        return "pinzitop1";
    }

    /// <summary>
    /// 获取最大等级
    /// </summary>
    /// <returns></returns>
    public int GetMaxLevel()
    {
        // The level cap depends on quality: the config's maxlv base is scaled with quality passed
        // as the level argument.
        return UpgradeConfig.Instance.GetLevelValue(equipInfo.maxlv, quality);
    }

    /// <summary>
    /// 根据品质获取最大等级
    /// </summary>
    /// <returns></returns>
    public int GetMaxLevelByQuility(int tempQuality)
    {
        return UpgradeConfig.Instance.GetLevelValue(equipInfo.maxlv, tempQuality);
    }

    /// <summary>
    /// 获取升级需要金钱数
    /// </summary>
    /// <returns></returns>
    public int GetUpMoney()
    {
        return UpgradeConfig.Instance.GetLevelValue(equipInfo.gold, level);
    }

    /// <summary>
    /// 获取升级需要钻石数
    /// </summary>
    /// <returns></returns>
    public int GetUpDimond()
    {
        return UpgradeConfig.Instance.GetLevelValue(equipInfo.dimond, level);
    }

    /// <summary>
    /// 获取升级所需卷轴数
    /// </summary>
    /// <returns></returns>
    public int GetUpScroll()
    {
        return UpgradeConfig.Instance.GetLevelValue(equipInfo.scroll, level);
    }

    /// <summary>
    /// 获取合成类型
    /// </summary>
    /// <returns></returns>
    public int GetSynthType()
    {
        // Per-quality lists are indexed from quality 1, so quality 2 reads element 1. A quality
        // beyond the list length returns 0.
        if (quality <= equipInfo.synthtype.Count)
        {
            return equipInfo.synthtype[quality - 1];
        }
        return 0;
    }

    /// <summary>
    /// 合成需要数量
    /// </summary>
    /// <returns></returns>
    public int GetSynthNum()
    {
        if (quality <= equipInfo.synthnum.Count)
        {
            return equipInfo.synthnum[quality - 1];
        }
        return 0;
    }

    public bool isSynth()
    {
        int synthType = GetSynthType();
        int num = GetSynthNum();
        bool is_synth = false;
        // Merging is possible only for synth types 1–4. PlayerManager must also find at least num
        // items matching this UID's part and colour band.
        if (synthType >= 1 && synthType <= 4)
        {
            if (PlayerManager.Instance.GetEquipNum(UID, Part, GetQualityColor(), num).Count >= num)
            {
                is_synth = true;
            }
        }
        return is_synth;
    }
    /// <summary>
    /// 提升品质
    /// </summary>
    /// <returns></returns>
    public bool UpgradeQuality()
    {
        // Quality can rise only while it is below the synthnum list length, so that length is the
        // highest reachable quality.
        if (quality < equipInfo.synthnum.Count)
        {
            quality++;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 判断该装备是否合成拥有的装备
    /// </summary>
    /// <param name="equipid"></param>
    /// <returns></returns>
    public bool isSynthEquip(string equipid)
    {
        bool is_synth = false;
        EquipData temp = PlayerManager.Instance.GetEquipData(equipid);
        if (temp != null)
        {
            int synthType = GetSynthType();
            // Two items merge-match when they share the same part and the same colour band.
            if (Part == temp.Part && temp.GetQualityColor() == GetQualityColor())
            {
                is_synth = true;
            }
        }
        return is_synth;
    }
    /// <summary>
    /// 获取描述
    /// </summary>
    /// <returns></returns>
    public List<BoolAndString> GetDes()
    {
        string strdes;
        List<BoolAndString> strList = new List<BoolAndString>();
        // Builds one description entry per unlock threshold. Entries 1–5 take value1..value5; any
        // further threshold gets empty text.
        List<int> qualityArr = equipInfo.unlockquality;
        for (int i = 0; i < qualityArr.Count; i++)
        {
            strdes = "";
            int quality_i = qualityArr[i];
            // Still-locked entries use a blue tint and unlocked ones white. isArrive holds the
            // same comparison, and index is 1-based.
            string formatstr = quality < quality_i ? "<color=#5F84EA>{0}</color>" : "<color=#FFFFFF>{0}</color>";

            switch (i)
            {
                case 0:
                    strdes = string.Format(formatstr, equipInfo.value1);
                    break;
                case 1:
                    strdes = string.Format(formatstr, equipInfo.value2);
                    break;
                case 2:
                    strdes = string.Format(formatstr, equipInfo.value3);
                    break;
                case 3:
                    strdes = string.Format(formatstr, equipInfo.value4);
                    break;
                case 4:
                    strdes = string.Format(formatstr, equipInfo.value5);
                    break;
            }
            BoolAndString item = new BoolAndString();
            item.isArrive = quality >= quality_i;
            item.content = strdes;
            item.index = (i + 1);
            strList.Add(item);
        }
        return strList;
    }
    /// <summary>
    /// 获取装备额外属性
    /// </summary>
    /// <returns></returns>
    public List<TermInfo> GetTermInfos()
    {
        List<TermInfo> infoList = new List<TermInfo>();
        // In GM mode every configured term is returned regardless of quality. Otherwise term i is
        // included only once quality reaches unlockquality[i], and thresholds with no matching
        // term are skipped.
        if (Init.Instance.isGM)
        {
            for (int i = 0; i < equipInfo.termlist.Count; i++)
            {
                TermInfo info = TermConfig.Instance.GetItem(equipInfo.termlist[i]);
                if (info != null)
                {
                    infoList.Add(info);
                }
            }
        }
        else
        {
            List<int> qualityArr = equipInfo.unlockquality;
            for (int i = 0; i < qualityArr.Count; i++)
            {
                if (quality >= qualityArr[i] && i < equipInfo.termlist.Count)
                {
                    TermInfo info = TermConfig.Instance.GetItem(equipInfo.termlist[i]);
                    if (info != null)
                    {
                        infoList.Add(info);
                    }
                }
            }
        }
        return infoList;
    }

    /// <summary>
    /// 获取装备额外属性加成
    /// </summary>
    /// <param name="attrtype">1生命 2攻击</param>
    /// <param name="baseattr">飞船基础属性</param>
    /// <returns></returns>
    private int GetTermEquipAttr(int attrtype, int baseattr)
    {
        // Sums bonuses from unlocked terms of the requested attribute type. Child type 1 is a
        // percentage of the ship base value, truncated per term; for example, base 500 with
        // extraData[0] = 20 adds 100. Child type 2 is a flat amount, and other child types add
        // nothing.
        int backvalue = 0;
        List<TermInfo> terms = GetTermInfos();
        for (int i = 0; i < terms.Count; i++)
        {
            var term = terms[i];
            if (term.type == attrtype)
            {
                switch (term.child_type)
                {
                    case 1:
                        backvalue += (int)((float)baseattr * ((float)term.extraData[0] / 100));
                        break;
                    case 2:
                        backvalue += term.extraData[0];
                        break;
                }
            }
        }
        return backvalue;
    }


    public bool IsCommend()
    {
        // Only unequipped items can be recommended. An item wins over the one currently in its
        // part when that slot is empty, when its quality is higher, or when quality is equal and
        // its level is higher.
        EquipData oldEquipData = PlayerManager.Instance.GetNowShipAtkAndHp(Part);
        if (PlayerManager.Instance.isEquip(UID) == -1)
        {
            if (oldEquipData == null)
                return true;
            if (quality > oldEquipData.Quality)
                return true;
            if (quality == oldEquipData.Quality && Level > oldEquipData.Level)
                return true;
        }
        return false;
    }
}
