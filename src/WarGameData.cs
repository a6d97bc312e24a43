/*
 * Plain state holders for a battle. WarGameData collects a chapter's running totals and
 * rogue-skill lists. RogueInBattle records which soldier type or colour a rogue skill concerns,
 * and SoldierRogueSkill groups a list of skill data under sID.
 */
using System.Collections.Generic;
using UnityEngine;

#region WarGame
public class RogueInBattle
{
    public int skillType;        //1士兵相关  2 颜色相关  3 技能相关
    public int soldierType;      //士兵类型   1 2 3 ...
    public int soldierColor;     //士兵颜色   0 1 2 3 ... 
}
#endregion

public class WarGameData
{
    public int ChapterId;
    public float LeftWallLife;                          //墙体血量
    public List<int> GetedRogueSkillIdList;             //获得技能列表
    public List<int> GetedRogueSkillRoundList;          //获取技能对应轮次
    public List<int> InUsedRogueSkillIdList;            //上阵技能列表
    public float TotalAttack;                           //当前总攻击
    public List<float> RoundFightTimes;                 //战斗时间
    public int PlayerMoveCount;                         //玩家移动次数
    public int GetRogueCount;//获取肉鸽的次数
    public int AllComboCount;//累计连消应用
    public int EleminateCount;//累计消除个数
    public int KillEnemyCount;//累计击杀怪物
    public float TotalHurtNum;//累计伤害数
    public int PassWoves;//通关波次
}
public class SoldierRogueSkill
{
    public int sID;
    public List<SkillDataStruct> skills;
}
