//获得战略的时机
public enum RogueSkillTakeTime
{
    //获得技能
    GETSKILL = 1,
    //回合开始
    EVERYROUND = 2,
    //结算连击
    SETTLECOMBO = 3,
    //墙体受击
    ONWALLUNDERATTACK = 4,
    //连击
    GETCOMBO = 5,
    //道具触发时生效
    TRIGGERITEM = 6,
}
