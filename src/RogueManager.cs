/*
 * Applies roguelike skills held by RogueMaker to the running battle. A skill takes effect either
 * once, when it is obtained (`onGetRogueSkill`, which dispatches on its type to WarManager,
 * SoldierManager or TermManager), or later, when a battle event hook finds it in
 * `RogueMaker.Instance.InUseSkillArr` with a matching `takeTime`. `restoreRogueSkill` rebuilds
 * RogueMaker from saved `WarGameData` and then replays every obtained skill in restore mode.
 * `onAddCombo` increments `WarManager.comboNum`, and `OnSettleCombo` reads that count when it
 * settles a combo.
 */
using System;
using UnityEngine;
public class RogueManager
{
    private static RogueManager _instance;
    /// <summary>
    /// Created lazily on first read and returned on every later read.
    /// </summary>
    public static RogueManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new RogueManager();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Resets RogueMaker with `initData` before either branch, so parsed or fresh data starts from
    /// a reset state. A null `nowData` means there is no save, so only temporary war data is
    /// initialised. Skills are replayed only after that, because the replay reads `ObtainedSkill`
    /// as it stands at that point.
    /// </summary>
    public void restoreRogueSkill(WarGameData nowData)
    {
        RogueMaker. Instance.initData();
        if (nowData != null)
        {
            RogueMaker. Instance.ParseGameData(nowData);
        }
        else
        {
            RogueMaker.Instance.initWarTempData();
        }
        onRestoreRogueSkill();
    }
    /// <summary>
    /// Each obtained skill goes through `onGetRogueSkill` with `isRestore` set to true. This
    /// re-applies immediate effects and counts the skill in `getRogueCount`, but shows no tips and
    /// records no new choice.
    /// </summary>
    void onRestoreRogueSkill()
    {
        foreach (var item in RogueMaker.Instance.ObtainedSkill)
        {
            onGetRogueSkill(item, true);
        }
    }
    /// <summary>
    /// `comboNum` is increased here, before the skill scan. `OnSettleCombo` later compares it
    /// against the `COMBO_RANDOM` threshold.
    /// </summary>
    public void onAddCombo()
    {
        WarManager. Instance.comboNum++;
        for (int i = RogueMaker.Instance.InUseSkillArr.Count - 1; i >= 0; i--)
        {
            RogueSkillDataStruct item = RogueMaker.Instance.InUseSkillArr[i];
            if (item != null)
            {
                if (item.takeTime == GameDefine.RogueSkillGetTime.WhenNComboEnd)
                {
                    switch (item.type)
                    {
                        case RogueSkillType.ADD_BASE_YUANSU:
                            break;
                    }
                }
            }
        }
       
    }

