/*
 * Turns ship and equipment terms into combat stats, then into hit damage, crit multipliers, damage
 * reduction and wall healing. UpdateTermsInfo rebuilds everything for one ship. It clears every
 * BaseProperty bonus, resets base attack and life from player data, stores the term lists of the
 * ship and its equips keyed by source, and then fires TermTrigger(1). TermTrigger sends each
 * stored term with a matching takeTime to the handler registered for its type. Most handlers write
 * per-source bonuses into BaseProperty dictionaries, which GetHitDamage and GetInjuryReduction
 * later read through each property's formula.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds running totals that Clear resets and AddGain increases.
/// </summary>
public class TalentGainValue {

    public float Atk;
    public float Life;
    public float Reply;

    public void Clear() {
        Atk = 0;
        Life = 0;
        Reply = 0;
    }

    /// <summary>
    /// The same multiplier scales every argument before it is added, so AddGain(10, 0, 0, 1.5f)
    /// raises Atk by 15; the totals keep growing until Clear.
    /// </summary>
    public void AddGain(float atk, float life, float reply, float talent_stone_mult) {
        Atk += atk * talent_stone_mult;
        Life += life * talent_stone_mult;
        Reply += reply * talent_stone_mult;
    }
}

/// <summary>
/// A stat made of a base value plus bonuses grouped by source key, with each source holding a list
/// of term bonuses. OnAddPercent and OnAddFixed keep at most one entry per term id in each list.
/// How the base and the bonuses combine is left to CalculationFormula.
/// </summary>
public class BaseProperty {
    public float BaseValue;
    /// <summary>
    /// Receives the property itself, so one lambda shape can read BaseValue, AddPercnetValue and
    /// AddFixedValue.
    /// </summary>
    public Func<BaseProperty, float> CalculationFormula;
    // key : equip's UID value:该词条等级对应的值
    protected Dictionary<string, List<TermAddInfo>> AddPercentDic;
    protected Dictionary<string, List<TermAddInfo>> AddFixedDic;

    /// <summary>
    /// Sums every percent bonus from all sources on each read, and nothing is cached, so dictionary
    /// changes show up at once; with no entries the sum is 0.
    /// </summary>
    public float AddPercnetValue {
        get {
            float value = 0;
            foreach (var terms in AddPercentDic) {
                foreach (var term in terms.Value) {
                    value += term.value;
                }
            }
            return value;
        }
    }

    public float AddFixedValue {
        get {
            float value = 0;
            foreach (var terms in AddFixedDic) {
                foreach (var term in terms.Value) {
                    value += term.value;
                }
            }
            return value;
        }
    }


    public BaseProperty(float baseValue = 0) {
        BaseValue = baseValue;
        AddFixedDic = new Dictionary<string, List<TermAddInfo>>();
        AddPercentDic = new Dictionary<string, List<TermAddInfo>>();
    }

    public float GetCurValue() {
        // If no formula is set, the result is 0 rather than BaseValue.
        return CalculationFormula?.Invoke(this) ?? 0;
    }

    //清空所有加成
    public void Clear() {
        // BaseValue is kept; only the bonuses are dropped.
        AddFixedDic.Clear();
        AddPercentDic.Clear();
    }

    /// <summary>
    /// Creates the source's list on first use, then overwrites the value of an existing entry with
    /// the same term id instead of adding a second one. A repeated call therefore replaces rather
    /// than stacks: adding 0.1 and then 0.2 for one term of one source leaves 0.2.
    /// </summary>
    public void OnAddPercent(string equipid, TermInfo info, float value) {
        if (!AddPercentDic.ContainsKey(equipid))
            AddPercentDic.Add(equipid, new List<TermAddInfo>());
        List<TermAddInfo> terms = AddPercentDic[equipid];
        foreach (var term in terms) {
            if (term.info.id == info.id) {
                term.value = value;
                return;
            }
        }
        terms.Add(new TermAddInfo() { info = info , value = value });

    }

    /// <summary>
    /// Same upsert rule as OnAddPercent, applied to the fixed-bonus dictionary.
    /// </summary>
    public void OnAddFixed(string equipid, TermInfo info, float value) {
        if (!AddFixedDic.ContainsKey(equipid))
            AddFixedDic.Add(equipid, new List<TermAddInfo>());
        List<TermAddInfo> terms = AddFixedDic[equipid];
        foreach (var term in terms) {
            if (term.info.id == info.id) {
                term.value = value;
                return;
            }
        }
        terms.Add(new TermAddInfo() { info = info, value = value });
    }

    /// <summary>
    /// Removes one entry with the given term id from the source's fixed list and one from its
    /// percent list. That is enough because the upsert methods keep ids unique per list. An emptied
    /// list stays in the dictionary, and an unknown source is ignored.
    /// </summary>
    public void RemoveTerm(string equipid, int id) {
        if (AddFixedDic.ContainsKey(equipid)) {
            List<TermAddInfo> terms = AddFixedDic[equipid];
            for (int i = terms.Count - 1; i >= 0; i--) {
                if (terms[i]?.info.id == id) {
                    terms.RemoveAt(i);
                    break;
                }
            }
        }
        if (AddPercentDic.ContainsKey(equipid)) {
            List<TermAddInfo> terms = AddPercentDic[equipid];
            for (int i = terms.Count - 1; i >= 0; i--) {
                if (terms[i]?.info.id == id) {
                    terms.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Drops every bonus of one source from both dictionaries; an unknown key does nothing.
    /// </summary>
    public void RemoveEquip(string equipid) {
        if (AddPercentDic.ContainsKey(equipid)) {
            AddPercentDic.Remove(equipid);
        }
        if (AddFixedDic.ContainsKey(equipid)) {
            AddFixedDic.Remove(equipid);
        }
    }

    /// <summary>
    /// The value is changed in place when the same term is added again, so the entry object lives
    /// as long as the term stays applied.
    /// </summary>
    public class TermAddInfo {
        public TermInfo info;
        public float value;
    }
}

/// <summary>
/// 词条管理工具
/// </summary>
public class TermManager {
    private static TermManager _instance;
    /// <summary>
    /// Created on first access and reused afterwards; the private constructor makes this the only
    /// way to get an instance.
    /// </summary>
    public static TermManager Instance {
        get {
            if (_instance == null) {
                _instance = new TermManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 攻击力属性
    /// </summary>
    private BaseProperty Attack;
    /// <summary>
    /// 生命值属性
    /// </summary>
    private BaseProperty Life;
    /// <summary>
    /// 暴击概率
    /// </summary>
    private BaseProperty CriticalChance;
    /// <summary>
    /// 暴击伤害
    /// </summary>
    private BaseProperty CriticalHitDamage;
    /// <summary>
    /// Boss受击减免
    /// </summary>
    private BaseProperty BossDamageReduction;
    /// <summary>
    /// 远程受击减免
    /// </summary>
    private BaseProperty RemoteDamageReduction;
    /// <summary>
    /// 近战受击减免
    /// </summary>
    private BaseProperty MeleeDamageReduction;
    /// <summary>
    /// 全面减免 
    /// </summary>
    private BaseProperty AllDamageReduction;
    /// <summary>
    /// Boss额外伤害
    /// </summary>
    private BaseProperty ExtraBossDamage;
    /// <summary>
    /// 远程额外伤害 
    /// </summary>
    private BaseProperty ExtraRemoteDamage;
    /// <summary>
    /// 近战额外伤害 
    /// </summary>
    private BaseProperty ExtraMeleeDamage;
    /// <summary>
    /// 额外伤害倍数
    /// </summary>
    private BaseProperty ExtraMultDamage;
    /// <summary>
    /// 5连对 额外伤害
    /// </summary>
    private BaseProperty ExtraFiveComboDamage;

    // key : equip's UID Value: 该装备上的词条ID
    private Dictionary<string, List<TermInfo>> CurEquipTermInfoDic;
    /// <summary>
    /// Maps a term type to the handler that TermTrigger calls, passing the term's source key and
    /// the term itself.
    /// </summary>
    private Dictionary<int, Action<string, TermInfo>> TermActionDic;

    /// <summary>
    /// Attack and Life scale the base by one plus the summed percent, then add the fixed bonuses.
    /// For example, base 100, percent 0.2 and fixed 30 give 1.2 * 100 + 30 = 150. Every other
    /// property just adds its percent sum to the base, so fixed bonuses stored on them are not read
    /// by their formula.
    /// </summary>
    private TermManager() {
        Attack = new BaseProperty(0);
        Attack.CalculationFormula = (self) => {
            return (1 + self.AddPercnetValue) * self.BaseValue + self.AddFixedValue;
        };
        Life = new BaseProperty(0);
        Life.CalculationFormula = (self) => {
            return (1 + self.AddPercnetValue) * self.BaseValue + self.AddFixedValue;
        };
        CriticalChance = new BaseProperty(0);
        CriticalChance.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        CriticalHitDamage = new BaseProperty(0);
        CriticalHitDamage.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        BossDamageReduction = new BaseProperty(0);
        BossDamageReduction.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        RemoteDamageReduction = new BaseProperty(0);
        RemoteDamageReduction.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        MeleeDamageReduction = new BaseProperty(0);
        MeleeDamageReduction.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        AllDamageReduction = new BaseProperty(0);
        AllDamageReduction.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        ExtraBossDamage = new BaseProperty(0);
        ExtraBossDamage.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        ExtraRemoteDamage = new BaseProperty(0);
        ExtraRemoteDamage.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        ExtraMeleeDamage = new BaseProperty(0);
        ExtraMeleeDamage.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        ExtraMultDamage = new BaseProperty(0);
        ExtraMultDamage.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };
        ExtraFiveComboDamage = new BaseProperty(0);
        ExtraFiveComboDamage.CalculationFormula = (self) => {
            return self.BaseValue + self.AddPercnetValue;
        };

        CurEquipTermInfoDic = new Dictionary<string, List<TermInfo>>();
        // Types 1 to 12 are each registered once; Dictionary.Add throws on a repeated key, so each
        // type can have only one handler.
        TermActionDic = new Dictionary<int, Action<string, TermInfo>>();
        TermActionDic.Add(1, TermLifeUp);
        TermActionDic.Add(2, TermAttackUp);
        TermActionDic.Add(3, TermCriticalChanceUp);
        TermActionDic.Add(4, TermCriticalHitDamageUp);
        TermActionDic.Add(5, TermDamageReductionUp);
        TermActionDic.Add(6, InWallLifeReply);
        TermActionDic.Add(7, AddInvincibleRound);
        TermActionDic.Add(8, OnLifeLessThan);
        TermActionDic.Add(9, OnLifeHigherThan);
        TermActionDic.Add(10, OnKillCreature);
        TermActionDic.Add(11, OnHitCreature);
        TermActionDic.Add(12, OnUpdateCombo);
    }

    /// <summary>
    /// 获取当前战场总攻击力
    /// </summary>
    /// <returns></returns>
    public float GetCurAttack() {
        // Adds the term-driven Attack value to the talent Atk gain; a missing gain object
        // contributes 0.
        float value = 0; 
        if (Attack != null) {
            value += Attack.GetCurValue();
        }
        if (PlayerManager.Instance.GainValue != null) {
            value += PlayerManager.Instance.GainValue.Atk;
        }
        return value;
    }

    /// <summary>
    /// 获取当前战场总生命值
    /// </summary>
    /// <returns></returns>
    public float GetCurLife() {
        float value = 0;
        if (Life != null) {
            value += Life.GetCurValue();
        }
        if (PlayerManager.Instance.GainValue != null) {
            value += PlayerManager.Instance.GainValue.Life;
        }
        return value;
    }

    /// <summary>
    /// 获取当前战场金币双球回复
    /// </summary>
    /// <returns></returns>
    public float GetCurBallReply() {
        // Only the talent gain feeds this value; no term property adds to it.
        float value = 0;
        if (PlayerManager.Instance.GainValue != null) {
            value += PlayerManager.Instance.GainValue.Reply;
        }
        return value;
    }

    /// <summary>
    /// 增加暴击概率 
    /// </summary>
    /// <param name="value"></param>
    public void AddCriticalChance(float value) {
        // Changes the base, not a bonus. Clear keeps BaseValue and UpdateTermsInfo does not
        // reassign it for CriticalChance, so repeated calls accumulate.
        CriticalChance.BaseValue += value;
    }

    /// <summary>
    /// 根据战机ID查找当前战机上所拥有的词条
    /// </summary>
    public void UpdateTermsInfo(int shipid) {
        // Bonuses and stored terms are wiped first, so the trigger at the end rebuilds state from
        // this ship alone.
        ClearAllProperty();
        CurEquipTermInfoDic.Clear();
        // The bases are assigned rather than added, which resets them before ship and equip stats
        // are added below; the crit damage base is set to 1.5.
        Attack.BaseValue = PlayerManager.Instance.GetInFightCarAtk();
        Life.BaseValue = PlayerManager.Instance.WallHp;
        CriticalHitDamage.BaseValue = 1.5f;
        FlyShipData currentShipData = PlayerManager.Instance.GetFlyShipData(shipid);
        // If the ship data is missing or isLock(2) is true, only the player-level bases are kept
        // and no terms are stored.
        if (currentShipData != null && !PlayerManager.Instance.isLock(2)/*战机*/ ) {
            Attack.BaseValue += currentShipData.GetBaseAtk();
            Life.BaseValue += currentShipData.GetBaseHp();
            List<TermInfo> infos = currentShipData.GetShipTermsInfo();
            if (infos.Count > 0) 
                CurEquipTermInfoDic.Add($"{shipid}", infos);
            foreach (string equipid in currentShipData.GetEquipArray()) {
                EquipData data = PlayerManager.Instance.GetEquipData(equipid);
                if (data != null) {
                    Attack.BaseValue += data.GetAtk();
                    Life.BaseValue += data.GetHp();
                    List<TermInfo> equipInfos = data.GetTermInfos();
                    if(equipInfos.Count > 0)
                        CurEquipTermInfoDic.Add(data.UID, equipInfos);
                }
            }
        }
        // Fires every takeTime 1 term, so those bonuses are in place as soon as the ship is
        // loaded.
        TermTrigger(1);
    }

    public void ClearAllProperty() {
        Attack.Clear();
        Life.Clear();
        CriticalChance.Clear();
        CriticalHitDamage.Clear();
        BossDamageReduction.Clear();
        RemoteDamageReduction.Clear();
        MeleeDamageReduction.Clear();
        AllDamageReduction.Clear();
        ExtraBossDamage.Clear();
        ExtraMeleeDamage.Clear();
        ExtraRemoteDamage.Clear();
        ExtraMultDamage.Clear();
        ExtraFiveComboDamage.Clear();
    }

    public float GetCurValue(BaseProperty property) {
        if (property != null)
            return property.GetCurValue();
        return 0;
    }

    /// <summary>
    /// Collects the terms that match all three fields, from every source in dictionary order;
    /// returns an empty list if none match.
    /// </summary>
    public List<TermInfo> GetTermInfo(int takeTime, int type, int child_type) {
        List<TermInfo> termInfos = new List<TermInfo>();
        foreach (var term in CurEquipTermInfoDic) {
            foreach (var info in term.Value) {
                if (info.takeTime == takeTime && info.type == type && info.child_type == child_type) {
                    termInfos.Add(info);
                }
            }
        }
        return termInfos;
    }

    /// <summary>
    /// All matching terms share one roll in the range 0 to 100. A term counts when extraData[0]
    /// equals the enemy data type and the roll is at most extraData[1], and it then adds
    /// extraData[2] percent. For example, life 200 with two passing terms of 10 and 5 gives 200 *
    /// 0.15 = 30.
    /// </summary>
    public float GetLifeDamage(Enemy target) {
        float value = 0;
        float random = UnityEngine.Random.Range(0f, 100f);
        foreach (var info in GetTermInfo(3, 11, 6)) {
            if (info.extraData[0] == (target.enemyData?.type) && random <= info.extraData[1]) {
                value += (info.extraData[2] / 100f);
            }
        }
        return target.life * value;
    }

    /// <summary>
    /// 获取暴击伤害倍数
    /// </summary>
    /// <returns></returns>
    public float GetCriticalHitDamage(Creature creature) {
        // Returns 1 on a miss and 1 plus the CriticalHitDamage value on a hit. The chance is the
        // CriticalChance value plus the creature's own rate, both as fractions of 1. With base 1.5
        // and no bonuses, a hit gives 2.5.
        float multiple = 1;
        if (UnityEngine.Random.Range(0f, 1f) <= GetCurValue(CriticalChance) + creature.criticalRate) {
            multiple += GetCurValue(CriticalHitDamage);
        }
        return multiple;
    }

    /// <summary>
    /// 根据词条计算当前伤害
    /// </summary>
    /// <param name="attacker">攻击者</param>
    /// <param name="target">目标</param>
    /// <param name="eleminateType">消除类型</param>
    /// <returns></returns>
    public float GetHitDamage(Soldier attacker, Enemy target, EleminateType eleminateType) {
        if (attacker == null || target == null) return 0;
        float attack = WarManager.Instance.TotalAttack;
        SkillDataStruct skillData = attacker?.skill?.skillData;
        float injuryReductionRate = 0;
        // Without skill data the damage is 0, but the bonus multiple below is still computed.
        if (skillData == null) {
            attack = 0;
        } else {
            // The soldier, skill and crit multipliers scale only the shared attack. The life-based
            // extras are then added unscaled, and the target's reduction applies to the whole sum.
            attack *= attacker.damage_multiplier;   // 士兵不同自身伤害修正
            attack *= skillData.damage_multiplier;      // 技能伤害修正
            attack *= GetCriticalHitDamage(attacker);   // 暴击修正
            attack += target.life * skillData.cur_life_damage;
            attack += target.maxLife * skillData.max_life_damage;
            attack += GetLifeDamage(target);
            injuryReductionRate = target.injuryReductionRate;
            attack *= (1 - injuryReductionRate);

        }
            

        // Extra-damage bonuses are summed and applied once as 1 + multiple. For example, 100 after
        // reduction with five-combo 0.2 and melee 0.1 gives 100 * 1.3 = 130.
        float multiple = 0;
        if (eleminateType == EleminateType.FIVE)
            multiple += GetCurValue(ExtraFiveComboDamage);
        multiple += GetCurValue(ExtraMultDamage);
        if (target.enemyData != null) {
            // Attack type 1 adds the melee bonus and type 2 the remote bonus; any other type adds
            // neither. A null enemyData also skips the boss bonus.
            switch (target.enemyData.attack_type) {
                case 1:// 近战
                    multiple += GetCurValue(ExtraMeleeDamage);
                    break;
                case 2:// 远程
                    multiple += GetCurValue(ExtraRemoteDamage);
                    break;
            }
            if (EnemyMaker.Instance.isBoos((int)target.enemyType))
                multiple += GetCurValue(ExtraBossDamage);
        }
        attack *= (1 + multiple);
        return attack;
    }

    /// <summary>
    /// 获取伤害减免
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public float GetInjuryReduction(Enemy e) {
        // Returns the matching reductions as a summed fraction, or 0 for a null enemy, negative
        // life or missing enemy data.
        float value = 0;
        if (e == null || e.life < 0 || e.enemyData == null) {
            return value;
        }
        switch (e.enemyData.attack_type) {
            case 1:
                value += GetCurValue(MeleeDamageReduction);
                break;
            case 2:
                value += GetCurValue(RemoteDamageReduction);
                break;
        }
        // Boss and all-damage reductions stack with the type-specific one, so melee 0.1, boss 0.05
        // and all 0.1 give 0.25; the sum is not capped here.
        if (EnemyMaker.Instance.isBoos((int)e.enemyType))
            value += GetCurValue(BossDamageReduction);
        value += GetCurValue(AllDamageReduction);
        return value;
    }

    /// <summary>
    /// Runs the handler for each stored term whose takeTime matches, and skips types with no
    /// handler. Handlers must not change CurEquipTermInfoDic, because it is being enumerated and
    /// the enumerator would throw.
    /// </summary>
    public void TermTrigger(int takeTime) {
        foreach (var item in CurEquipTermInfoDic) {
            foreach (var term in item.Value) {
                if (term.takeTime == takeTime && TermActionDic.ContainsKey(term.type)) {
                    TermActionDic[term.type]?.Invoke(item.Key, term);
                }
            }
        }
    }

    //生命提升
    protected void TermLifeUp(string equipid, TermInfo info) {
        // Child type 1 reads extraData[0] as a percent and stores it as a fraction, so 20 becomes
        // 0.2. Child type 2 stores it as a flat amount. Other child types do nothing, and the
        // attack and crit handlers below follow the same split.
        switch (info.child_type) {
            case 1: Life.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 2: Life.OnAddFixed(equipid, info, info.extraData[0]); break;
        }
    }

    //攻击力提升
    protected void TermAttackUp(string equipid, TermInfo info) {
        switch (info.child_type) {
            case 1: Attack.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 2: Attack.OnAddFixed(equipid, info, info.extraData[0]); break;
        }
    }

    //暴击概率提升
    protected void TermCriticalChanceUp(string equipid, TermInfo info) {
        switch (info.child_type) {
            case 1: CriticalChance.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 2: CriticalChance.OnAddFixed(equipid, info, info.extraData[0]); break;
        }
    }

    //暴击伤害提高
    protected void TermCriticalHitDamageUp(string equipid, TermInfo info) {
        switch (info.child_type) {
            case 1: CriticalHitDamage.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 2: CriticalHitDamage.OnAddFixed(equipid, info, info.extraData[0]); break;
        }
    }

    //受伤减免
    protected void TermDamageReductionUp(string equipid, TermInfo info) {
        // Each child type picks one reduction property and stores extraData[0] as a fraction;
        // GetInjuryReduction later sums the ones that apply.
        switch (info.child_type) {
            case 1: BossDamageReduction.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 2: RemoteDamageReduction.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 3: MeleeDamageReduction.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 4: AllDamageReduction.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
        }
    }

    //回合开始时回复城墙生命
    protected void InWallLifeReply(string equipid, TermInfo info) {
        // Heals extraData[1] percent of max wall life whenever getRogueCount is a multiple of
        // extraData[0]. For example, 2 and 10 heal 10 percent on counts 2, 4 and 6.
        if (info.child_type == 1 && WarManager.Instance.getRogueCount % info.extraData[0] == 0) {
            WarManager.Instance.wall.DoReplyLife(WarManager.Instance.wall.maxLife * info.extraData[1] / 100f);
            WarManager.Instance.onUpdateWallLife(true);
        }
    }

    //增加无敌回合数
    protected void AddInvincibleRound(string equipid, TermInfo info) {
        if (info.child_type == 1) {
            // Adds to the wall counter on every trigger, so repeated triggers accumulate.
            WarManager.Instance.wall.invincibleRound += info.extraData[0];
        }
    }

    //战机当前生命值低于百分比后，增加百分比伤害
    protected void OnLifeLessThan(string equipid, TermInfo info) {
        // Re-evaluated on every trigger. While wall life is at most extraData[0] percent of max,
        // the attack percent extraData[1] is set, and the upsert keeps it from stacking. Once life
        // is above that, this term's bonus is removed. For example, max 1000 with threshold 30
        // applies the bonus at life 300 or below.
        if (info.child_type == 1) {
            if (WarManager.Instance.wall.life <= WarManager.Instance.wall.maxLife * (info.extraData[0] / 100f)) {
                Attack.OnAddPercent(equipid, info, info.extraData[1] / 100f);
            } else {
                Attack.RemoveTerm(equipid, info.id);
            }
        }
    }

    //战机当前生命值高于百分比后，增加百分比伤害
    protected void OnLifeHigherThan(string equipid, TermInfo info) {
        if (info.child_type == 1) {
            // Mirror of OnLifeLessThan using at least instead of at most, so at exactly the
            // threshold both terms apply their bonus.
            if (WarManager.Instance.wall.life >= WarManager.Instance.wall.maxLife * (info.extraData[0] / 100f)) {
                Attack.OnAddPercent(equipid, info, info.extraData[1] / 100f);
            } else {
                Attack.RemoveTerm(equipid, info.id);
            }
        }
    }

    //击杀敌人后，恢复生命
    protected void OnKillCreature(string equipid, TermInfo info) {
        // Heals only on kill counts that are multiples of extraData[0].
        if (info.child_type == 1 && WarManager.Instance.killEnemyCount % info.extraData[0] == 0) {
            // Like InWallLifeReply, this heals extraData[1] percent of max wall life.
            WarManager.Instance.wall.DoReplyLife(WarManager.Instance.wall.maxLife * info.extraData[1] / 100f);
            WarManager.Instance.onUpdateWallLife(true);
        }
    }

    //命中敌人
    protected void OnHitCreature(string equipid, TermInfo info) {
        // Cases 1 to 4 store extraData[0] as a fraction on one extra-damage property. Case 5 first
        // clears all ExtraMultDamage bonuses from every source, then rolls against extraData[0]
        // percent. It sets extraData[1] percent only on success, so the bonus holds until the next
        // case 5 trigger or ClearAllProperty.
        switch (info.child_type) {
            case 1:ExtraFiveComboDamage.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 2: ExtraBossDamage.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 3: ExtraRemoteDamage.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 4: ExtraMeleeDamage.OnAddPercent(equipid, info, info.extraData[0] / 100f); break;
            case 5:
                ExtraMultDamage.Clear();
                if (UnityEngine.Random.Range(0f, 100f) <= info.extraData[0]) {
                    ExtraMultDamage.OnAddPercent(equipid, info, info.extraData[1] / 100f);
                }
                break;
        }
    }

    //同一次轮盘连对数量
    protected void OnUpdateCombo(string equipid, TermInfo info) {
        if (info.child_type == 1) {
            // Unlike the kill and round handlers, this heals on every call at or above the
            // threshold, not only on multiples of it.
            if (WarManager.Instance.comboNum >= info.extraData[0]) {
                WarManager.Instance.wall.DoReplyLife(WarManager.Instance.wall.maxLife * info.extraData[1] / 100f);
                WarManager.Instance.onUpdateWallLife(true);
            } 
        }
    }
}
