/*
 * Runs the roguelike skill draft for a battle as a lazily built singleton. initData copies the
 * enabled RogueSkillConfig entries into a master pool, renumbering soldier-specific skills by the
 * soldier's position in SoldierMaker.usedType, and fills the offer pool and the list of offerable
 * types. canRandomRogueSkill decides whether a round gets a draft, getRandomGogueSkill draws up to
 * three lowest-level candidates from distinct types, and onChooseGogueSkill applies the pick by
 * pruning the pool and recording in-use and obtained skills, ids and rounds. ParseGameData replays
 * saved picks through the same method once initData has filled the pool, and GetTagIndex chooses
 * which offered skill to highlight.
 */
using UnityEngine;
using System.Collections.Generic;

public class RogueMaker
{
    /// <summary>
    /// Assigned only by the Instance getter, on first access.
    /// </summary>
    private static RogueMaker _instance;

    protected List<RogueSkillDataStruct> skillArr;//所有可用的技能
    protected List<RogueSkillDataStruct> inUseSkillArr;//用户已获得的技能
    /// <summary>
    /// Kept in step with inUseSkillArr by onChooseGogueSkill and removeUseSkill, and restored by
    /// ParseGameData.
    /// </summary>
    public List<int> InUseSkillIdArr;//用户已使用的技能List
    /// <summary>
    /// Shrinks as picks raise a type's minimum level or use up a skill's max_learn_count.
    /// </summary>
    protected List<RogueSkillDataStruct> tempChooseSkillArr;//可供选择的技能
    /// <summary>
    /// getRandomGogueSkill draws types only from this list; onChooseGogueSkill drops a type once
    /// its last candidate is taken.
    /// </summary>
    protected List<int> inUseType;//已获得的技能类型，当类型相同，把級別高的技能加到tempChooseSkillArr中
    protected List<RogueSkillDataStruct> obtainedSkill;//用户已经学习到的技能
    public List<int> ObtainedSkillIdArr;// 已经学习到的技能
    /// <summary>
    /// canRandomRogueSkill refuses any round listed here, so a round that already produced a pick
    /// is not drafted again.
    /// </summary>
    public List<int> ObtainedRound;//用户已经学习到的回合

    /// <summary>
    /// Indexed by card color in changeExtraAttackData: entry k is the skill type bound to color k.
    /// </summary>
    protected List<int> extraAttackTypeList;//调整额外伤害技能的，先全部加载Skill中，通过类型来区分是额外攻击技能，然后把选择的技能，找到对应颜色兵种，替换表述，实现不同兵种的额外攻击技能
    /// <summary>
    /// One record per card color bound in changeExtraAttackData, read back by
    /// getInBattleSoldierType.
    /// </summary>
    protected List<RogueInBattle> rogueInBattles;
    /// <summary>
    /// Maps skill id to the number of live picks; the first pick stores 1.
    /// </summary>
    protected Dictionary<int, int> LearnDic;
    /// <summary>
    /// Maps a power-up skill's soldier type (extraData[0]) to a pick count that starts at 0, so it
    /// counts repeat picks; GetTagIndex scores with it.
    /// </summary>
    protected Dictionary<int, int> SoldierPowerUpDic;

    /// <summary>
    /// Hints left for chapter 2; initData sets it to 3 and each chapter 2 call to GetTagIndex
    /// spends one.
    /// </summary>
    private int CanGetTagNum;

    /// <summary>
    /// First access allocates the collections through InitMaker, but the pools stay empty until
    /// initData runs.
    /// </summary>
    public static RogueMaker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new RogueMaker();
                _instance.InitMaker();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Hands out the live list, so changes made by callers change the maker's state.
    /// </summary>
    public List<RogueSkillDataStruct> InUseSkillArr
    {
        get { return inUseSkillArr; }
    }

    public List<RogueSkillDataStruct> ObtainedSkill
    {
        get { return obtainedSkill; }
    }

