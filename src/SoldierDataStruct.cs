using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class SoldierDataStruct
{
    public int id;                          //id
    public string name;                     //名称
    public string desc;                     //描述
    public int attack_id;                   //攻击
    public int crit;                        //暴击
    public string icon;                     //头像
    public int expid;                       //经验    
    public int expmoney;                    //上阵回复金钱数量
    /// <summary>
    /// Higher number means higher quality.
    /// </summary>
    public int quality;                     //品质 0 D3  1 C3  2 B3  3 A3 ..(参照SoldierQualityEnum)
    public int addexp;                      //合成后可以获得的经验值
    public bool isshow;                     //是否在图鉴里显示  
    public List<int> growthSkillIdArr;      //成长技能
    public List<int> active_skill;          //主动技能
    public List<int> passive_skill;         //被动技能
    public Vector2 drawoffset;              //绘制偏移
    public string script_name;              //脚本
    public string quality_report; //品质埋点

}
