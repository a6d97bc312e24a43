/*
 * Serializable config row that gives an attack id a description and a list of attack multipliers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class AttackDataStruct
{
    public int id;                      //ID
    public string desc;                 //描述
    public List<float> attack_arr;      //攻击倍数
}