    /// <summary>
    /// Only allocates; the id lists are created by initWarTempData through clearData, and
    /// onChooseGogueSkill and getMinLevelData need them, so initData or ParseGameData must come
    /// first.
    /// </summary>
    protected void InitMaker()
    {
        skillArr = new List<RogueSkillDataStruct>();
        inUseSkillArr = new List<RogueSkillDataStruct>();
        tempChooseSkillArr = new List<RogueSkillDataStruct>();
        obtainedSkill = new List<RogueSkillDataStruct>();
        inUseType = new List<int>();
        extraAttackTypeList = new List<int>();
        rogueInBattles = new List<RogueInBattle>();
        LearnDic = new Dictionary<int, int>();
        SoldierPowerUpDic = new Dictionary<int, int>();
    }

    /// <summary>
    /// Lists that exist are cleared in place rather than replaced, so lists adopted from a
    /// WarGameData by ParseGameData are emptied too.
    /// </summary>
    public void initWarTempData()
    {
        if (InUseSkillIdArr == null)
        {
            InUseSkillIdArr = new List<int>();
        }
        else
        {
            InUseSkillIdArr.Clear();
        }
        if (ObtainedRound == null)
        {
            ObtainedRound = new List<int>();
        }
        else
        {
            ObtainedRound.Clear();
        }
        if (ObtainedSkillIdArr == null)
        {
            ObtainedSkillIdArr = new List<int>();
        }
        else
        {
            ObtainedSkillIdArr.Clear();
        }
    }

    //from other data maker
    public void ParseGameData(WarGameData nowData)
    {
        // The save's lists are adopted by reference, so later picks write straight into nowData's
        // lists.
        ObtainedRound = nowData.GetedRogueSkillRoundList;
        InUseSkillIdArr = nowData.InUsedRogueSkillIdList;
        ObtainedSkillIdArr = nowData.GetedRogueSkillIdList;

        // Each saved pick is replayed with round -1, which rebuilds the pools and the in-use and
        // obtained lists without appending to the id lists, rounds or counters again. An id
        // missing from skillArr yields null and is skipped, so initData must have filled the pool.
        foreach (int id in ObtainedSkillIdArr)
        {
            RogueSkillDataStruct skillData = getRogueSkillDataById(id);
            onChooseGogueSkill(skillData, -1);
        }
    }

    public void initData()
    {
        clearData();
        // Allows three highlight hints in chapter 2 (see GetTagIndex).
        CanGetTagNum = 3;

        foreach (var item in RogueSkillConfig.Instance.configDic)
        {
            if (item.Value.enable)
            {
                // Types 21, 26, 31 and 11 are bases for soldier-specific skills. Such a skill is
                // kept only if its soldier, read from extraData[1] (extraData[0] for type 11), is
                // in SoldierMaker.usedType, and its type becomes the base plus that soldier's
                // index. Example: a type 26 skill whose soldier is at index 2 becomes type 28.
                // Skills whose soldier is absent are dropped.
                switch (item.Value.type)
                {
                    case 21:
                        int soldierId = (int)item.Value.extraData[1];
                        if (SoldierMaker.Instance.usedType.Contains(soldierId))
                        {
                            var skillData = MYFunc.Instance.DeepClone<RogueSkillDataStruct>(item.Value);
                            skillData.type = SoldierMaker.Instance.usedType.IndexOf(soldierId) + 21;
                            skillArr.Add(skillData);
                        }
                        break;
                    case 26:
                        int soldierId2 = (int)item.Value.extraData[1];
                        if (SoldierMaker.Instance.usedType.Contains(soldierId2))
                        {
                            var skillData = MYFunc.Instance.DeepClone<RogueSkillDataStruct>(item.Value);
                            skillData.type = SoldierMaker.Instance.usedType.IndexOf(soldierId2) + 26;
                            skillArr.Add(skillData);
                        }
                        break;
                    case 31:
                        int soldierId3 = (int)item.Value.extraData[1];
                        if (SoldierMaker.Instance.usedType.Contains(soldierId3))
                        {
                            var skillData = MYFunc.Instance.DeepClone<RogueSkillDataStruct>(item.Value);
                            skillData.type = SoldierMaker.Instance.usedType.IndexOf(soldierId3) + 31;
                            skillArr.Add(skillData);
                        }
                        break;
                    case 11:
                        int soldierId4 = (int)item.Value.extraData[0];
                        if (SoldierMaker.Instance.usedType.Contains(soldierId4))
                        {
                            var skillData = MYFunc.Instance.DeepClone<RogueSkillDataStruct>(item.Value);
                            skillData.type = SoldierMaker.Instance.usedType.IndexOf(soldierId4) + 11;
                            skillArr.Add(skillData);
                        }
                        break;
                    default:
                        skillArr.Add(MYFunc.Instance.DeepClone<RogueSkillDataStruct>(item.Value));
                        break;
                }
            }
        }

        // Types in extraAttackTypeList are held back here; changeExtraAttackData adds them to the
        // offer pool after binding them to a card color.
        foreach (RogueSkillDataStruct skill in skillArr)
        {
            if (!extraAttackTypeList.Contains(skill.type))
            {
                if (!inUseType.Contains(skill.type))
                {
                    inUseType.Add(skill.type);
                }
                tempChooseSkillArr.Add(skill);
            }
        }

        changeExtraAttackData();
    }

