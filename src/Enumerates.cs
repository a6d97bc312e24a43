

/// <summary>
/// Progress state of a chapter.
/// </summary>
public enum ChapterState
{
    Lock,
    FightMax,
    Pass
}

public enum CreatureState
{
    IDLE,
    RELEASE_SKILL,
    WAITING_ACT,
    UNDER_ATTACK
}


/// <summary>
/// Explicit values 1 to 4 fix how currencies map to stored numbers; gold 1, diamond 2, ad 3,
/// recharge 4.
/// </summary>
public enum CurrencyType
{
    gold = 1, // 金币
    dimond = 2, // 钻石
    ad = 3, // 看广广告
    charge = 4, // 充值
}

public enum EleminateType
{
    NULL,
    THREE,
    FOUR,
    FIVE,
    DING
}

/// <summary>
/// Enemy quality starts at 1, so 0 is not a valid quality.
/// </summary>
public enum EnemyQuality
{
    NORMAL = 1,
    ELITE,
    BOSS
}

/// <summary>
/// Enemy ids are explicit and non-contiguous; 0 marks an empty cell, not an enemy.
/// </summary>
public enum EnemyType
{
    EMPTY = 0,          // 代表空地
    SMALL_AGARIC = 2006,
    SMALL_VENOM = 2007,
    MOLTEN_GIANT = 2014,
    PIT = 2018,

}


// 配装部位
public enum EquipPart
{
    None = 0,
    Cabin,          // 舱体
    Armor,          // 装甲
    Pedestal,       // 基座
    MainArtillery,  // 主炮
    SecondaryGun,   // 副炮
    Core,           // 核心
}


/// <summary> 装备品质 </summary>
public enum EquipQuality
{
    None = 0,       // 没装备
    White = 1,      // 白
    Green = 2,      // 绿
    Blue = 3,       // 蓝
    Purple = 4,     // 紫
    Orange = 5,     // 橙
    Red = 6,        // 红 
}


/// <summary>
/// Values are implicit by position, so inserting an entry in the middle renumbers every later
/// event.
/// </summary>
public enum EventEnum
{
    sceneload,                      //场景加载
    cameramove,                     //相机从输入到输出参数动作改变
    followcameralight,              //相机视口内的敌军
    UpdateGold,                     //片内更新金币显示
    UpdateHealth,                   //更新所有体力显示
    UpdateExplevel,                 //战斗中更新玩家等级和经验值
    UpdateHealthTime,               //更新体力恢复时间
    CardCanUp,                      //卡牌能升级
    UpdateText,                     //左下角上方的玩法提示
    CompleteBattleOnce,             //完成一次战斗
    EnterWarMap,                    //进入战局地图
    LeaveWarMap,                    //离开战局地图
    EnemyCompleteBattleOnce,        //敌方完成一次战斗
    UpdateWallLife,
    UpdateRoundNum,
    QuitGame,
    CancelQuit,
    OnClickRogueSkillUI,
    OnChooseRogueSkill,
    OnEnemyHit,
    OnHideCombo,
    OnGetRewardList,            //当获取所有奖励物体时
    OnAttackUp,                 //当主炮的那啥提升时
    ChangeMainUI,               //改变主界面的按钮背景
    Updatehcrd,                 //重设脚下红圈样式
    HandAnimation,              //开始播放玩家主界面的教程图片
    TalentStone,                //天赋刷新红点
    MainUITopShow,              //船舰界面有东西时，主ui上边栏要隐藏，数据做对应关系
    FlyIcon,
    UpdateRedPoint,                 //天赋树节点数改变时候通知json
    MainRedPoint,
    SevenDayActionUpdate, //七日活动更新
}
