/*
 * Resolves skill data into runtime pieces through two lookup tables built once in the private
 * constructor. One table maps skill type codes to component Types. The other maps target codes to
 * resolver methods that return the creatures a skill affects. `GetEffectCreatures` reads the
 * target code from the buff info and passes it to `GetTargetCretures`, which either invokes a
 * resolver or handles code 202 inline. Most resolvers branch on the caster GameObject's tag,
 * "Enemy" or "Soldier", and query the matching manager. Unknown codes and unhandled tags yield
 * null rather than an empty list.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
public class SkillManager   
{
    private static SkillManager _instance;
    public static SkillManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SkillManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Skill type code to component Type. The codes registered are 1 through 9.
    /// </summary>
    private Dictionary<int, Type> _skillCompDic;
    /// <summary>
    /// Target code to resolver. Codes 101 to 108 and 201 are registered. Code 202 is handled inline
    /// in `GetTargetCretures`.
    /// </summary>
    private Dictionary<int, GetEffectCreaturesDele> _getEffectCreaturesDic;   

    /// <summary>
    /// `Dictionary.Add` throws on a repeated key, so each code can be registered only once. The
    /// order of registration does not matter.
    /// </summary>
    private SkillManager()
    {        
        _skillCompDic = new Dictionary<int, Type>();
        _skillCompDic.Add(1, typeof(FireSkill));
        _skillCompDic.Add(2, typeof(ImpactEjection));
        _skillCompDic.Add(3, typeof(MeleeFight));
        _skillCompDic.Add(4, typeof(LockSkill));
        _skillCompDic.Add(5, typeof(PassiveSkill));
        _skillCompDic.Add(6, typeof(SummonSkill));
        _skillCompDic.Add(7, typeof(OccupySkill));
        _skillCompDic.Add(8, typeof(SelfExplosionSkill));
        _skillCompDic.Add(9, typeof(MoveSkill));

        // effect targets   
        _getEffectCreaturesDic = new Dictionary<int, GetEffectCreaturesDele>();
        _getEffectCreaturesDic.Add(101, GetOwnSideRandomCreature);
        _getEffectCreaturesDic.Add(102, GetOwnSideLowerLifeCreature);
        _getEffectCreaturesDic.Add(103, GetSelf);
        _getEffectCreaturesDic.Add(104, GetSameTypeCreatures);
        _getEffectCreaturesDic.Add(105, GetOwnSideCreatures);
        _getEffectCreaturesDic.Add(201, GetWall);
        _getEffectCreaturesDic.Add(106, GetOwnSideInSkillRange);
        _getEffectCreaturesDic.Add(107, GetAllInSkillRange);
        _getEffectCreaturesDic.Add(108, GetTargetInSkillRange);
    }

    /// <summary>
    /// Returns null for any unregistered code, such as 0 or 10, so callers must check before using
    /// the Type.
    /// </summary>
    public Type GetSkillComp(int skill_type)
    {
        if (_skillCompDic.ContainsKey(skill_type))
        {
            return _skillCompDic[skill_type];
        }
        return null;
    }

    public List<Creature> GetEffectCreatures(BaseSkill bs, SkillBuffInfo sbInfo, Creature target = null)
    {
        int tag = sbInfo.target;
        return GetTargetCretures(bs,tag,target);
    }

    public List<Creature> GetTargetCretures(BaseSkill bs, int tag, Creature target)
    {
        // A registered code always invokes its resolver. Code 202 returns just the passed target,
        // or null when there is none.
        if (_getEffectCreaturesDic.ContainsKey(tag))
        {
            return _getEffectCreaturesDic[tag]?.Invoke(bs, target);
        }
        else if (tag == 202)
        {
            if (target != null)
            {
                return new List<Creature> { target };
            }
        }
        return null;
    }

    private delegate List<Creature> GetEffectCreaturesDele(BaseSkill bs,Creature target);

    /// <summary>
    /// Enemies pick a random ally by passing the owner's index, while soldiers pick one without
    /// position. The result is a one-element list, or null if nothing was found or the tag is
    /// neither "Enemy" nor "Soldier".
    /// </summary>
    protected List<Creature> GetOwnSideRandomCreature(BaseSkill bs, Creature target)
    {
        switch (bs.gameObject.tag)
        {
            case "Enemy":
                Enemy enemy = EnemyManager.Instance.getRandomEnemy(bs.owner.index);
                if (enemy != null)
                {
                    List<Creature> tempList = new List<Creature>();
                    tempList.Add(enemy);
                    return tempList;
                }
                break;
            case "Soldier":
                Soldier solier = SoldierManager.Instance.getRandomSoldier();
                if (solier != null)
                {
                    List<Creature> tempList = new List<Creature>();
                    tempList.Add(solier);
                    return tempList;
                }
                break;
            default: return null;
        }
        return null;
    }

    protected List<Creature> GetOwnSideLowerLifeCreature(BaseSkill bs, Creature target)
    {
        switch (bs.gameObject.tag)
        {
            case "Enemy":
                Enemy enemy = EnemyManager.Instance.GetLowerLifeEnemy(bs.owner.index);
                if (enemy != null)
                {
                    List<Creature> tempList = new List<Creature>();
                    tempList.Add(enemy);
                    return tempList;
                }
                break;
            // Soldier casters always get null, after a log line.
            case "Soldier":
                Debug.Log("士兵不存在生命值");
                return null;
            default: return null;
        }
        return null;
    }

    /// <summary>
    /// Ignores `target` and returns the caster's owner.
    /// </summary>
    protected List<Creature> GetSelf(BaseSkill bs, Creature target)
    {
        List<Creature> tempList = new List<Creature>();
        tempList.Add(bs.owner);
        return tempList;
    }

    /// <summary>
    /// Assumes an "Enemy"-tagged skill is owned by an Enemy, and a "Soldier"-tagged one by a
    /// Soldier. The as-cast result is dereferenced without a check.
    /// </summary>
    protected List<Creature> GetSameTypeCreatures(BaseSkill bs , Creature target)
    {
        switch (bs.gameObject.tag)
        {
            case "Enemy":
                Enemy enemy = bs.owner as Enemy;
                return EnemyManager.Instance.GetSameTypeEnemys(enemy.enemyType);
            case "Soldier":
                Soldier solider = bs.owner as Soldier;
                return SoldierManager.Instance.GetSameTypeSoliders(solider.soldierType);
        }
        return null;
    }

    protected List<Creature> GetOwnSideCreatures(BaseSkill bs, Creature target)
    {
        switch (bs.gameObject.tag)
        {
            case "Enemy":
                return EnemyManager.Instance.GetOwnSideCreatures();
            case "Soldier":
                return SoldierManager.Instance.GetOwnSideCreatures();
        }
        return null;
    }
    /// <summary>
    /// Returns the wall whichever side casts the skill.
    /// </summary>
    protected List<Creature> GetWall(BaseSkill bs, Creature target)
    {
        List<Creature> tempList = new List<Creature>();
        tempList.Add(WarManager.Instance.wall);
        return tempList;
    }

    /// <summary>
    /// Vector2Int is a struct, so shifting `vect` leaves the owner's index untouched. For an enemy,
    /// x moves back by `BodySize[1]` - 1; for example, x 10 with `BodySize[1]` 3 becomes 8, and a
    /// size of 1 leaves x unchanged.
    /// </summary>
    protected List<Creature> GetOwnSideInSkillRange(BaseSkill bs, Creature target)
    {
        switch (bs.gameObject.tag)
        {
            case "Enemy":
                Vector2Int vect = bs.owner.index;
                vect.x = vect.x - (bs.owner as Enemy).BodySize[1]+1;
                return EnemyManager.Instance.GetOwnSideInSkillRange(bs.skillData.effect_range, vect);
            case "Soldier":
                return SoldierManager.Instance.GetOwnSideInSkillRange(bs.skillData.effect_range, bs.owner.index);
        }
        return null;
    }

    protected List<Creature> GetAllInSkillRange(BaseSkill bs, Creature target)
    {
        switch (bs.gameObject.tag)
        {
            case "Enemy":
                Vector2Int vect = bs.owner.index;
                vect.x = vect.x - (bs.owner as Enemy).BodySize[1] + 1;
                return EnemyManager.Instance.GetAllInSkillRange(bs.skillData.effect_range, vect);
            case "Soldier":
                return SoldierManager.Instance.GetAllInSkillRange(bs.skillData.effect_range, bs.owner.index);
        }
        return null;
    }

    /// <summary>
    /// Centres the range on `target.index` and picks the side from the target's own tag, with no
    /// body-size shift. `target` must be non-null for code 108.
    /// </summary>
    protected List<Creature> GetTargetInSkillRange(BaseSkill bs, Creature target)
    {
        switch (target.tag)
        {
            case "Enemy":
                return EnemyManager.Instance.GetOwnSideInSkillRange(bs.skillData.effect_range, target.index);
            case "Soldier":
                return SoldierManager.Instance.GetOwnSideInSkillRange(bs.skillData.effect_range, target.index);
        }
        return null;
    }
}