    /// <summary>
    /// For each card color k from PlayerManager's card list, binds extraAttackTypeList[k] to that
    /// card's soldier. Every skill of that type in the master pool gets tempName and tempDesc
    /// formatted with the soldier's name, carries the soldier id in extraData[1], and joins the
    /// offer pool. Colors outside the list and unknown soldier ids are logged and skipped.
    /// </summary>
    private void changeExtraAttackData()
    {
        // With no extra-attack types nothing is bound and rogueInBattles stays empty.
        if (extraAttackTypeList.Count == 0)
        {
            return;
        }
        var colorSoldierDic = PlayerManager.Instance.GetCardList();
        foreach (var item in colorSoldierDic)
        {
            if (item.Key < 0 || item.Key >= extraAttackTypeList.Count)
            {
                Debug.Log(string.Format("错误的颜色值：{0}", item.Key));
                continue;
            }
            SoldierDataStruct soldierData = SoldierConfig.Instance.GetItem(item.Value);
            if (soldierData == null)
            {
                Debug.Log(string.Format("错误的士兵ID：{0}", item.Value));
                continue;
            }
            int type = extraAttackTypeList[item.Key];
            // Searches skillArr rather than the offer pool, because initData kept these skills out
            // of the pool.
            var components = getSameTypeRogueSkillInAll(type);
            foreach (var component in components)
            {
                component.tempName = string.Format(component.name, soldierData.name ?? "");
                component.tempDesc = string.Format(component.desc, soldierData.name ?? "");
                // A one-item extraData grows to hold the soldier id at index 1; a longer list has
                // index 1 overwritten.
                if (component.extraData.Count == 1)
                {
                    component.extraData.Add(item.Value);
                }
                else
                {
                    component.extraData[1] = item.Value;
                }

                if (!inUseType.Contains(component.type))
                {
                    inUseType.Add(component.type);
                }
                tempChooseSkillArr.Add(component);
            }

            rogueInBattles.Add(new RogueInBattle() { skillType = type, soldierColor = item.Key, soldierType = item.Value });
        }
    }

