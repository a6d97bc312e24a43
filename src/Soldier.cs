/*
 * Grid soldier that, when eliminated, turns its configured active skill into BaseSkill components
 * and runs them one at a time. setType resets its state and derives level, attack and damage
 * multiplier from config. releaseSkills builds curSkills and starts DoRelease, and each OnSkillEnd
 * removes the finished skill and starts the next one until AllSkillEnd. Attached effects sit in
 * effects, named child particles in psList are switched by a skill's effect_res, and TermManager
 * supplies damage and attack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class Soldier : Creature {

    public SoldierType soldierType;
    public SoldierDataStruct soldierData;
    public CanMoveData canMoveData;
    public EleminateType eType;
    public SpecialSoldier specialData;
    /// <summary>
    /// Effects attached by playSpecailAni; ClearSpecialEffects takes them off WarManager's list and
    /// empties this list.
    /// </summary>
    protected List<BaseEffect> effects;
    public string signKey;

    /// <summary>
    /// Skill components added by AddSkillComp, sorted so that higher passive values come first;
    /// DoRelease always runs index 0.
    /// </summary>
    protected List<BaseSkill> curSkills;

    /// <summary>
    /// Child objects registered by AddParticles; it stays null until then, and ShowParticle and
    /// HideParticles do nothing while it is null.
    /// </summary>
    protected List<GameObject> psList;
    // 等级材质部分
    protected GameObject lv1;
    protected GameObject lv3;

    /// <summary>
    /// Set in setType: 1, 2 or 3 for levels 1 to 3, and 1 for any other level.
    /// </summary>
    public float damage_multiplier;

    protected override void Init() {
        base.Init();
        canMoveData = new CanMoveData();
        eType = EleminateType.NULL;
        effects = new List<BaseEffect>();
        curSkills = new List<BaseSkill>();
        // The level skin children are optional, and the null-conditional leaves lv1 or lv3 null
        // when the child is missing.
        lv1 = transform.Find("lv1")?.gameObject;
        lv3 = transform.Find("lv3")?.gameObject;
    }

    public virtual void setType(SoldierType type) {
        // Each setType makes a new 32-hex-digit key, so every reuse of a pooled soldier gets a
        // different attackKey.
        attackKey = Guid.NewGuid().ToString("N");
        soldierType = type;
        signKey = "Soldier_" + type.ToString();

        canMoveData.setDefault();
        life = 1;
        eType = EleminateType.NULL;
        int sType = (int)type;
        level = WarManager.Instance.GetSoliderLevel(sType);
        soldierData = SoldierConfig.Instance.GetItem(sType);
        // Without config, attack keeps its previous value; otherwise it comes from the upgrade
        // table at the player's card level, or at level 1 when there is no card data.
        if (soldierData != null) {
            CardData cardData = PlayerManager.Instance.GetCardData(sType);
            attack = baseAttack = UpgradeConfig.Instance.GetLevelValue(soldierData.attack_id, cardData == null ? 1 : cardData.CardLv);
        }
        ChangeSkinByLevel(level);

        // Worked example: level 2 reads temp[1] = 2.0, while level 0 or level 4 falls outside the
        // table and gets 1.0.
        float[] temp = { 1.0f, 2.0f, 3.0f };
        if (level - 1 >= 0 && level - 1 < temp.Length) {
            damage_multiplier = temp[level - 1];
        } else {
            damage_multiplier = 1.0f;
        }
    }

    protected override void hideFace() {
        base.hideFace();
        lv1?.SetActive(false);
        lv3?.SetActive(false);
    }

    public virtual void ChangeSkinByLevel(int level) {
        // Level 1 shows the lv1 child and higher levels show the face with its idle loop instead;
        // lv3 is hidden in both cases.
        lv1?.SetActive(level == 1);
        face.gameObject.SetActive(level > 1);
        lv3?.SetActive(false);
        ChangeSkin("1");
        if (face.gameObject.activeSelf) {
            playFaceAnimation(0, "daiji", true);
        }
    }

    public override void setIndex(int x, int y) {
        base.setIndex(x, y);
        // Keeps canMoveData's index in step with the grid index set by the base.
        canMoveData.index.Set(x, y);
    }

    public virtual void releaseSkills(EleminateType eleminateType, List<int> skillIdArr = null) {
        // A NULL type is treated as a three-match.
        if (eleminateType == EleminateType.NULL) {
            eleminateType = EleminateType.THREE;
        }
        eType = eleminateType;
        WarManager.Instance.AddSoldierLevel((int)soldierType, level, 1);
        // Earlier effects and skill components are removed first, so a repeated release does not
        // stack components.
        ClearSpecialEffects();
        afterReleaseSkill();
        if (soldierData != null) {
            List<SkillDataStruct> skilldatas = SetSkillInfo(level, eleminateType);
            // A null result ends the method before DoRelease is started.
            if (skilldatas == null)
                return;
            for (int i = skilldatas.Count - 1; i >= 0; i--) {
                SkillDataStruct item = skilldatas[i];
                if (item == null) {
                    continue;
                }
                // Each config entry is deep-cloned so that a skill can change its own data without
                // touching the shared SkillConfig item.
                SkillDataStruct skillData = MYFunc.Instance.DeepClone<SkillDataStruct>(item);
                AddSkillComp(skillData);
            }
            // Descending order by passive, so a passive 1 skill runs before passive 0 skills.
            curSkills.Sort((BaseSkill a, BaseSkill b) => b.skillData.passive.CompareTo(a.skillData.passive));
            StartCoroutine(DoRelease());
        }
    }

    protected virtual void PassiveReleasedSound() {

    }

    private List<SkillDataStruct> SetSkillInfo(int level, EleminateType eleminateType) {
        List<SkillDataStruct> skillData = new List<SkillDataStruct>();
        // Worked example: with three active skills, level 2 picks index 1 and level 5 is clamped
        // to the last entry, index 2.
        int index = level <= soldierData.active_skill.Count ? level - 1 : soldierData.active_skill.Count - 1;
        int skillDataId = soldierData.active_skill[index];
        // At most one skill is returned, and an unknown config id gives an empty list.
        SkillDataStruct owerSkillData = SkillConfig.Instance.GetItem(skillDataId);
        if (owerSkillData != null) {
            skillData.Add(owerSkillData);
        }
        return skillData;
    }

    protected void AddSkillComp(SkillDataStruct skillData) {
        // release_type selects the component type, and an unknown type adds nothing.
        Type comp = SkillManager.Instance.GetSkillComp(skillData.release_type);
        if (comp == null)
            return;
        BaseSkill skill = gameObject.AddComponent(comp) as BaseSkill;
        skill.owner = this;
        skill.targetTag = "Enemy";
        // The extra rogue skill data is passed only above level 1.
        skill.setSkillData(skillData, level > 1 ? SoldierManager.Instance.GetExtraRogueSkill((int)soldierType) : null);
        curSkills.Add(skill);
        // A passive 1 skill becomes the soldier's main skill, sets its critical rate and is what
        // GetActiveSkillData reports.
        if (skill.skillData.passive == 1) {
            this.skill = skill;
            this.criticalRate = skill.skillData.critical_rate;
        }
    }

    public override SkillDataStruct GetActiveSkillData() {

        if (skill == null)
            return null;
        return skill.skillData;
    }

    /// <summary>
    /// Runs only the first skill in curSkills; the next one starts after OnSkillEnd removes it.
    /// </summary>
    protected virtual IEnumerator DoRelease() {
        if (curSkills.Count == 0)
            yield break;
        BaseSkill bs = curSkills[0];
        if (bs != null) {
            // With an effect resource, the matching child particle is shown and the skill fires
            // after effect_duration seconds; without one it fires at once.
            if (bs.skillData.effect_res.Length > 0) {
                // Skills whose passive flag is not 1 call the release-sound hook first.
                if (bs.skillData.passive != 1) {
                    PassiveReleasedSound();
                }

                ShowParticle(bs.skillData.effect_res, true);
                yield return new WaitForSeconds(bs.skillData.effect_duration);
                OnReleaseSkill(bs);
            } else {
                OnReleaseSkill(bs);
            }
        }
    }

    /// <summary>
    /// Hook where subclasses start the skill itself; the base version is empty.
    /// </summary>
    protected virtual void OnReleaseSkill(BaseSkill bs) { }

    public virtual void PlayAttackAni(Vector3 pos) {
    }

    /// <summary>
    /// Hides the particle that DoRelease showed, destroys and removes the finished component, and
    /// then either finishes or releases the next skill.
    /// </summary>
    public override void OnSkillEnd(BaseSkill bs) {
        if (bs == null)
            return;
        if (bs.skillData.effect_res.Length > 0) {
            ShowParticle(bs.skillData.effect_res, false);

        }
        for (int i = curSkills.Count - 1; i >= 0; i--) {
            // Only the first match found from the end is removed.
            if (bs.Equals(curSkills[i])) {
                GameObject.Destroy(curSkills[i]);
                curSkills[i] = null;
                curSkills.RemoveAt(i);
                break;
            }
        }
        if (curSkills.Count == 0) {
            StartCoroutine(AllSkillEnd());
        } else {
            StartCoroutine(DoRelease());
        }
    }

    public override void clear() {
        base.clear();
        ClearSpecialEffects();
        afterReleaseSkill();
        HideParticles();
        lv1?.SetActive(false);
        lv3?.SetActive(false);
    }

    protected void afterReleaseSkill() {
        // Components are destroyed only while the object is active, but the list is emptied in
        // every case.
        if (gameObject.activeSelf) {
            for (int i = curSkills.Count - 1; i >= 0; i--) {
                if (curSkills[i] != null) {
                    GameObject.Destroy(curSkills[i]);
                    curSkills[i] = null;
                }
            }
        }
        curSkills.Clear();
    }

    protected override void OnDisable() {
        base.OnDisable();
        // Resets to a neutral state for pooling: index -1, -1, type EMPTY, no elimination type,
        // idle state, an empty attack key and no special data.
        setIndex(-1, -1);
        soldierType = SoldierType.EMPTY;
        eType = EleminateType.NULL;
        if (face != null)
            face.transform.rotation = new Quaternion(0, 0, 0, 0);
        state = CreatureState.IDLE;
        attackKey = "";
        canMoveData.setDefault();
        specialData = null;
    }

    public virtual void updataCanMoveData(CanMoveData data) {
        // A null argument leaves the movement data unchanged.
        if (data == null)
            return;
        canMove = data.canMove;
        canMoveData.copyValue(data);
        // BuffCostARound(8) is called once for each IceBuff entry found in the backward scan while
        // the soldier is frozen.
        for (int i = debuffList.Count - 1; i >= 0; i--) {
            if (debuffList[i].sign == typeof(IceBuff).Name && inForzen) {
                BuffCostARound(8);
            }
        }
    }

    /// <summary>
    /// Fetches both attack-up effects, parents them at this soldier's origin at scales 50 and 100
    /// and plays them without callbacks; a null effect is skipped.
    /// </summary>
    public void playAttackUpAni() {
        WarManager.Instance.GetEffect<AttackUpParticle>((AttackUpParticle particle) => {
            if (particle != null) {
                particle.transform.SetParent(this.transform);
                particle.transform.localPosition = new Vector3();
                particle.transform.localScale = new Vector3(50, 50, 50);
                particle.Play(null);
            }
        });
        WarManager.Instance.GetEffect<AttackUpIcon>((AttackUpIcon icon) => {
            if (icon != null) {
                icon.transform.SetParent(this.transform);
                icon.transform.localPosition = new Vector3(0, 0, 0);
                icon.transform.localScale = new Vector3(100, 100, 100);
                icon.Play(null);
            }
        });
    }

    protected void ClearSpecialEffects() {
        // Each non-null effect is taken off WarManager's list; this list then forgets them all.
        for (int i = effects.Count - 1; i >= 0; i--) {
            if (effects[i] != null) {
                WarManager.Instance.removeEffectFromList(effects[i]);
            }
        }
        effects.Clear();
    }

    /// <summary>
    /// FIVE adds nothing, DING plays the bz face loop with a background glow, and FOUR plays heng
    /// with an arrow set by eForword; any other type only clears the old effects.
    /// </summary>
    public void playSpecailAni() {
        ClearSpecialEffects();
        if (specialData != null) {
            switch (specialData.eType) {
                case EleminateType.FIVE:
                    break;
                case EleminateType.DING: {
                        playFaceAnimation(0, "bz", true);
                        WarManager.Instance.GetEffect<DingBgEffect>((DingBgEffect dbE) => {
                            if (dbE != null) {
                                dbE.transform.SetParent(this.transform);
                                dbE.transform.localPosition = new Vector3(0, 45, 0);
                                dbE.transform.localScale = new Vector3(100, 100, 100);
                                dbE.Play(this.soldierType);
                                // Effects are tracked inside the callback, so one joins the list
                                // only once WarManager supplies it.
                                effects.Add(dbE);
                            }
                        });
                        break;
                    }
                case EleminateType.FOUR: {
                        playFaceAnimation(0, "heng", true);
                        WarManager.Instance.GetEffect<ArrowEffect>((ArrowEffect ar) => {
                            if (ar != null) {
                                ar.transform.SetParent(this.transform);
                                // An eForword of 0 keeps the arrow upright at height 40 and 1
                                // turns it 90 degrees at height 45; any other value leaves its
                                // rotation and position as they were.
                                switch (specialData.eForword) {
                                    case 0:
                                        ar.transform.localRotation = Quaternion.Euler(0, 0, 0);
                                        ar.transform.localPosition = new Vector3(0, 40, 0);
                                        break;
                                    case 1:
                                        ar.transform.localRotation = Quaternion.Euler(0, 0, 90);
                                        ar.transform.localPosition = new Vector3(0, 45, 0);
                                        break;
                                }
                                ar.transform.localScale = new Vector3(100, 100, 100);
                                ar.Play();
                                effects.Add(ar);
                            }
                        });
                        break;
                    }
            }
        }
    }


    /// <summary>
    /// Switches the first entry whose name matches; because the search runs from the end, the last
    /// entry added wins when names repeat.
    /// </summary>
    protected void ShowParticle(string name, bool show) {
        if (psList == null)
            return;
        for (int i = psList.Count - 1; i >= 0; i--) {
            if (psList[i].name == name) {
                psList[i].SetActive(show);
                return;
            }
        }
    }

    protected void HideParticles() {
        if (psList == null)
            return;
        for (int i = psList.Count - 1; i >= 0; i--) {
            psList[i].SetActive(false);
        }
    }

    /// <summary>
    /// Missing children are skipped and found ones start hidden; repeat calls append to the
    /// existing list.
    /// </summary>
    protected void AddParticles(params string[] args) {
        if (psList == null)
            psList = new List<GameObject>();
        for (int i = args.Length - 1; i >= 0; i--) {
            Transform tran = this.transform.Find(args[i]);
            if (tran != null) {
                tran.gameObject.SetActive(false);
                psList.Add(tran.gameObject);
            }
        }
    }

    public override float setDamageToTarget(Creature target) {
        // Every damage calculation first fires term trigger 3; a target that is not an Enemy is
        // passed as null.
        TermManager.Instance.TermTrigger(3);
        return TermManager.Instance.GetHitDamage(this, target as Enemy, eType);
    }

    public override float GetAttack() {
        // Attack comes from TermManager rather than from the soldier's own attack field.
        return TermManager.Instance.GetCurAttack();
    }
}
