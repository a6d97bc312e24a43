//任务类型
public enum TaskEnum
{
    //主线通关类型
    MAINLINEATTACK = 701,
    //巡逻领取次数类型
    GETPATROLAWARD = 702,
    //登录天数类型
    LOGINDAY = 703,
    //获得金币数量类型
    GETCOINS = 704,
    //击杀怪物数量类型
    KILLENEMY = 705,
    //士兵升级类型
    UPLEVELSODIER = 706,
    //学习天赋类型
    STUDYTALENT = 707,
    //测试用
    ACTION = 708,
}