    /// <summary>
    /// extraAttackTypeList and CanGetTagNum are left as they are; initData resets CanGetTagNum.
    /// </summary>
    public void clearData()
    {
        inUseSkillArr.Clear();
        inUseType.Clear();
        tempChooseSkillArr.Clear();
        obtainedSkill.Clear();
        rogueInBattles.Clear();

        initWarTempData();
        skillArr.Clear();
        LearnDic.Clear();
        SoldierPowerUpDic.Clear();

    }
    // 是否可以生成肉鸽碉堡
    public bool canRandomRogueSkill(int chapterindex, int round)
    {
        // Round 5 qualifies without the remote check if not yet obtained, while round 6, a
        // multiple of 3, also needs RemoteManager.CanShowChoose to return true.
        return round > 0  && !ObtainedRound.Contains(round) && inUseType.Count > 0
        && (RemoteManager.Instance.CanShowChoose(chapterindex,round) || round % 3 != 0);
    }

    public List<RogueSkillDataStruct> getRandomGogueSkill()
    {
        // Returns null, not an empty list, when no type is offerable.
        if (inUseType.Count == 0)
        {
            return null;
        }

        // With three or fewer types, each type is offered once in inUseType order; a type whose
        // candidates are all locked by prefix_skill is left out, so fewer than three may come
        // back.
        if (inUseType.Count <= 3)
        {
            List<RogueSkillDataStruct> skillArr = new List<RogueSkillDataStruct>();
            foreach (int type in inUseType)
            {
                RogueSkillDataStruct skillData = getMinLevelData(type);
                if (skillData != null)
                {
                    skillArr.Add(skillData);
                }
            }
            return skillArr;
        }
        List<RogueSkillDataStruct> skillArr1 = new List<RogueSkillDataStruct>();
        List<int> SoldierPowerUps = GetSoliderPowerUpCount();
        List<int> randomArray = new List<int>();
        // With two or more power-up types, two distinct ones are drawn first. Each listed type has
        // an unlocked candidate, so every draw succeeds, and removing it from SoldierPowerUps
        // makes the next draw hit a new type.
        if (SoldierPowerUps.Count >= 2)
        {
            while (skillArr1.Count < 2)
            {
                int type = SoldierPowerUps[UnityEngine.Random.Range(0, SoldierPowerUps.Count)];
                if (!randomArray.Contains(type))
                {
                    randomArray.Add(type);
                    RogueSkillDataStruct skillData = getMinLevelData(type);
                    if (skillData != null)
                    {
                        SoldierPowerUps.Remove(type);
                        skillArr1.Add(skillData);
                    }
                }

            }
            // The third slot comes from the general types if there are any, otherwise from the
            // leftover power-up types, but only when more than one remains; otherwise the two
            // picks are returned unshuffled.
            List<int> NormalTypes = GetNormalType();
            List<int> tempList = null;
            if (NormalTypes.Count > 0)
            {
                tempList = NormalTypes;
            }
            else
            {
                if (SoldierPowerUps.Count > 1)
                {
                    tempList = SoldierPowerUps;
                }
                else
                {
                    return skillArr1;
                }
            }

            // Stops at three skills or once every type in tempList has been tried, so types that
            // yield null don't keep the loop running.
            while (skillArr1.Count < 3 && tempList.Exists(t => !randomArray.Contains(t)))
            {
                int type = tempList[UnityEngine.Random.Range(0, tempList.Count)];
                if (!randomArray.Contains(type))
                {
                    randomArray.Add(type);
                    RogueSkillDataStruct skillData = getMinLevelData(type);
                    if (skillData != null)
                    {
                        skillArr1.Add(skillData);
                    }
                }
            }
            // Shuffled so the two power-up picks don't always fill the first two slots.
            Outoforder(skillArr1);
            return skillArr1;
        }
        // With fewer than two power-up types, distinct random types from all of inUseType are
        // tried until three skills are held or every type has been tried.
        while (skillArr1.Count < 3 && randomArray.Count < inUseType.Count)
        {
            int type = inUseType[UnityEngine.Random.Range(0, inUseType.Count)];
            if (!randomArray.Contains(type))
            {
                randomArray.Add(type);
                RogueSkillDataStruct skillData = getMinLevelData(type);
                if (skillData != null)
                {
                    skillArr1.Add(skillData);
                }
            }
        }

        return skillArr1;
    }
    // 随机
    public List<T> Outoforder<T>(List<T> bag)
    {
        // Shuffles in place and returns the same list. Next excludes its upper bound, so index
        // runs from 0 to Count-2; with three items, each position swaps with index 0 or 1.
        var rand = new System.Random();
        int index = 0;
        T temp;
        for (int i = 0; i < bag.Count; i++)
        {
            index = rand.Next(0, bag.Count - 1);
            if (index != i)
            {
                temp = bag[i];
                bag[i] = bag[index];
                bag[index] = temp;
            }
        }
        return bag;
    }
    //是否是士兵兵种增益
    private bool IsSoliderPowerUpType(int type)
    {
        // The ranges match the renumbering in initData: a base of 21, 26, 31 or 11 plus a usedType
        // index of 0 to 4 falls inside them, for example 31 + 4 = 35.
        return (21 <= type && type <= 35) ||
        (11 <= type && type <= 15);
    }
    // 获取士兵增益类型
    protected List<int> GetSoliderPowerUpCount()
    {
        // Collects the distinct power-up types in inUseType, scanning from the end, that still
        // have an unlocked candidate.
        List<int> skillArr = new List<int>();
        for (int i = inUseType.Count - 1; i >= 0; i--)
        {
            int type = inUseType[i];
            if (IsSoliderPowerUpType(type))
            {
                if (!skillArr.Contains(type))
                {
                    if (getMinLevelData(type) != null)
                    {
                        skillArr.Add(type);
                    }

                }
            }
        }
        return skillArr;
    }
    //  //获取通用型加成
    protected List<int> GetNormalType()
    {
        // Unlike the power-up list, these types are not checked for an unlocked candidate, so
        // getRandomGogueSkill may try one and get null.
        List<int> skillArr = new List<int>();
        for (int i = inUseType.Count - 1; i >= 0; i--)
        {
            int type = inUseType[i];
            if (!IsSoliderPowerUpType(type))
            {
                if (!skillArr.Contains(type))
                {
                    skillArr.Add(type);
                }

            }
        }
        return skillArr;
    }

