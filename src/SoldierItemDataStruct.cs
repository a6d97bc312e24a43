/*
 * Serializable config row that links a soldier item to an elimination count, a skill id and a
 * description.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SoldierItemDataStruct
{
    public int id;                      //id
    public string name;                 //名称
    public int eleminate_count;         //消除数量
    public int skill_id;                //技能id
    public string desc;                 //技能描述
}
