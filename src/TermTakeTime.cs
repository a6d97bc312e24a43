//影响因素产生的时机
public enum TermTakeTime
{
    //无
    NULL = 0,
    //入口
    ENTER = 1,
    //伤害之后
    AFTER_DAMAGE = 2,
    //击中生物
    HIT_CREATURE = 3,
    //评估当前生命
    JUDGE_CUR_LIFE = 4,
    //选择战略技能
    CHOOSE_ROGUE = 6,
    //复活
    REBORN = 7,
    //击杀生物
    KILL_CREATURE = 8,
    //刷新连击数
    UPDATE_COMBOM = 9,
}
