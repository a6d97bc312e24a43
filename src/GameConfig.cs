/*
 * Static constants that size a 6 by 6 board and set the minimum match count, durations, ranges and
 * damage multipliers. Because these are const, their values are copied into each caller at compile
 * time, so changing one requires recompiling every assembly that uses it.
 */
using UnityEngine;

static public class GameConfig
{
    /// <summary>
    /// With 6 columns and 6 rows, the board holds 36 cells.
    /// </summary>
    public const int mapHorizontalNum = 6;
    public const int mapVerticalNum = 6;
    //可消除最少个数
    public const int minElenimateCount = 3;
    //交换与下落的时间
    public const float moveTime = 0.5f;
    public const float maxMoveTime = 1.1f;
    //换回时间
    public const float changeTime = 0.2f;
    //填充时间间隔
    public const float fillTime = 0.36f;
    //提示等待时间
    public const float tipsTime = 5f;
    //延迟停顿一段时间，看清楚消除
    public const float otherTipstime = 3f;
    //释放技能时的停顿
    public const float releaseSkillTime = 1f;
    //触碰冷却时间
    public const float isTouchMouseTime = 0.16f;
    //击飞范围
    public const int ejectionRangeX = 4;
    public const int ejectionRangeY = 4;
    //射击头间隔时间
    public const float fireRateTime = 0.04f;
    //生命更新时间
    public const float lifeUpdateTime = 0.4f;
    //攻击动画延迟
    public const float attackDelayTime = 0.43333f;
    //连击动画时间
    public const float comboAniTime = 0.1f;
    // 士兵和怪物的移动速度
    public const float moveSpeed = 0.4f;
    //回合切换时间
    public const float roundChangeTime = 0.5f;
    //暴击伤害加深
    public const float criticalDamageRate = 1.5f;
}
