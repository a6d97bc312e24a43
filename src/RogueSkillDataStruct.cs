using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class RogueSkillDataStruct
{
    public int id;                                          //ID
    public string icon;                                     //row_skill_icon
    public bool enable;                                     //row_enable  特殊表示是否可用
    /// <summary>
    /// -1 never runs out; a positive value counts down each round and the skill expires at 0.
    /// </summary>
    public int takeTime;                                    //row_take_time  次数，如果为-1不重置，大于0，局内轮数减减，当为零的时候，无效了
    public string name;                                     //row_skill_name
    public string tempName;
    public string desc;                                     //row_skill_desc
    public string tempDesc;                                 //row_skill_desc
    /// <summary>
    /// Levels start at 1.
    /// </summary>
    public int level;                                       //row_skill_level   等级 星级 1开始
    public int  type; //row_skill_type        1士兵类型 2士兵颜色 3技能（类型占时用不到，复用相同类型如 子弹数量+1 新栏位表示类型，副本外部分使用，类似身份，只有策划使用）
    /// <summary>
    /// What extraData means depends on the bonus kind.
    /// </summary>
    public List<float> extraData;                           //row_extra_data  根据类型不同，extraData也不同，主要区分作用 1 技能加成 2 消除数量加成 3 英雄数量加成 4 子弹数量加成
    public bool overlay;                                    //row_overlay
    public int prefix_skill;                                //对应副本外不是技能，怎么对应会替换成对应的技能文本格式
    public int max_learn_count;
    public int max_star;                                      //显示最大的星数
    public int show_star;                                    //显示的星数

	public RogueSkillDataStruct() {
	}
}