    private RogueSkillDataStruct getMinLevelData(int type)
    {
        // The first pass finds the lowest level among the unlocked candidates, those with no
        // prefix skill or whose prefix is already obtained. Example: unlocked candidates at levels
        // 1 and 2 give level 1. If none is unlocked, level stays 9999 and, unless a skill has that
        // level, null is returned.
        List<RogueSkillDataStruct> skillArr = getSameTypeRogueSkill(type);
        int level = 9999;
        List<RogueSkillDataStruct> skillArrOfType = new List<RogueSkillDataStruct>();
        foreach (RogueSkillDataStruct skill in skillArr)
        {
            if (skill.prefix_skill == 0 || ObtainedSkillIdArr.Contains(skill.prefix_skill))
            {
                if (skill.level < level)
                {
                    level = skill.level;
                }
            }
        }

        // This pass collects every candidate at the level found above.
        foreach (RogueSkillDataStruct skill in skillArr)
        {
            if (skill.level == level)
            {
                skillArrOfType.Add(skill);
            }
        }

        if (skillArrOfType.Count <= 0)
        {
            return null;
        }
        // Ties at the lowest level are broken at random.
        return skillArrOfType[UnityEngine.Random.Range(0, skillArrOfType.Count)];
    }

    /// <summary>
    /// Searches the current offer pool only.
    /// </summary>
    private List<RogueSkillDataStruct> getSameTypeRogueSkill(int type)
    {
        List<RogueSkillDataStruct> skillArr = new List<RogueSkillDataStruct>();
        foreach (RogueSkillDataStruct skill in tempChooseSkillArr)
        {
            if (skill.type == type)
            {
                skillArr.Add(skill);
            }
        }
        return skillArr;
    }

