/// <summary>
/// Kinds of rogue skill: the type column of the rogue skill table. The troop power-ups are kept in
/// the table under the base types 11, 21, 26 and 31; RogueMaker.initData adds the troop's index in
/// usedType, so they cover 11-15 and 21-35.
/// </summary>
public static class RogueSkillType
{
    public const int ADD_BASE_YUANSU = 1;
    public const int ADD_GLOBAL_ATTACK = 2;
    public const int ADD_CIRTICIAL = 3;
    public const int CLOSE_WALL_ATTACK = 4;
    public const int COMBO_RANDOM = 5;
    public const int WALL_ADD_BLOOD = 7;
    //兵种等级 (extraData[0]为士兵id)
    public const int NEXT_COMBO_UP = 11;
    public const int NEXT_COMBO_DOWN = 12;
    public const int COMBO_REMAIN = 13;
    public const int NEXT_COLOR_UP = 14;
    public const int NEXT_COLOR_DOWN = 15;
    //兵种技能 (extraData[0]为技能id, extraData[1]为士兵id)
    public const int EXTRA_DRAMWING = 21;
    public const int DELETE_WARM = 22;
    public const int FREE_EXTRA_DRAMWING = 23;
    public const int ADD_NEXT_BASE = 24;
    public const int ADD_BASE_YUANSU_AT_DOWN = 25;
    public const int ADD_POWER = 26;
    public const int FEVER_MULTIPLE = 27;
    public const int ADD_CIRTIICAL = 28;
    public const int COMBO_MULTIPLE = 29;
    public const int GENERAT_ELEMENT_TIME = 30;
    public const int ADD_PICK_BASE = 31;
    public const int DECREASE_WEIGHT_70 = 32;
    public const int SCORE_SLOT_ADD = 33;
    public const int BASE_SCORE_ADD = 34;
    public const int WALL_SCORE_ADD = 35;
}

public static class GameDefine
{
    //肉鸽技能生效时机 (RogueSkillDataStruct.takeTime)
    public static class RogueSkillGetTime
    {
        public const int Immediate = (int)RogueSkillTakeTime.GETSKILL;
        public const int SoldierRoundOver = (int)RogueSkillTakeTime.EVERYROUND;
        public const int WhenComboEnd = (int)RogueSkillTakeTime.SETTLECOMBO;
        public const int WallUnderAttack = (int)RogueSkillTakeTime.ONWALLUNDERATTACK;
        public const int WhenNComboEnd = (int)RogueSkillTakeTime.GETCOMBO;
        public const int UseProsSkill = (int)RogueSkillTakeTime.TRIGGERITEM;
    }
}

public static class TermGlobal
{
    //词条触发时机 (TermInfo.takeTime)
    public static class Term_TriggerType
    {
        public const int RogueSkillEffect = (int)TermTakeTime.CHOOSE_ROGUE;
    }
}

//buff效果类型 (BuffConfig.effect_type)
public enum BufferEnum
{
    INFECT = 15,
}

namespace OpenResty.Data
{
    //技能释放方式 (SkillDataStruct.passive)
    public enum SkillCategory
    {
        SHAKE_RELEASE = 1,
    }
}
