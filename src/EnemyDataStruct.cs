using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class EnemyDataStruct
{
    public int id;//ID
    public string name;// 名称
    public int type;// 类型：1怪物，2陷阱，3boss，4精英怪
    public int attack_id;// 怪物攻击id
    public int attack_type; //攻击类型，1近战，2远程
    public int life_id;// 怪物生命id
    public int move_speed_id;// 怪物移动速度id
    public int attack_range;// 怪物攻击范围
    /// <summary>
    /// Cells the monster occupies.
    /// </summary>
    public List<int> size;// 怪物占格
    public int model_behavior;// 怪物行为模式
    public List<int> skill_arr;//技能列表
    public string desc;// 描述
    public string resName;//资源名称
    public string script_name;//脚本
    public int death_skill;
    public int move_cell_num;   
    public int underattack_skill;//受击技能
    public Vector3 showui_scale;
    public float freeze_resistance; //冰冻抗性
    public bool can_hit_by_pit;     //是否会被地涌术击中
}