    /// <summary>
    /// Searches the whole master pool, including skills not in the offer pool.
    /// </summary>
    private List<RogueSkillDataStruct> getSameTypeRogueSkillInAll(int type)
    {
        List<RogueSkillDataStruct> skillArr = new List<RogueSkillDataStruct>();
        foreach (RogueSkillDataStruct skill in this.skillArr)
        {
            if (skill.type == type)
            {
                skillArr.Add(skill);
            }
        }
        return skillArr;
    }

    /// <summary>
    /// Returns the first master-pool skill with this id, or null.
    /// </summary>
    private RogueSkillDataStruct getRogueSkillDataById(int id)
    {
        foreach (RogueSkillDataStruct skill in skillArr)
        {
            if (skill.id == id)
            {
                return skill;
            }
        }
        return null;
    }

    /// <summary>
    /// Only type 14 is handled: args[0] is converted to int and stored at extraData[2]. A single
    /// zero is appended when the list is shorter than three, so extraData is expected to hold at
    /// least two items beforehand.
    /// </summary>
    public void addExtraData(RogueSkillDataStruct skill, params object[] args)
    {
        if (skill.type == 14)
        {
            if (skill.extraData.Count < 3)
            {
                skill.extraData.Add(0);
            }
            skill.extraData[2] = System.Convert.ToInt32(args[0]);


        }
    }

    public void onChooseGogueSkill(RogueSkillDataStruct skill, int round = 0)
    {
        if (skill == null)
        {
            return;
        }
        // Only candidates still in the offer pool are considered.
        List<RogueSkillDataStruct> skillArr = getSameTypeRogueSkill(skill.type);
        // The type leaves the offer rotation only when the chosen skill is the last candidate left
        // for that type and cannot be learned again.
        if (skillArr.Count == 1 && skillArr[0].id == skill.id && skill.max_learn_count <= 1)
        {
            inUseType.Remove(skill.type);
        }

        // Lower-level candidates of the type leave the pool, so later offers start at the picked
        // level or above. A non-overlay skill replaces the other skills of its type in the in-use
        // lists; an overlay skill sits alongside them.
        foreach (RogueSkillDataStruct ss in skillArr)
        {
            if (ss.level < skill.level)
            {
                tempChooseSkillArr.Remove(ss);
            }
            if (!skill.overlay && ss.id != skill.id)
            {
                inUseSkillArr.Remove(ss);
                InUseSkillIdArr.Remove(ss.id);
            }
        }

        // max_learn_count is decremented on the skill object itself. Example: a value of 2 keeps
        // the skill offered after the first pick and removes it after the second.
        if (--skill.max_learn_count <= 0)
        {
            tempChooseSkillArr.Remove(skill);
        }

        // Membership is checked by id, so a repeat pick is not added twice.
        if (!InTargetArr(skill, inUseSkillArr))
        {
            inUseSkillArr.Add(skill);
        }
        if (!InTargetArr(skill, obtainedSkill))
        {
            obtainedSkill.Add(skill);
        }

        if (round != -1)//读取存档的时候的round就是-1，如果是选技能时触发的这个方法的话是不会是-1的主要是为了存档问题
        {
            // The first pick for a soldier type stores 0 and each later pick adds 1, so two picks
            // leave 1.
            if (IsSoliderPowerUpType(skill.type))
            {
                int soliderType = (int)skill.extraData[0];
                if (SoldierPowerUpDic.ContainsKey(soliderType))
                {
                    SoldierPowerUpDic[soliderType]++;
                }
                else
                {
                    SoldierPowerUpDic.Add(soliderType, 0);
                }
            }

            LearnSkill(skill.id);
            if (!InUseSkillIdArr.Contains(skill.id))
            {
                InUseSkillIdArr.Add(skill.id);
            }
            if (!ObtainedRound.Contains(round))
            {
                ObtainedRound.Add(round);
            }
            if (!ObtainedSkillIdArr.Contains(skill.id))
            {
                ObtainedSkillIdArr.Add(skill.id);
            }
        }
    }