    /// <summary>
    /// 获取一个稻荷大师相关的技能
    /// </summary>
    public void onGetRogueSkill(RogueSkillDataStruct inUseSkill,bool isRestore = false)
    {
        if (inUseSkill == null)
        {
            return;
        }
        // Incremented on both fresh and restored acquisitions, so after a restore it again
        // reflects every obtained skill.
        WarManager.Instance.getRogueCount += 1;
        // Tips and choice recording happen only for a real pick. The recorded round comes from
        // `EnemyMaker`'s current fight round.
        if (!isRestore)
        {
            //弹tips
            RogueTipsUI_C.ShowUI(inUseSkill);
            //记录选择
            RogueMaker.Instance.onChooseGogueSkill(inUseSkill, EnemyMaker. Instance.getNowFightRound());

        }

        // Fires for every non-null skill, restored ones included, and before any effect is
        // applied.
        TermManager.Instance.TermTrigger(TermGlobal.Term_TriggerType.RogueSkillEffect);
        if (inUseSkill != null)
        {
            // Only skills timed `Immediate` are handled here. Skills with other timings wait for
            // the event hooks below.
            if (inUseSkill.takeTime == GameDefine.RogueSkillGetTime.Immediate)
            {
                switch (inUseSkill.type)
                {
                    case RogueSkillType.EXTRA_DRAMWING:
                    case RogueSkillType.DELETE_WARM:
                    case RogueSkillType.FREE_EXTRA_DRAMWING:
                    case RogueSkillType.ADD_NEXT_BASE:
                    case RogueSkillType.ADD_BASE_YUANSU_AT_DOWN:
                    case RogueSkillType.ADD_POWER:
                    case RogueSkillType.FEVER_MULTIPLE:
                    case RogueSkillType.ADD_CIRTIICAL:
                    case RogueSkillType.COMBO_MULTIPLE:
                    case RogueSkillType.GENERAT_ELEMENT_TIME:
                    case RogueSkillType.ADD_PICK_BASE:
                    case RogueSkillType.DECREASE_WEIGHT_70:
                    case RogueSkillType.SCORE_SLOT_ADD:
                    case RogueSkillType.BASE_SCORE_ADD:
                    case RogueSkillType.WALL_SCORE_ADD:
                        // The first two `extraData` values are truncated to int and handed to
                        // SoldierManager, which interprets them per gain.
                        SoldierManager.Instance.OnGetRogueGain((int)inUseSkill.extraData[0], (int)inUseSkill.extraData[1]);
                        break;
                    case RogueSkillType.ADD_GLOBAL_ATTACK:
                        // This is an assignment, not an accumulation, so a later skill of this
                        // type replaces the bonus. For example, `BaseAttack` 100 with
                        // `extraData[0]` 0.2 gives an extra global attack of 20.
                        WarManager.Instance.ExtraGlobalAttack = WarManager.Instance.BaseAttack * inUseSkill.extraData[0];
                        break;
                    case RogueSkillType.WALL_ADD_BLOOD:
                        // Skipped on restore so that reloading does not heal the wall a second
                        // time. For example, `maxLife` 1000 and 0.1 heals 100 once.
                        if (!isRestore)
                        {
                            WarManager.Instance.wall.DoReplyLife(WarManager.Instance.wall.maxLife * inUseSkill.extraData[0]);
                            WarManager.Instance.onUpdateWallLife(true);
                        }
                        break;
                    // `ADD_CIRTICIAL` goes to `TermManager.AddCriticalChance`, while the
                    // differently spelled `ADD_CIRTIICAL` above goes to SoldierManager. The two
                    // spellings are separate enum members.
                    case RogueSkillType.ADD_CIRTICIAL:
                        TermManager.Instance.AddCriticalChance(inUseSkill.extraData[0]);

                        break;
                    case RogueSkillType.NEXT_COMBO_UP:
                    case RogueSkillType.NEXT_COMBO_DOWN:
                    case RogueSkillType.COMBO_REMAIN:
                    case RogueSkillType.NEXT_COLOR_UP:
                    case RogueSkillType.NEXT_COLOR_DOWN:
                        // Three `extraData` values are truncated to int and passed along with
                        // `true`.
                        WarManager.Instance.AddSoldierLevel((int)inUseSkill.extraData[0], (int)inUseSkill.extraData[1],(int)inUseSkill.extraData[2], true);
                        break;
                }
                // Every `Immediate` skill is passed to `removeUseSkill` after the switch,
                // including types the switch does not match.
                RogueMaker. Instance.removeUseSkill(inUseSkill);
            }
        }
    }
    public void onSoldierRoundRogueSkill()
    {
        for (int i = RogueMaker.Instance.InUseSkillArr.Count - 1; i >= 0; i--)
        {
            RogueSkillDataStruct item = RogueMaker.Instance.InUseSkillArr[i];
            if (item != null)
            {
                if (item.takeTime == GameDefine.RogueSkillGetTime.SoldierRoundOver)
                {
                    switch (item.type)
                    {
                        case RogueSkillType.ADD_BASE_YUANSU:
                            break;
                    }
                }
            }
        }
    }
    public void onWallUnderAttackReleaseRogueSkill()
    {
        for (int i = RogueMaker.Instance.InUseSkillArr.Count - 1; i >= 0; i--)
        {
            RogueSkillDataStruct item = RogueMaker.Instance.InUseSkillArr[i];
            if (item != null)
            {
                if (item.takeTime == GameDefine.RogueSkillGetTime.WallUnderAttack)
                {
                    switch (item.type)
                    {
                        case RogueSkillType.ADD_BASE_YUANSU:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after an elimination search. It considers only in-use skills timed `UseProsSkill`, and
    /// only when the result used a special item.
    /// </summary>
    public void  OnTriggerItem(EleminateSearchResult result)
    {
        if (result == null)
        {
            return;
        }
        // If no special item was used, nothing triggers, even for a non-null result.
        if (!result.isUsedSpecail)
        {
            return;
        }
        for (int i = RogueMaker.Instance.InUseSkillArr.Count - 1; i >= 0; i--)
        {
            RogueSkillDataStruct item = RogueMaker.Instance.InUseSkillArr[i];
            if (item != null)
            {
                if (item.takeTime == GameDefine.RogueSkillGetTime.UseProsSkill)
                {
                    switch (item.type)
                    {
                        case RogueSkillType.WALL_ADD_BLOOD:
                            // This heals on every qualifying elimination, because the skill stays
                            // in the in-use list. For example, with `maxLife` 2000 and
                            // `extraData[0]` 0.05, each trigger restores 100.
                            WarManager.Instance.wall.DoReplyLife(WarManager.Instance.wall.maxLife * item.extraData[0]);
                            WarManager.Instance.onUpdateWallLife(true);
                            break;
                        case RogueSkillType.CLOSE_WALL_ATTACK:
                            // The strike targets the y index of the enemy returned as closest to
                            // the wall, with `extraData[0]` as an int. If no enemy is found,
                            // nothing happens.
                            Enemy closeWallLine = EnemyManager.Instance.GetCloseWallTarget();
                            if (closeWallLine != null)
                            {
                                SoldierMaker.Instance.SpecailStrongAttack(result, closeWallLine.index.y, (int)item.extraData[0]);
                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Settles skills timed `WhenComboEnd`, using the combo count built up by `onAddCombo`.
    /// </summary>
    public void OnSettleCombo()
    {
        for (int i = RogueMaker.Instance.InUseSkillArr.Count - 1; i >= 0; i--)
        {
            RogueSkillDataStruct item = RogueMaker.Instance.InUseSkillArr[i];
            if (item != null)
            {
                if (item.takeTime == GameDefine.RogueSkillGetTime.WhenComboEnd)
                {
                    switch (item.type)
                    {
                        case RogueSkillType.COMBO_RANDOM:
                            // `extraData[0]` is the minimum combo count. The remaining entries are
                            // the weights for which special soldier to create.
                            if (WarManager.Instance.comboNum >= (int)item.extraData[0])
                            {
                                float random = UnityEngine.Random.Range(0, 1.0f);
                                // `rates[k]` is the cumulative sum of weights 1 through k+1. For
                                // example, `extraData` [5, 0.5, 0.3, 0.2] gives rates [0.5, 0.8,
                                // 1.0].
                                float[] rates = new float[item.extraData.Count - 1];
                                for (int n = item.extraData.Count - 1; n >= 1; n--)
                                {
                                    for (int m = n; m >= 1; m--)
                                    {
                                        rates[n - 1] += item.extraData[m];
                                    }
                                }
                                int type = 0;
                                // Scans from the highest cumulative rate downwards. With rates
                                // [0.5, 0.8, 1.0], a roll of 0.9 exceeds 0.8 and gives 2, a roll
                                // of 0.6 gives 1, and a roll of 0.5 or less falls through and
                                // keeps 0. An exact 1.0 equals `rates[2]` and gives 2.
                                for (int n = rates.Length - 1; n >=0; n--)
                                {
                                    if (random > rates[n])
                                    {
                                        type = n + 1;
                                        break;
                                    }
                                    else if (random.Equals(rates[n]))
                                    {
                                        type = n;
                                        break;
                                    }
                                }
                                // `type` indexes this three-entry array, so the weights must keep
                                // it in the range 0 to 2. Index 0 is FOUR, 1 is DING and 2 is
                                // FIVE.
                                EleminateType[] types = new EleminateType[] { EleminateType.FOUR, EleminateType.DING, EleminateType.FIVE };
                                SoldierManager.Instance.MakeSpecailSoldier(types[type]);
                            }
                            break;
                    }
                }
            }
        }
    }
}