    /// <summary>
    /// Compares ids, not references, scanning from the end.
    /// </summary>
    protected bool InTargetArr(RogueSkillDataStruct skill, List<RogueSkillDataStruct> arr)
    {
        for (int i = arr.Count - 1; i >= 0; i--)
        {
            if (arr[i].id == skill.id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the skill from the in-use lists only; the obtained lists, the offer pool and the
    /// counters are unchanged.
    /// </summary>
    public void removeUseSkill(RogueSkillDataStruct skill)
    {
        inUseSkillArr.Remove(skill);
        InUseSkillIdArr.Remove(skill.id);
    }

    public bool isExtraAttackSkill(int type)
    {
        return extraAttackTypeList.Contains(type);
    }

    /// <summary>
    /// Returns the soldier id of the first color bound to this type as a decimal string, or an
    /// empty string when no color is bound.
    /// </summary>
    public string getInBattleSoldierType(int type)
    {
        foreach (var it in rogueInBattles)
        {
            if (it.skillType == type)
            {
                return string.Format("{0}", it.soldierType);
            }
        }
        return "";
    }

    public int GetLearnedCount(int id)
    {
        // Counts only live picks, because replays with round -1 skip LearnSkill.
        if (LearnDic.ContainsKey(id))
        {
            return LearnDic[id];
        }
        return 0;
    }
    protected void LearnSkill(int id)
    {
        if (LearnDic.ContainsKey(id))
        {
            LearnDic[id]++;
        }
        else
        {
            LearnDic.Add(id, 1);
        }
    }

    //获取提示下标
    public int GetTagIndex(List<RogueSkillDataStruct> data)
    {
        // Returns the index in data of the skill to highlight, or -1 for no hint.
        if (data == null || data.Count == 0 || CanGetTagNum <= 0)
            return -1;
        var warManager = WarManager.Instance;
        if (warManager.cData == null || warManager.cData.curChapterInfo == null)
            return -1;
        int chapterId = warManager.cData.curChapterInfo.chapterid;
        // Chapter 1 gives hints without spending any; chapter 2 spends one of CanGetTagNum per
        // call; every other chapter gets no hint.
        switch (chapterId)
        {
            case 1:
                break;
            case 2:
                CanGetTagNum--;
                break;
            default:
                return -1;
        }
        // Scoring: a power-up for a soldier type never picked scores 20, one already picked scores
        // its SoldierPowerUpDic count, type 7 scores 99 when the wall is at or below 20% of
        // maxLife, and anything else scores 0.
        List<int> powerArray = new List<int>();
        int maxNum = -1;
        for (int i = 0; i < data.Count; i++)
        {
            int num = 0;
            if (IsSoliderPowerUpType(data[i].type))
            {
                int soliderType = (int)data[i].extraData[0];
                if (SoldierPowerUpDic.ContainsKey(soliderType))
                {
                    num = SoldierPowerUpDic[soliderType];
                }
                else
                {
                    num = 20;
                }

            }
            else if (data[i].type == 7)
            {
                if (WarManager.Instance.wall.life <= WarManager.Instance.wall.maxLife * 0.2f)
                {
                    num = 99;
                }
            }
            if (num >= maxNum)
            {
                maxNum = num;
            }
            powerArray.Add(num);

        }
        // All indices that tie for the top score are gathered and one is chosen at random.
        // Example: scores [20, 1, 99] give index 2, and [20, 20, 0] give 0 or 1.
        List<int> childIndexList = new List<int>();
        for (int i = powerArray.Count - 1; i >= 0; i--)
        {
            if (powerArray[i] == maxNum)
            {
                childIndexList.Add(i);
            }
        }
        Debug.Log(string.Format("tempinde---count = {0}", childIndexList.Count));
        if (childIndexList.Count > 0)
        {
            return childIndexList[UnityEngine.Random.Range(0, childIndexList.Count)];
        }
        return -1;
    }

}
